/*
 * Backs a window that shows one customer and that customer's vehicles. On load it creates the
 * customer-detail control model and the vehicle and customer database models, then fills both from
 * CustomerItem, which UpdateView sets from a CustomerDetail or from a customer reference string.
 * The vehicle grid comes from a VehicleDataGridList built for the customer. VehicleList is
 * replaced with a new collection whenever a vehicle is added through the selection dialog or
 * removed. Apply is enabled from idle checks of the customer fields and the vehicle selection, and
 * selecting a row copies its registration into VehicleRegNumber.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Views.Custormer.Control;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.Views.Custormer
{
    public class CustomerDetailViewModel : WindowViewModel
    {
        private CustomerDetails _customerDB;
        private VehicleDetails _vehicleDB;
        private VehicleDataGridList _vehicleDataGridList;

        public CustomerDetailViewModel()
        {
            AddVehicleCommand = new Command(AddVehicleCommandExecute);
        }

        public Command AddVehicleCommand { get; set; }

        /// <summary>
        /// Opens the vehicle picker as a modal dialog owned by the main form and acts only when it
        /// returns true with a vehicle chosen.
        /// </summary>
        private void AddVehicleCommandExecute(object param)
        {
            var view = new Views.Vehicle.SelectVehicleView();
            view.Owner = App.MainForm;
            if (view.ShowDialog() == true && view.DataModel.VehicleItem != null)
            {
                var vehicle = view.DataModel.VehicleItem;
                // Looking the vehicle up by ID first means picking one already in this customer's
                // grid just selects its row, so no second entry is added.
                VehicleItem = _vehicleDataGridList.FirstOrDefault(x=>x.VehicleItem.ID == vehicle.ID);
                if (VehicleItem==null)
                {
                    // The picked vehicle takes this customer's reference and ID before it is
                    // handed to the vehicle database model's SetItem.
                    vehicle.CustomerRef = CustomerDataContext.CustomerRef;
                    vehicle.CustomerID = CustomerDataContext.NewCustomer.ID;
                    _vehicleDB.SetItem(vehicle);
                    // ResetList receives RemoveVehicle again, the same callback the list was built
                    // with, and the row for the new vehicle is then looked up and selected.
                    VehicleList = new ObservableCollection<VehicleDataGridItem>(_vehicleDataGridList.ResetList(RemoveVehicle));
                    VehicleItem = _vehicleDataGridList.FirstOrDefault(x => x.VehicleItem.ID == vehicle.ID);
                }
            }
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
            // The control model's Apply is skipped when it reports no change; added vehicles were
            // already passed to SetItem when picked.
            if (CustomerDataContext.HasChanged())
            {
                CustomerDataContext.Apply();
            }
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            CustomerDataContext = new CustomerDetailCtrlModel();
            _vehicleDB = DatabaseFactory.Model<VehicleDetails>();
            _customerDB = DatabaseFactory.Model<CustomerDetails>();
            // A caller may have set CustomerItem through UpdateView before the window loaded, when
            // the inner overload returned early for lack of a control model; this call fills the
            // view now that one exists.
            UpdateView(CustomerItem);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // Apply is also enabled while a vehicle is selected, even with no customer field
            // edits; before the window has loaded there are no fields.
            ApplyData = (CustomerDataContext?.HasChanged() ?? false) || (VehicleItem != null);
        }

        public override void CloseExecute(object parameter)
        {
            base.CloseExecute(parameter);
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            // Keeps VehicleRegNumber in step with the selected row; it becomes null when the
            // selection is cleared.
            if (info == nameof(VehicleItem))
            {
                VehicleRegNumber = VehicleItem?.RegNumber;
            }
        }

        /// <summary>
        /// Accepts a CustomerDetail or a string customer reference. For a string, the first
        /// customer whose CustomerRef equals it is used, or null if none does; any other type
        /// leaves CustomerItem null.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            CustomerItem = item as CustomerDetail;
            if (item is string)
            {
                CustomerItem = DatabaseFactory.Model<CustomerDetails>().GetItems().FirstOrDefault(x => x.CustomerRef == item.ToString());
            }
            UpdateView(CustomerItem);
        }

        private void UpdateView(CustomerDetail customer)
        {
            // Before OnWindowLoaded there is no control model, so only CustomerItem is kept and
            // the load step finishes the job.
            if (CustomerDataContext == null)
            {
                return;
            }
            CustomerDataContext.UpdateView(customer);

            // The grid list is rebuilt for the given customer and kept in _vehicleDataGridList,
            // which later adds and removes reuse.
            _vehicleDataGridList = new VehicleDataGridList(customer, RemoveVehicle);
            VehicleList = new ObservableCollection<VehicleDataGridItem>(_vehicleDataGridList);
        }

        /// <summary>
        /// Rebuilds VehicleList from the shared grid list, passing itself back to ResetList.
        /// </summary>
        public void RemoveVehicle(VehicleDataGridItem vehicle)
        {
            DatabaseFactory.Model<VehicleDetails>().GetItemAsync();
            VehicleList = new ObservableCollection<VehicleDataGridItem>(_vehicleDataGridList.ResetList(RemoveVehicle));
        }

        /// <summary>
        /// Set only through UpdateView; holds the customer the window shows, or null if none was
        /// found.
        /// </summary>
        public CustomerDetail CustomerItem
        {
            get;
            private set;
        }

        public ObservableCollection<VehicleDataGridItem> VehicleList
        {
            get => GetValue<ObservableCollection<VehicleDataGridItem>>("VehicleList");
            set => SetValue("VehicleList", value);
        }

        public VehicleDataGridItem VehicleItem
        {
            get => GetValue<VehicleDataGridItem>("VehicleItem");
            set => SetValue("VehicleItem", value);
        }

        public string VehicleRegNumber
        {
            get => GetValue<string>("VehicleRegNumber");
            set => SetValue("VehicleRegNumber", value);
        }

        public CustomerDetailCtrlModel CustomerDataContext
        {
            get => GetValue<CustomerDetailCtrlModel>("CustomerDataContext");
            set => SetValue("CustomerDataContext", value);
        }

        public bool HasLoadedRecords
        {
            get => GetValue<bool>("HasLoadedRecords");
            set => SetValue("HasLoadedRecords", value);
        }

        public bool IsCustomerDetailsValid
        {
            get => GetValue<bool>("IsCustomerDetailsValid");
            set => SetValue("IsCustomerDetailsValid", value);
        }

        public bool ApplyValues
        {
            get => GetValue<bool>("ApplyValues");
            set => SetValue("ApplyValues", value);
        }

        public Visibility ShowRemoveBTN
        {
            get => GetValue<Visibility>("ShowRemoveBTN");
            set => SetValue("ShowRemoveBTN", value);
        }
    }

    public partial class CustomerDetailView : Window
    {
        public CustomerDetailView()
        {
            InitializeComponent();
        }

        public CustomerDetailViewModel DataModel => DataContext as CustomerDetailViewModel;
    }
}
