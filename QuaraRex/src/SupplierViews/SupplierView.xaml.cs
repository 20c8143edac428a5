/*
 * Window whose DataModel gives its DataContext as a SupplierViewModel, or null otherwise.
 */
using System.Windows;

namespace QuaraRex.SupplierViews
{
    public partial class SupplierView : Window
    {
        public SupplierView()
        {
            InitializeComponent();
        }

        public SupplierViewModel DataModel => DataContext as SupplierViewModel;
    }
}
