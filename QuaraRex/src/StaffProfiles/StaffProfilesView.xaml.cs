/*
 * Window whose DataModel gives its DataContext as a StaffProfilesViewModel, or null otherwise.
 */
using System.Windows;

namespace QuaraRex.StaffProfiles
{
    public partial class StaffProfilesView : Window
    {
        public StaffProfilesView()
        {
            InitializeComponent();
        }

        public StaffProfilesViewModel DataModel => DataContext as StaffProfilesViewModel;
    }
}
