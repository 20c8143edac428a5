/*
 * Drives a customer search window: once the window loads it reads all customers and vehicles, and
 * each change to a search box filters the customer list by prefix. Choosing a customer, either by
 * hand or because a search leaves one match, fills a summary of name, address and registration
 * numbers. The commands add a customer through a dialog and then search by its first name, edit
 * the chosen customer in a detail dialog, or delete it after confirmation. OnIdle keeps the edit
 * and delete commands enabled only while a customer is chosen.
 */
namespace QuaraRex.Views.Custormer
{
    using QuaraRex.Model;
    using TallaRio;
    using System.Linq;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;

    public class SelectCustormerViewModel : WindowViewModel
    {
        /// <summary>
        /// Both stores are read in OnWindowLoaded. Until then _customerDB is null and OnIdle does
        /// nothing.
        /// </summary>
        private CustomerDetails _customerDB;
        private IEnumerable<VehicleDetail> _vehicleDetails;

        
        public SelectCustormerViewModel()
            : base()
        {
            AddCommand = new Command(AddCommandExecute);
            CustomerCommand = new Command(CustomerCommandExecute, CustomerCommandCanExecute);
            DeleteCommand = new Command(DeleteCommandExecute, DeleteCommandCanExecute);
        }

        public Command AddCommand { get; set; }

        private void AddCommandExecute(object param)
        {
            AddNewCustomerView addNewCustomer = new AddNewCustomerView();
            addNewCustomer.Owner = Application.Current.MainWindow;

            if (addNewCustomer.ShowDialog() == true)
            {
                // Setting the search name runs the filter in NotifyPropertyChanged, which selects
                // the new customer when it is the only match.
                SearchFirstname = addNewCustomer.DataModel.CustomerDataContext.Firstname;
            }
        }

        public Command CustomerCommand { get; set; }

        private bool CustomerCommandCanExecute(object param)
        {
            return CustomerItem != null;
        }

        private void CustomerCommandExecute(object param)
        {
            CustomerDetailView customerDetailView = new CustomerDetailView();
            customerDetailView.Owner = App.MainForm;
            customerDetailView.DataModel.UpdateView(CustomerItem);

            if (customerDetailView.ShowDialog() == true)
            {
                // NewCustomer is a newly built record, and setting CustomerItem to it refreshes
                // the name, address and registration summary.
                CustomerItem = customerDetailView.DataModel.CustomerDataContext.NewCustomer;
            }
        }

        public Command DeleteCommand { get; set; }

        private bool DeleteCommandCanExecute(object param)
        {
            return CustomerItem != null;
        }

        private void DeleteCommandExecute(object param)
        {
            // Name is the selected customer's contact name, taken from the summary.
            if (MessageBox.Show("Do you want to delete customer " + Name + " ?", "Delete Customer " + Name + " ", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                _customerDB.DeleteItem(CustomerItem.ID);
                
                DatabaseInterface.DatabaseFactory.Model<CustomerDetails>().GetItemAsync();
                
                // The list is read again from the store and sorted by contact name, so the words
                // in the search boxes no longer filter it.
                CustomerList = new ObservableCollection<CustomerDetail>(_customerDB.GetItems()
                                                                        .OrderBy(x => x.ContactName));
            }
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            _vehicleDetails = DatabaseInterface.DatabaseFactory.Model<VehicleDetails>().GetItems();
            _customerDB = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>();

            CustomerList = new ObservableCollection<CustomerDetail>(_customerDB.GetItems()
                                                                    .OrderBy(x => x.ContactName));
        }

        protected override void OnIdle(object sender, System.EventArgs e)
        {
            // Before the window has loaded, the store is null and all idle work is skipped,
            // including the base handler.
            if (_customerDB == null) return;
            base.OnIdle(sender, e);

            // Refreshing ApplyData and both commands' can-execute state on each idle pass keeps
            // the buttons in step with the current selection.
            ApplyData = (CustomerItem != null);

            DeleteCommand.RaiseCanExecute();
            CustomerCommand.RaiseCanExecute();
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "CustomerItem":
                    RefreshCustomerDetails();
                    return;

                case "SearchPostCode":
                case "SearchFirstname":
                case "SearchSurename":
                case "SearchMobile":
                    {
                        // Each search box is a case-insensitive prefix match, and an empty box
                        // matches everything. The length check comes first so Substring never runs
                        // past a shorter or null field. Post codes compare with their spaces dropped,
                        // so "SW1" and "SW1A1" both match a post code of "SW1A 1AA".
                        CustomerList = new ObservableCollection<CustomerDetail>
                                                        (
                                                        _customerDB.Data.Where(x => 
                                                            (string.IsNullOrEmpty(SearchPostCode) || ((x.PostCode?.Length ?? 0) >= (SearchPostCode?.Length ?? 0)) && x.PostCode.Replace(" ", "").ToUpper().StartsWith(SearchPostCode.Replace(" ", "").ToUpper())) &&
                                                            (string.IsNullOrEmpty(SearchFirstname) || ((x.FirstName?.Length ?? 0) >= (SearchFirstname?.Length ?? 0)) && x.FirstName.Substring(0, SearchFirstname.Length).ToUpper() == SearchFirstname.ToUpper()) &&
                                                            (string.IsNullOrEmpty(SearchSurename) || ((x.Surname?.Length ?? 0) >= (SearchSurename?.Length ?? 0)) && x.Surname.Substring(0, SearchSurename.Length).ToUpper() == SearchSurename.ToUpper()) &&
                                                            (string.IsNullOrEmpty(SearchMobile) || ((x.Mobile?.Length ?? 0) >= (SearchMobile?.Length ?? 0)) && x.Mobile.Substring(0, SearchMobile.Length).ToUpper() == SearchMobile.ToUpper()))
                                                        .OrderBy(x => x.ContactName)
                                                        );

                        // A search that narrows the list to exactly one customer selects it, which
                        // refreshes the summary. With zero or several matches the selection is
                        // left as it is.
                        if (CustomerList.Count == 1) CustomerItem = CustomerList.First();
                    }
                    return;
            }
        }

        private void RefreshCustomerDetails()
        {
            // With no customer chosen, the summary fields become empty strings.
            Name = CustomerItem?.ContactName ?? string.Empty;
            Address = CustomerItem?.Address ?? string.Empty;

            RegNumber = "";
            if (CustomerItem != null)
            {
                // Vehicles are matched by customer reference and their registrations joined with
                // commas. For example, "AB12 CDE" and "XY34 ZZZ" give "AB12 CDE, XY34 ZZZ".
                foreach (var item in _vehicleDetails.Where(x => x.CustomerRef == CustomerItem.CustomerRef))
                {
                    if (!string.IsNullOrEmpty(RegNumber)) RegNumber += ", ";
                    RegNumber += item.RegNumber;
                }
            }
        }

        public ObservableCollection<CustomerDetail> CustomerList { get { return GetValue<ObservableCollection<CustomerDetail>>(); } set { SetValue(value); } }
        public CustomerDetail CustomerItem { get { return GetValue<CustomerDetail>(); } set { SetValue(value); } }

        public string SearchFirstname { get { return Getstring(); } set { SetValue(value); } }
        public string SearchSurename { get { return Getstring(); } set { SetValue(value); } }
        public string SearchPostCode { get { return Getstring(); } set { SetValue(value); } }
        public string SearchMobile { get { return Getstring(); } set { SetValue(value); } }

        public string Name { get { return Getstring(); } set { SetValue(value); } }
        public string Address { get { return Getstring(); } set { SetValue(value); } }
        public string RegNumber { get { return Getstring(); } set { SetValue(value); } }
    }
}
