/*
 * Code-behind for a vehicle selection grid that keeps the selected row on screen and exposes the
 * data context with its view-model type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaraRex.Views.Vehicle
{
    /// <summary>
    ///     Interaction logic for SelectVehicleView.xaml
    /// </summary>
    public partial class SelectVehicleView
    {
        public SelectVehicleView()
        {
            InitializeComponent();
        }

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // The selection can clear to null and the sender may not be a DataGrid, so either case
            // returns before scrolling.
            if (dataGrid?.SelectedItem == null)
                return;
            // Brings the newly selected row into view, even when it lies outside the visible area.
            dataGrid.ScrollIntoView(dataGrid.SelectedItem);
        }

        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Null unless DataContext is a SelectVehicleViewModel.
        /// </summary>
        public SelectVehicleViewModel DataModel => DataContext as SelectVehicleViewModel;
    }
}
