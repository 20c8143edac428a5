/*
 * A window view model for adding a staff profile. It owns a new StaffDetailViewModel, and each
 * time OnIdle runs it copies that model's IsProfileValid result into ApplyData and asks
 * ApplyCommand to re-check whether it can run.
 */
using System;
using TallaRio;
using QuaraRex.StaffProfiles.Controls;

namespace QuaraRex.StaffProfiles
{
    public class AddProfileViewModel : WindowViewModel
    {
        public StaffDetailViewModel StaffDetails
        {
            get { return GetValue<StaffDetailViewModel>(); }
            set { SetValue(value); }
        }

        public AddProfileViewModel()
        {
            StaffDetails = new StaffDetailViewModel();
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            // Validity is re-read on every idle call rather than on each edit, so the Apply state
            // follows the form within one idle pass.
            ApplyData = StaffDetails.IsProfileValid();
            ApplyCommand.RaiseCanExecute();
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return base.ApplyCanExecute(parameter);
        }
    }
}
