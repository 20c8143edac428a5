/*
 * Log-in control code-behind that copies the PasswordBox's text into the view model on each
 * change, since PasswordBox.Password is not a bindable property.
 */
using System.Windows;
using System.Windows.Controls;

namespace DatabaseInterface.UIControls
{
    public partial class UserLoginCtrl : UserControl
    {
        public UserLoginCtrl()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            DataModel.Password = ((PasswordBox)sender).Password;
        }

        public UserLoginCtrlModel DataModel => DataContext as UserLoginCtrlModel;
    }
}
