using System.Windows.Controls;

namespace QuaraRex.Views.Custormer.Control
{
    /// <summary>
    /// The details of one customer; its DataContext is a CustomerDetailCtrlModel
    /// </summary>
    public partial class CustomerDetailCtrl : UserControl
    {
        public CustomerDetailCtrl()
        {
            InitializeComponent();
        }
    }
}
