/*
 * Window whose DataModel gives its DataContext as a VehicleRepairInvoiceViewModel, or null when it
 * is another type.
 */
using System.Windows;

namespace QuaraRex.Views.VehicleRepair
{
    public partial class VehicleRepairInvoiceView : Window
    {
        public VehicleRepairInvoiceView()
        {
            InitializeComponent();
        }

        public VehicleRepairInvoiceViewModel DataModel => DataContext as VehicleRepairInvoiceViewModel;
    }
}
