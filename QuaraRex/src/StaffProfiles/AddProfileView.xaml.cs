/*
 * Dialog window whose DataModel gives its DataContext as an AddProfileViewModel, else null.
 */
using System.Windows;

namespace QuaraRex.StaffProfiles
{
    public partial class AddProfileView : Window
    {
        public AddProfileView()
        {
            InitializeComponent();
        }

        public AddProfileViewModel DataModel => DataContext as AddProfileViewModel;
    }
}
