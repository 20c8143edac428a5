/*
 * Code-behind that builds the vehicle-entry view from its markup and exposes its data context with
 * its view-model type.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.Views.Vehicle
{
    /// <summary>
    /// Interaction logic for AddNewVehicleView.xaml
    /// </summary>
    public partial class AddNewVehicleView 
    {
        public AddNewVehicleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is unset or is not an AddNewVehicleViewModel.
        /// </summary>
        public AddNewVehicleViewModel DataModel => DataContext as AddNewVehicleViewModel;
    }
}
