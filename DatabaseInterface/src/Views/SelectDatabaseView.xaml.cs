/*
 * Window code-behind that exposes its DataContext as a SelectDatabaseViewModel, or null for
 * another type.
 */
namespace DatabaseInterface.Views
{
    public partial class SelectDatabaseView
    {
        public SelectDatabaseView()
        {
            InitializeComponent();
        }

        public SelectDatabaseViewModel DataModel => DataContext as SelectDatabaseViewModel;
    }
}
