using System.Windows.Controls;
using System.Windows.Input;

namespace DatabaseInterface.Views
{
    /// <summary>
    /// Interaction logic for AddUserLoginView.xaml
    /// </summary>
    public partial class AddUserLoginView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddUserLoginView()
        {
            // This loads the XAML and wires the grid's MouseDoubleClick and CellEditEnding events
            // to the two handlers below. It must run before anything touches the grid. Renaming or
            // removing either handler without changing the XAML attributes stops the XAML from
            // compiling.
            InitializeComponent();
        }

        /// <summary>
        /// Respond to a double-click event in the data grid
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// A cell edit is ending in the data grid
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnDataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        /// <summary>
        /// Retrieve the view model for the control
        /// </summary>
        public AddUserLoginViewModel DataModel => this.DataContext as AddUserLoginViewModel;
    }
}
