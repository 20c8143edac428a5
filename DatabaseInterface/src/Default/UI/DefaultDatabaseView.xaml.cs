/*
 * Window code-behind that, once its controls are built, hands the login to its view model, which
 * loads the connections kept in that login's database.
 */
namespace DatabaseInterface.Default.UI
{
    public partial class DefaultDatabaseView
    {
        public DefaultDatabaseView(ILoginDetail login)
        {
            InitializeComponent();
            DataModel.UpdateView(login);
        }

        public DefaultDatabaseViewModel DataModel => DataContext as DefaultDatabaseViewModel;
    }
}
