/*
 * Window code-behind that passes the login to its view model once InitializeComponent has built
 * the controls.
 */
namespace DatabaseInterface.Views
{
    public partial class LoginView
    {
        public LoginView(ILoginDetail login)
        {
            InitializeComponent();
            DataModel.UpdateView(login);
        }

        public LoginViewModel DataModel => DataContext as LoginViewModel;
    }
}
