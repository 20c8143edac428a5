using TallaRio;

namespace QuaraRex.StaffProfiles
{
    /// <summary>
    /// The fields of one staff profile.
    /// </summary>
    public class StaffDetailViewModel : ViewModel
    {
        public string Firstname { get { return Getstring(); } set { SetValue(value); } }
        public string Surname { get { return Getstring(); } set { SetValue(value); } }

        public bool IsProfileValid()
        {
            return !string.IsNullOrEmpty(Firstname) && !string.IsNullOrEmpty(Surname);
        }
    }
}
