using System.Windows;

namespace QuaraRex.StaffProfiles
{
    public partial class StaffProfilesView : Window
    {
        public StaffProfilesView()
        {
            InitializeComponent();
        }
    }
}
