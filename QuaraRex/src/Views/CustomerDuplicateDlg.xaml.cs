/*
 * Dialog that passes the given customer to its view model after InitializeComponent, so that
 * customer's duplicate group is shown first.
 */
using System.Windows;
using QuaraRex.Model;
using QuaraRex.ViewModels;

namespace QuaraRex.Views
{
    public partial class CustomerDuplicateDlg : Window
    {
        public CustomerDuplicateDlg(CustomerDetail customer)
        {
            InitializeComponent();
            DataModel.UpdateCustomer(customer);
        }

        public CustomerDuplicateViewModel DataModel => DataContext as CustomerDuplicateViewModel;
    }
}
