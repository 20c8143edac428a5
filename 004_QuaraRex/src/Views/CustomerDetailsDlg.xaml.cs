using System.Windows;
using QuaraRex.Model;
using QuaraRex.ViewModels;

namespace QuaraRex.Views
{
    public partial class CustomerDetailsDlg : Window
    {
        /// <summary>
        /// The view model is made for the customer, through its constructor that takes one.
        /// </summary>
        public CustomerDetailsDlg(CustomerDetail customer)
        {
            InitializeComponent();
            DataContext = new CustomerDetailsViewModel(customer);
        }

        public CustomerDetailsViewModel DataModel => DataContext as CustomerDetailsViewModel;
    }
}
