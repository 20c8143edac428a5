/*
 * Dialog window whose DataModel gives its DataContext as an AddSupplierViewModel, else null.
 */
using System.Windows;

namespace QuaraRex.SupplierViews
{
    public partial class AddSupplierView : Window
    {
        public AddSupplierView()
        {
            InitializeComponent();
        }

        public AddSupplierViewModel DataModel => DataContext as AddSupplierViewModel;
    }
}
