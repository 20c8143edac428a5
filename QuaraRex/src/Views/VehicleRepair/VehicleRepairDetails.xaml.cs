/*
 * Window whose DataModel gives its DataContext as a VehicleRepairDetailsModel, or null when it is
 * another type.
 */
using System.Windows;

namespace QuaraRex.Views.VehicleRepair
{
    public partial class VehicleRepairDetails : Window
    {
        public VehicleRepairDetails()
        {
            InitializeComponent();
        }

        public VehicleRepairDetailsModel DataModel => DataContext as VehicleRepairDetailsModel;
    }
}
