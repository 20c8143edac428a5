using System.Windows;
using System.Windows.Controls;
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

        void OnApplyClick(object sender, RoutedEventArgs e)
        {
            DataModel.SaveCustomerDetails();
        }

        /// <summary>
        /// OK stores the details and closes with true; Cancel closes with false.
        /// </summary>
        void OnOkClick(object sender, RoutedEventArgs e)
        {
            DataModel.SaveCustomerDetails();
            DialogResult = true;
        }

        void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            DataModel.Delete();
            DialogResult = true;
        }

        void OnAddVehicleClick(object sender, RoutedEventArgs e)
        {
            DataModel.OpenVehicleDialog(null);
        }

        void OnVehicleDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataModel.OpenVehicleDialog((sender as DataGrid).SelectedItem);
        }
    }
}
