/*
 * Dialog window whose DataModel gives its DataContext as an AddProductsViewModel, else null.
 */
using System.Windows;

namespace QuaraRex.StockViews
{
    public partial class AddProductsView : Window
    {
        public AddProductsView()
        {
            InitializeComponent();
        }

        public AddProductsViewModel DataModel => DataContext as AddProductsViewModel;
    }
}
