/*
 * Window code-behind that exposes its DataContext as a LoginDetailsViewModel, or null for another
 * type.
 */
namespace DatabaseInterface.Views
{
    public partial class LoginDetailsView
    {
        public LoginDetailsView()
        {
            InitializeComponent();
        }

        public LoginDetailsViewModel DataModel => DataContext as LoginDetailsViewModel;
    }
}
