/*
 * Copy dialog code-behind; the backup window sets its view model's source and destination before
 * showing it.
 */
namespace DatabaseInterface.Views
{
    public partial class CopyDataTableView
    {
        public CopyDataTableView()
        {
            InitializeComponent();
        }

        public CopyDataTableViewModel DataModel => DataContext as CopyDataTableViewModel;
    }
}
