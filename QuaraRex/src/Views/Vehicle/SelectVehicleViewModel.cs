/*
 * View models for a vehicle picker window and for the add/edit vehicle dialog it opens.
 * AddNewVehicleViewModel passes the vehicle to a VehicleDetailCtrlModel, which loads, tracks and
 * applies its changes, and it enables the dialog's apply button while that control reports
 * changes. SelectVehicleViewModel fetches the vehicle, customer and work-detail tables when its
 * window loads and filters vehicles by registration, make and model prefixes.
 * NotifyPropertyChanged chains the state: selecting a vehicle finds its customer and work records,
 * and a customer fills the name, address and registration list. Its commands open dialogs to add,
 * edit or view the selected vehicle, to link or open its customer, or to delete the vehicle, and
 * most then refresh the search.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using QuaraRex.Views;
using QuaraRex.Views.Custormer;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace QuaraRex.Views.Vehicle
{
    /// <summary>
    /// Holds the vehicle being added or edited in _vehicle and delegates its display and applying
    /// to VehicleDetailContext.
    /// </summary>
    public class AddNewVehicleViewModel : WindowViewModel
    {
        QuaraRex.Model.VehicleDetail _vehicle;

        public AddNewVehicleViewModel()
        {
            // The control model is created here so the other methods can use it. OnIdle still
            // checks it for null because the public setter can replace it.
            VehicleDetailContext = new Views.Vehicle.Control.VehicleDetailCtrlModel();
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
            // The base apply runs first, then the control model applies its own edits.
            VehicleDetailContext.Apply();

        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            VehicleDetailContext.UpdateView();
            // After the view refresh, the car make selection is set from the vehicle last passed
            // to UpdateView; this is null if UpdateView was never called.
            VehicleDetailContext.UpdateCarMakeItem(_vehicle);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            if (VehicleDetailContext == null) return;

            // Apply is enabled only while the control reports changed vehicle details, and this is
            // re-checked on each idle pass.
            ApplyData = VehicleDetailContext.VehicleDetailsChanged();

        }

        public override void UpdateView()
        {
            // A blank VehicleDetail makes this the add-new path used by AddCommandExecute.
            // EditCommandExecute passes the chosen vehicle instead.
            UpdateView(new QuaraRex.Model.VehicleDetail());
        }



        public override void UpdateView<T>(T item)
        {
            // An item of any other type becomes null through the as cast, and that null is passed
            // on to the control.
            _vehicle = item as QuaraRex.Model.VehicleDetail;
            VehicleDetailContext.UpdateView(_vehicle);
        }


        public Views.Vehicle.Control.VehicleDetailCtrlModel VehicleDetailContext
        {
            get
            {
                return GetValue<Views.Vehicle.Control.VehicleDetailCtrlModel>();
            }

            set
            {
                SetValue(value);
            }
        }

    }
    public class SelectVehicleViewModel : WindowViewModel
    {
        /// <summary>
        /// These three tables are fetched from DatabaseFactory in OnWindowLoaded, and the search
        /// and lookups below read them, so they are unset until the window has loaded.
        /// </summary>
        private Model.VehicleDetails _vehicleDB;

        private Model.CustomerDetails _customerDB;

        private Model.WorkDetails _workDetailDB;

        public SelectVehicleViewModel()
        {
            AddCommand = new Command(AddCommandExecute, AddCommandCanExecute);
            EditCommand = new Command(EditCommandExecute, EditCommandCanExecute);
            CarRepairCommand = new Command(CarRepairCommandExecute, CarRepairCommandCanExecute);
            SelectCustomerCommand = new Command(SelectCustomerCommandExecute, SelectCustomerCommandCanExecute);
            DeleteCommand = new Command(DeleteCommandExecute, DeleteCommandCanExecute);
        }
        #region "AddCommand Command"


        public Command AddCommand
        {
            get;
            set;
        }
        bool AddCommandCanExecute(object param)
        {
            return true;
        }
        void AddCommandExecute(object param)
        {
            // The dialog opens with a blank vehicle. On OK its registration becomes the search
            // text, which re-runs the search and selects the vehicle if it is the only match.
            AddNewVehicleView _VehicleView = new Views.Vehicle.AddNewVehicleView();
            _VehicleView.Owner = Application.Current.MainWindow;
            _VehicleView.DataModel.UpdateView();

            if (_VehicleView.ShowDialog() == true)
            {
                SearchRegnumber = _VehicleView.DataModel.VehicleDetailContext.RegNumber;
            }
        }
        #endregion


        #region "EditCommand Command"


        public Command EditCommand
        {
            get;
            set;
        }
        bool EditCommandCanExecute(object param)
        {
            return VehicleItem != null;
        }

        void EditCommandExecute(object param)
        {
            AddNewVehicleView _VehicleView = new Views.Vehicle.AddNewVehicleView();
            _VehicleView.Owner = Application.Current.MainWindow;
            // This is the same dialog as Add, loaded with the selected vehicle. After OK the
            // search is set to the saved registration, as in AddCommandExecute.
            _VehicleView.DataModel.UpdateView(VehicleItem);
            _VehicleView.DataModel.VehicleDetailContext.IsNewVehicle = true;

            if (_VehicleView.ShowDialog() == true)
            {
                SearchRegnumber = _VehicleView.DataModel.VehicleDetailContext.RegNumber;
            }
        }
        #endregion




        #region "CarRepairCommand Command"


        public Command CarRepairCommand
        {
            get;
            set;
        }
        bool CarRepairCommandCanExecute(object param)
        {
            return VehicleItem != null;
        }
        void CarRepairCommandExecute(object param)
        {
            // Shows the selected vehicle's details modally; nothing is refreshed afterwards.
            VehicleDetailView _detailView = new VehicleDetailView();
            _detailView.Owner = Application.Current.MainWindow;
            _detailView.DataModel.UpdateView(VehicleItem);
            _detailView.ShowDialog();
        }
        #endregion






        #region "Delete Command"


        public Command DeleteCommand
        {
            get;
            set;
        }

        /// <summary>
        /// HasWorkDetails is true only when the selected vehicle has no work records, so deletion
        /// is allowed just for vehicles without work history.
        /// </summary>
        bool DeleteCommandCanExecute(object param)
        {
            return HasWorkDetails;
        }

        void DeleteCommandExecute(object param)
        {
            if (MessageBox.Show("Do you want to delete vehicle reg " + VehicleItem.RegNumber + " ?", "Delete Reg Number " + VehicleItem.RegNumber + " ", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                // Deletes by ID, asks the factory's vehicle model to reload its items, then
                // re-filters the list.
                _vehicleDB.DeleteItem(VehicleItem.ID);
                DatabaseFactory.Model<Model.VehicleDetails>().GetItemAsync();
                UpdateSearch();
            }
        }
        #endregion

        #region "Select Customer Command"


        public Command SelectCustomerCommand
        {
            get;
            set;
        }

        bool SelectCustomerCommandCanExecute(object param)
        {
            return VehicleItem != null;
        }

        void SelectCustomerCommandExecute(object param)
        {
            // Without a linked customer the user picks one and the vehicle takes its ID and
            // reference, saved before the customer's vehicles are listed. Otherwise the existing
            // customer is opened for viewing or editing.
            if (CustomerItem == null)
            {
                SelectCustormerView customerView = new SelectCustormerView();
                customerView.Owner = App.MainForm;
                if (customerView.ShowDialog() == true)
                {
                    VehicleItem.CustomerID = customerView.DataModel.CustomerItem.ID;
                    VehicleItem.CustomerRef = customerView.DataModel.CustomerItem.CustomerRef;
                    _vehicleDB.SetItem(VehicleItem);
                    CustomerItem = customerView.DataModel.CustomerItem;
                }
            }
            else
            {
                CustomerDetailView customerView = new CustomerDetailView();
                customerView.Owner = App.MainForm;
                customerView.DataModel.UpdateView(CustomerItem);
                DialogResult = customerView.ShowDialog();
            }
        }
        #endregion


        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            // The tables must be fetched before UpdateSearch, which reads _vehicleDB. With no
            // search text, every vehicle is listed.
            _vehicleDB = DatabaseFactory.Model<Model.VehicleDetails>();
            _customerDB = DatabaseFactory.Model<Model.CustomerDetails>();
            _workDetailDB = DatabaseFactory.Model<Model.WorkDetails>();
            UpdateSearch();
        }
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // OK stays enabled only while a vehicle is selected. The four commands that depend on
            // the selection or on HasWorkDetails are re-queried on each idle pass, and AddCommand
            // is always enabled.
            ApplyData = VehicleItem != null;
            SelectCustomerCommand.RaiseCanExecute();
            CarRepairCommand.RaiseCanExecute();
            DeleteCommand.RaiseCanExecute();
            EditCommand.RaiseCanExecute();
        }
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // The case labels are this class's property names, so changing one of these properties
            // updates the dependent state below.
            switch (info)
            {
                case "VehicleItem":
                    // This is cleared first so that delete stays disabled when no vehicle is
                    // selected.
                    HasWorkDetails=false;
                    if (VehicleItem == null)
                    {
                        CustomerItem = null;
                    }
                    else
                    {
                        // A customer is matched by CustomerRef when the vehicle has one, otherwise
                        // by CustomerID. For example, a vehicle with an empty ref and CustomerID 7
                        // finds the customer with ID 7. No match gives null.
                        CustomerItem = _customerDB.Data.FirstOrDefault(x => string.IsNullOrEmpty(VehicleItem.CustomerRef) ? x.ID == VehicleItem.CustomerID : x.CustomerRef == VehicleItem.CustomerRef);

                        // True means that no work detail carries this vehicle's VehicleRef.
                        HasWorkDetails = !_workDetailDB.Data.Any(x => x.VehicleRef == VehicleItem.VehicleRef);
                    }
                    break;

                case "CustomerItem":

                    // With no customer, name and address become null and the registration list is
                    // empty.
                    Name = CustomerItem?.ContactName;
                    Address = CustomerItem?.Address;
                    RegNumber = "";
                    if (CustomerItem != null)
                    {
                        // The registrations of all vehicles whose CustomerRef matches the customer
                        // are joined with ", ", e.g. "AB12 CDE, XY34 ZZZ", in the order GetItems
                        // returns them.
                        foreach (var item in _vehicleDB.GetItems().Where(x => x.CustomerRef == CustomerItem.CustomerRef))
                        {
                            if (!string.IsNullOrEmpty(RegNumber)) RegNumber += ", ";
                            RegNumber += item.RegNumber;
                        }
                    }

                    break;

                case "SearchRegnumber":
                case "SearchCarMake":
                case "SearchCarModel":
                    // Any change to one of the three filters rebuilds VehicleList at once.
                    UpdateSearch();
                    break;
            }
        }

        /// <summary>
        /// Builds VehicleList from the vehicles that pass all three filters, sorted by
        /// registration. An empty filter passes every vehicle.
        /// </summary>
        void UpdateSearch()
        {
            VehicleList = new ObservableCollection<VehicleDetail>(_vehicleDB.GetItems().Where(x =>
            {
                bool regTest = string.IsNullOrEmpty(SearchRegnumber);
                bool carMakeTest = string.IsNullOrEmpty(SearchCarMake);
                bool carModelTest = string.IsNullOrEmpty(SearchCarModel);


                // A filter longer than the stored value, or a null stored value, leaves the test
                // false and drops the vehicle. The lengths compared here still include spaces.
                if (!regTest && x.RegNumber?.Length >= SearchRegnumber?.Length)
                {
                    // Both sides drop their spaces before the prefix test, so "AB1" and "AB12CDE"
                    // both match "AB12 CDE".
                    regTest = x.RegNumber.Replace(" ", "").ToUpper().StartsWith(SearchRegnumber.Replace(" ", "").ToUpper());
                }

                if (!carMakeTest && x.CarMake?.Length >= SearchCarMake?.Length)
                {
                    // Make and model use a case-insensitive prefix test without removing spaces,
                    // so "fo" matches "Ford".
                    carMakeTest = x.CarMake.Substring(0, SearchCarMake.Length).ToUpper() == SearchCarMake.ToUpper();
                }

                if (!carModelTest && x.CarModel?.Length >= SearchCarModel?.Length)
                {
                    carModelTest = x.CarModel.Substring(0, SearchCarModel.Length).ToUpper() == SearchCarModel.ToUpper();
                }

                return regTest && carMakeTest && carModelTest;

            }).OrderBy(x => x.RegNumber));

            // A single result is selected automatically. With no results or several, the current
            // selection is left as it was.
            if (VehicleList.Count == 1)
            {
                VehicleItem = VehicleList[0];
            }
        }



        public ObservableCollection<Model.VehicleDetail> VehicleList
        {
            get
            {
                return GetValue<ObservableCollection<Model.VehicleDetail>>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Setting this refreshes CustomerItem and HasWorkDetails through NotifyPropertyChanged.
        /// </summary>
        public Model.VehicleDetail VehicleItem
        {
            get
            {
                return GetValue<Model.VehicleDetail>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// This is a plain property, so its changes raise no notification. DeleteCommand picks them
        /// up when OnIdle re-queries it.
        /// </summary>
        public bool HasWorkDetails 
        {
            get;
            set;
        }

        /// <summary>
        /// Setting this rebuilds Name, Address and RegNumber.
        /// </summary>
        public Model.CustomerDetail CustomerItem
        {
            get
            {
                return GetValue<Model.CustomerDetail>();
            }

            set
            {
                SetValue(value);
            }
        }
        /// <summary>
        /// Setting any of the three search properties re-runs UpdateSearch.
        /// </summary>
        public string SearchRegnumber
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }

        public string SearchCarMake
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }

        public string SearchCarModel
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }

        public string Name
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }

        public string Address
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Holds the comma-separated registrations of the linked customer's vehicles, not only the
        /// selected vehicle's own registration.
        /// </summary>
        public string RegNumber
        {
            get
            {
                return Getstring();
            }

            set
            {
                SetValue(value);
            }
        }
    }

  
}
