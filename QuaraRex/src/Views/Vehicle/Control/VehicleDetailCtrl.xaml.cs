using System.Windows.Controls;

namespace QuaraRex.Views.Vehicle.Control
{
    /// <summary>
    /// The details of one vehicle; its DataContext is a VehicleDetailCtrlModel
    /// </summary>
    public partial class VehicleDetailCtrl : UserControl
    {
        public VehicleDetailCtrl()
        {
            InitializeComponent();
        }
    }
}
