using System.Collections.ObjectModel;
using System.Linq;
using QuaraRex.Model;

namespace QuaraRex.ViewModels
{
    /// <summary>
    /// The groups of duplicate customers and the group shown.
    /// </summary>
    public partial class CustomerDuplicateViewModel
    {
        /// <summary>
        /// Lists the duplicate groups and shows the group of the customer handed to the dialog,
        /// or the first group when that customer has no duplicate.
        /// </summary>
        public void UpdateCustomer(CustomerDetail customer)
        {
            this._customer = customer;
            this._customerDict = new CustomerDict(this.UpdateView);
            this.RefreshPage(0);

            var key = this.CustomerKeys.FirstOrDefault(x => x == (this._customer?.ContactName ?? string.Empty).Trim());
            if (key != null)
            {
                this.CustomerKey = key;
            }
        }

        /// <summary>
        /// Shows the customers of CustomerKey's group and the registrations they hold.
        /// </summary>
        partial void RefreshView()
        {
            this.CustomerKeyIndex = this.CustomerKeys.IndexOf(this.CustomerKey);
            this._customerList = new CustomerList(this._customerDict.GetValue(this.CustomerKey), this._customerDict.UpdateView);

            this.CustomerItems = new ObservableCollection<CustomerItem>(this._customerList);
            this.VehicleItems = new ObservableCollection<string>(this._customerList.VehicleList.Keys);
            this.SelectedCustomerItems = new ObservableCollection<object>();
            this.NotifyPropertyChanged("CustomerItems");
            this.NotifyPropertyChanged("VehicleItems");
            this.NotifyPropertyChanged("SelectedCustomerItems");

            this.SelectedVehicleItem = null;
        }
    }
}
