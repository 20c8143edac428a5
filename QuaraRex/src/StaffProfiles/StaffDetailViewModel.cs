/*
 * Holds one staff profile's fields as notifying properties and tracks whether the user has edited
 * them. UpdateView copies a StaffProfile in with change tracking suspended, then clears the
 * changed flag, so loading never counts as an edit. GetProfile builds a StaffProfile from the
 * current values for saving, and IsProfileValid requires a first name and surname.
 */
using System;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.StaffProfiles
{
    /// <summary>
    /// The fields of one staff profile, loaded from its StaffProfiles row and given back as one.
    /// </summary>
    public class StaffDetailViewModel : ViewModel
    {
        public StaffDetailViewModel()
        {
            // A new profile starts from the row's defaults.
            UpdateView(new StaffProfile());
        }

        public int ID { get { return GetInt(); } set { SetValue(value); } }
        public string StaffProfileRef { get { return Getstring(); } set { SetValue(value); } }
        public string Firstname { get { return Getstring(); } set { SetValue(value); } }
        public string Surname { get { return Getstring(); } set { SetValue(value); } }
        public DateTime DateOfBirth { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Address { get { return Getstring(); } set { SetValue(value); } }
        public string PostCode { get { return Getstring(); } set { SetValue(value); } }
        public string Telephone { get { return Getstring(); } set { SetValue(value); } }
        public string Mobile { get { return Getstring(); } set { SetValue(value); } }
        public bool HasLeft { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string E_Mail { get { return Getstring(); } set { SetValue(value); } }
        public string StaffPosition { get { return Getstring(); } set { SetValue(value); } }
        public DateTime EmploymentStartDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime EmploymentEndDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string PreviousEmployment { get { return Getstring(); } set { SetValue(value); } }
        public string Education { get { return Getstring(); } set { SetValue(value); } }

        /// <summary>
        /// True once a field is edited after the profile was loaded.
        /// </summary>
        public bool IsChanged { get { return HasPropertyChanged; } }

        /// <summary>
        /// Outside UpdateView, any notification raised here sets the flag, and IsChanged stays true
        /// until the next load.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            if (!IgnorePropertyChange) HasPropertyChanged = true;
        }

        /// <summary>
        /// Items that are not a StaffProfile, null included, are ignored and leave the current
        /// fields and flag as they were.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            var value = item as StaffProfile;
            if (value == null) return;
            // Set before the copies so the sixteen assignments below don't mark the profile as
            // changed.
            IgnorePropertyChange = true;
            ID = value.ID;
            StaffProfileRef = value.StaffProfileRef;
            Firstname = value.Firstname;
            Surname = value.Surname;
            DateOfBirth = value.DateOfBirth;
            Address = value.Address;
            PostCode = value.PostCode;
            Telephone = value.Telephone;
            Mobile = value.Mobile;
            HasLeft = value.HasLeft;
            E_Mail = value.E_Mail;
            StaffPosition = value.StaffPosition;
            EmploymentStartDate = value.EmploymentStartDate;
            EmploymentEndDate = value.EmploymentEndDate;
            PreviousEmployment = value.PreviousEmployment;
            Education = value.Education;
            IgnorePropertyChange = false;
            // Cleared after IgnorePropertyChange is reset, so a freshly loaded profile reports
            // IsChanged false even if an earlier edit had set the flag.
            HasPropertyChanged = false;
        }

        /// <summary>
        /// The profile as a StaffProfiles row, to be saved.
        /// </summary>
        public StaffProfile GetProfile()
        {
            // A new row on each call with the current values copied in, so later edits to the view
            // model don't alter a row already handed out.
            return new StaffProfile
            {
                ID = ID,
                StaffProfileRef = StaffProfileRef,
                Firstname = Firstname,
                Surname = Surname,
                DateOfBirth = DateOfBirth,
                Address = Address,
                PostCode = PostCode,
                Telephone = Telephone,
                Mobile = Mobile,
                HasLeft = HasLeft,
                E_Mail = E_Mail,
                StaffPosition = StaffPosition,
                EmploymentStartDate = EmploymentStartDate,
                EmploymentEndDate = EmploymentEndDate,
                PreviousEmployment = PreviousEmployment,
                Education = Education
            };
        }

        public bool IsProfileValid()
        {
            // Only the names are checked. For example, Firstname "Ann" with an empty Surname is
            // invalid, so StaffProfilesViewModel neither saves that profile nor enables Apply for
            // it.
            return !string.IsNullOrEmpty(Firstname) && !string.IsNullOrEmpty(Surname);
        }
    }
}
