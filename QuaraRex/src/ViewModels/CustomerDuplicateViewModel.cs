/*
 * Shows groups of likely duplicate customers and merges one group. The user ticks one customer to
 * keep (MergeInTo) and marks others for removal. The vehicles of those marked for removal are
 * moved onto the kept customer, the marked customers are deleted, and the page is reloaded at the
 * same group index. UpdateView keeps the tick boxes consistent, and the _updatingView flag stops
 * it from running again while it changes the items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using TallaRio;
using System.Windows.Controls;

namespace QuaraRex.ViewModels
{
    public partial class CustomerDuplicateViewModel : WindowViewModel
    {
        #region Variables

        /// <summary>
        /// Source of the group names through its Keys property, which rebuilds the groups on each
        /// read.
        /// </summary>
        private CustomerDict _customerDict;
        private CustomerDetail _customer;
        /// <summary>
        /// Holds the vehicle lookup by registration number. It is dropped on every RefreshPage, and
        /// while it is null the remove command stays disabled.
        /// </summary>
        private CustomerList _customerList;
        private bool _updatingView;

        #endregion Variables

        #region Delegate Commands

        public CustomerDuplicateViewModel()
        {
            this.RemoveCustomerCommand = new DelegateCommand(this.RemoveCustomerCommandExecute, RemoveCustomerCommandCanExecute);
        }

        public ICommand RemoveCustomerCommand { get; set; }

        public void RemoveCustomerCommandExecute(object obj)
        {
            // The first item ticked as the merge target is kept; with none ticked, nothing
            // happens.
            var refCust = this.CustomerItems?.FirstOrDefault(x => x.MergeInTo);
            if (refCust == null)
            {
                return;
            }

            // A lazy query: Count() and the foreach each run it again over CustomerItems.
            var customers = this.CustomerItems.Where(x => x.Remove && x.ID != refCust.ID);
            if (customers.Count() < 1)
            {
                return;
            }

            foreach (var customer in customers)
            {
                if (customer.ID != refCust.ID)
                {
                    foreach (var v in customer.VehicleDetails)
                    {
                        // A null registration is looked up as an empty string, and only entries
                        // that belong to the customer being removed are moved.
                        refCust.AddVehicle(this._customerList.VehicleList[v.RegNumber ?? ""].Where(x => x.CustomerId == customer.ID));
                    }

                    customer.DeleteCustomer();
                }
            }

            // Reloads at the same group index, so the next group moves into place once this one
            // has gone.
            this.RefreshPage(this.CustomerKeyIndex);
        }

        public bool RemoveCustomerCommandCanExecute(object obj)
        {
            return this._customerList?.CanCombineCustomers() ?? false;
        }

        #endregion Delegate Commands

        public override void UpdateView()
        {
            base.UpdateView();
        }

        public override void UpdateView<T>(T item)
        {
            base.UpdateView(item);

            // Changing the items below can lead back here; the flag makes such nested calls return
            // at once.
            if (this._updatingView == true)
            {
                return;
            }

            this._updatingView = true;

            var customerItem = item as CustomerItem;
                // A difference between the two flags means this item's merge tick has just
                // changed. Ticking it makes every other unticked item unmergeable but removable,
                // and unticking reverses that; either way their ticks are cleared.
                if (customerItem.MergeInTo != customerItem.EnableMergeInTo)
                {
                    customerItem.Remove = false;
                    customerItem.EnableMergeInTo = customerItem.MergeInTo;

                    foreach (var x in this.CustomerItems.Where(x => !x.MergeInTo))
                    {
                        x.Remove = false;
                        x.MergeInTo = false;
                        x.EnableMergeInTo = !customerItem.MergeInTo;
                        x.EnableRemove = customerItem.MergeInTo;
                    }
                }
            // The selection holds the panels of the items marked for removal that cannot be merge
            // targets.
            this.SelectedCustomerItems = new ObservableCollection<object>(this.CustomerItems.Where(x => x.Remove && !x.EnableMergeInTo).Select(x => x.Panel));
            this.NotifyPropertyChanged("SelectedCustomerItems");

            this._updatingView = false;
        }

        public void RefreshPage(int index)
        {
            this._customerList = null;

            // Reloads data from the database before the groups are rebuilt from it.
            DatabaseFactory.Refresh(Application.Current.MainWindow);

            this.CustomerKeys = new ObservableCollection<string>(this._customerDict.Keys);
            this.NotifyPropertyChanged("CustomerKeys");

            // Keeps the index when it is still in range, otherwise falls back to the last group.
            // For example, index 3 with three groups left selects the group at index 2, and no
            // groups leaves CustomerKey unchanged.
            if (this.CustomerKeys.Count > index)
            {
                this.CustomerKey = this.CustomerKeys[index];
                return;
            }

            if (this.CustomerKeys.Count > 0)
            {
                this.CustomerKey = this.CustomerKeys.Last();
            }
        }

        /// <summary>
        /// Shows the group of CustomerKey; its body belongs in the class's other part, and while
        /// that part has none the compiler leaves the call out.
        /// </summary>
        partial void RefreshView();

        #region Bindings

        public ObservableCollection<string> CustomerKeys { get; set; }

        public string CustomerKey
        {
            get { return this.GetValue<string>(); }

            set
            {
                this.SetValue(value);

                // A null key leaves the shown group as it is.
                if (value != null)
                {
                    RefreshView();
                }
            }
        }

        public int CustomerKeyIndex
        {
            get { return this.GetValue<int>(); }
            set { this.SetValue(value); }
        }

        public ObservableCollection<CustomerItem> CustomerItems { get; set; }

        public CustomerItem SelectedCustomerItem
        {
            get { return this.GetValue<CustomerItem>(); }
            set { this.SetValue(value); }
        }

        public ObservableCollection<object> SelectedCustomerItems { get; set; }

        public ObservableCollection<string> VehicleItems { get; set; }

        public string SelectedVehicleItem
        {
            get { return this.GetValue<string>(); }

            set
            {
                this.SetValue(value);

                if (value == null)
                {
                    // No selected registration shows an empty list instead of looking one up.
                    this.CustomerVehicleItems = new ObservableCollection<CustomerVehicleItem>();
                }
                else
                {
                    this.CustomerVehicleItems = new ObservableCollection<CustomerVehicleItem>(this._customerList.VehicleList[value]);
                }
                this.NotifyPropertyChanged("CustomerVehicleItems");
            }
        }

        public ObservableCollection<CustomerVehicleItem> CustomerVehicleItems { get; set; }

        #endregion Bindings
    }
}
