/*
 * Edits one vehicle record and keeps the form's derived values in step with it. UpdateView<T>
 * copies a VehicleDetail into notifying properties and finds its customer, and UpdateView fills
 * the make list with one entry per make. The NotifyPropertyChanged override then reacts to
 * property names: it writes date text, shows the customer name, rebuilds the make and model
 * selections and rechecks the registration. UpdateView<T> must run before UpdateView,
 * UpdateCarMakeItem or Apply, because it sets _vehicleDB. Apply saves the current values and makes
 * the saved row the baseline that VehicleDetailsChanged compares against.
 */
using QuaraRex.Model;
using QuaraRex.Views.Custormer;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Command = global::TallaRio.Command;
using DatabaseInterface;




namespace QuaraRex.Views.Vehicle.Control
{
    public class VehicleDetailCtrlModel
        : ViewModel
    {
        /// <summary>
        /// Vehicle table handle, set on every UpdateView&lt;T&gt; call; its Data is searched for
        /// registrations and for the models of a make.
        /// </summary>
        VehicleDetails _vehicleDB;
        /// <summary>
        /// Baseline record. While it is null, NotifyPropertyChanged skips its follow-up work and
        /// VehicleDetailsChanged returns false.
        /// </summary>
        VehicleDetail _vehicleItem;
        /// <summary>
        /// Customer whose ContactName is shown as CustomerName; set by UpdateView&lt;T&gt; or by
        /// the selection dialog.
        /// </summary>
        CustomerDetail _customerItem;
        IEnumerable<CustomerDetail> _customerDetails;

        public VehicleDetailCtrlModel()
        {
            // _vehicleItem is still null here, so this default does not also write Servicedate
            // text.
            ServicedateTime = DateTime.Now;

            SelectCustomerCommand = new Command(SelectCustomerCommandExecute);
        }

        /// <summary>
        /// Compares by CarModel lowercased and trimmed, so " Focus" and "focus" are one model for
        /// Distinct. The hash uses the same normalisation, so equal items also hash equal. A null
        /// CarModel throws.
        /// </summary>
        private class CarModelComparer : IEqualityComparer<VehicleDetail>  {

            public bool Equals(VehicleDetail x, VehicleDetail y)
            {
                return x.CarModel.ToLower().Trim().Equals(y.CarModel.ToLower().Trim());
            }

            public int GetHashCode(VehicleDetail obj)
            {
              return obj.CarModel.ToLower().Trim().GetHashCode();
            }
        }

        /// <summary>
        /// Same rule as CarModelComparer, applied to CarMake; UpdateView uses it to keep one list
        /// entry per make.
        /// </summary>
        private class CarMakeComparer : IEqualityComparer<VehicleDetail>
        {

            public bool Equals(VehicleDetail x, VehicleDetail y)
            {
                return x.CarMake.ToLower().Trim().Equals(y.CarMake.ToLower().Trim());
            }

            public int GetHashCode(VehicleDetail obj)
            {
                return obj.CarMake.ToLower().Trim().GetHashCode();
            }
        }


        public Command SelectCustomerCommand { get; set; }

        /// <summary>
        /// Shows the customer picker as a modal dialog owned by the main form. Customer values are
        /// copied only when it returns true, so a cancel keeps the current customer. Setting
        /// CustomerRef then refreshes CustomerName through NotifyPropertyChanged.
        /// </summary>
        void SelectCustomerCommandExecute(object param)
        {
            SelectCustormerView selectCustormerView = new SelectCustormerView();

            selectCustormerView.Owner = App.MainForm;

            var result = selectCustormerView.ShowDialog();

            if(result ==true)
            {
                _customerItem = selectCustormerView.DataModel.CustomerItem;
                CustomerID = _customerItem.ID;
                CustomerRef = _customerItem.CustomerRef;
            }
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
        }

        /// <summary>
        /// Every notification reaches the base first and then any follow-up chosen by property
        /// name. A follow-up may set further properties, which re-enter this method with their own
        /// names.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // UpdateView<T> clears _vehicleItem while loading, so the property sets it makes
            // trigger none of the cases below.
            if (_vehicleItem == null)
                return;

            switch (info)
            {
                case "MOTdateTime":
                    // Date pickers bind the DateTime properties; each change is written back as
                    // short date text, which is what gets saved and compared.
                    MOTdate = MOTdateTime.ToShortDateString();
                    break;
                case "ServicedateTime":
                    Servicedate = ServicedateTime.ToShortDateString();
                    break;
                case "ScheduledateTime":
                    Scheduledate = ScheduledateTime.ToShortDateString();
                    break;
                case "CustomerRef":
                    CustomerName = _customerItem?.ContactName;
                    break;
                case "VehicleList":
                case "CarMakeItem" :
                    // CarMakeItem may be null here; UpdateCarMakeItem then falls back to the
                    // loaded vehicle.
                    UpdateCarMakeItem(CarMakeItem);
                    break;
                case "CarMakeText":
                    // Typed make text rebuilds the model list for that make and keeps the model of
                    // the selected make item, if there is one.
                    UpdateCarModelItem(CarMakeText, CarMakeItem?.CarModel);
                    break;
                case "CarModeltem":
                case "CarModelText":
                    // A selected model item wins over typed text. With neither, the model becomes
                    // an empty string rather than null.
                    CarModel = CarModeltem?.CarModel ?? CarModelText ?? string.Empty;
                    break;
                case "RegNumber":
                    // Only the side effect counts: VehicleExists is updated for Apply and the
                    // view.
                    CheckRegNumber();
                    break;
            }

        }

        /// <summary>
        /// Saves the form as one record. When the registration is already stored, that row's ID and
        /// VehicleRef are reused so the save goes to the existing row.
        /// </summary>
        public void Apply()
        {
            var dbItem = NewVehicleDetail;

            if(VehicleExists)
            {
               // Registrations are matched after uppercasing, trimming and removing spaces on both
               // sides, so "ab12 cde" matches "AB12CDE". This relies on VehicleExists having been
               // set by the same test in CheckRegNumber.
               var item = _vehicleDB.Data.FirstOrDefault(x => x.RegNumber.ToUpper().Trim().Replace(" ", "").Equals(RegNumber.ToUpper().Trim().Replace(" ", "")));
               
                dbItem.ID = item.ID;
                dbItem.VehicleRef = item.VehicleRef;

            }

            // A vehicle without a reference gets a new one, and it is copied back so the form
            // shows it.
            if (string.IsNullOrEmpty(dbItem.VehicleRef))
                dbItem.VehicleRef = _vehicleDB.NewVehicleRef();
            VehicleRef = dbItem.VehicleRef;

            dbItem.CustomerRef = CustomerRef;

            ID = _vehicleDB.SetItem(dbItem);

            // Reloading the saved row makes it the baseline, so VehicleDetailsChanged now compares
            // against what was stored under the returned ID.
            _vehicleItem = _vehicleDB.Data.FirstOrDefault(x=>x.ID == ID);
        }

        /// <summary>
        /// Returns false when there is no baseline or when a required field is empty. Otherwise it
        /// returns true if any field differs from the baseline. Strings are compared after
        /// trimming, so a Mileage of "12000 " against "12000" counts as unchanged.
        /// </summary>
        public bool VehicleDetailsChanged()
        {
            if (_vehicleItem == null || string.IsNullOrEmpty(CustomerRef) ||
                       string.IsNullOrEmpty(CarMake) || string.IsNullOrEmpty(CarModel) ||
                       string.IsNullOrEmpty(Mileage) || string.IsNullOrEmpty(RegNumber))
                return false;

            return _vehicleItem.ID != ID ||
                _vehicleItem.CustomerID != CustomerID ||
                _vehicleItem.CustomerRef.Trim() != CustomerRef.Trim() ||
                _vehicleItem.CarMake.Trim() != CarMake.Trim() ||
                _vehicleItem.CarModel.Trim() != CarModel.Trim() ||
                _vehicleItem.RegNumber.Trim() != RegNumber.Trim() ||
                _vehicleItem.VINnumber.Trim() != VINnumber.Trim() ||
                _vehicleItem.EngineNumber.Trim() != EngineNumber.Trim() ||
                _vehicleItem.Mileage.Trim() != Mileage.Trim() ||
                _vehicleItem.MOTValue != MOTValue ||
                _vehicleItem.Fuel != Fuel ||
                _vehicleItem.MOTdate.Trim() != MOTdate.Trim() ||
                _vehicleItem.Servicedate.Trim() != Servicedate.Trim() ||
                _vehicleItem.Scheduledate.Trim() != Scheduledate.Trim() ||
                _vehicleItem.Comment.Trim() != Comment.Trim();
        }

        public override void UpdateView<T>(T item)
        {
            // Both lookups are repeated on every call, so the customer list reflects the database
            // at load time.
            _customerDetails = DatabaseFactory.Model<CustomerDetails>().GetItems();
            _vehicleDB = DatabaseFactory.Model<VehicleDetails>();

            // Cleared first so the property sets below run without the NotifyPropertyChanged
            // follow-ups.
            _vehicleItem = null;

            var data = item as VehicleDetail;

            // A null or non-VehicleDetail item leaves _vehicleItem null, and the form does no
            // change tracking.
            if (data == null)
                return;

            ID = data.ID;
            VehicleRef = data.VehicleRef;
            CustomerID = data.CustomerID;
            CustomerRef = data.CustomerRef;

            // An empty make or model selects the first list entry instead of setting text; a stored
            // one selects no entry by index, so the lists' arrival leaves it to UpdateCarMakeItem.
            CarMakeIndex = CarModelIndex = -1;
            if (string.IsNullOrEmpty(data.CarMake))
                CarMakeIndex = 0;
            else
                CarMake = data.CarMake;

            if (string.IsNullOrEmpty(data.CarModel))
                CarModelIndex = 0;
            else
                CarModel = data.CarModel;

            // The RegNumber setter uppercases the value and removes spaces, so data.RegNumber must
            // not be null.
            RegNumber = data.RegNumber;

            VINnumber = data.VINnumber;
            EngineNumber = data.EngineNumber;
            Mileage = data.Mileage;
            MOTValue = data.MOTValue;
            Fuel = data.Fuel;
            Comment = data.Comment;
            MOTdate = data.MOTdate;
            // Convert.ToDateTime gives DateTime.MinValue for a null string and throws
            // FormatException for an empty one. Unlike the dates below, MOTdate gets no default.
            MOTdateTime = Convert.ToDateTime(MOTdate);


            // A missing date is written back into data itself. The baseline then holds the same
            // default, so it does not count as a change.
            if (string.IsNullOrEmpty(data.Servicedate))
                data.Servicedate = DateTime.Now.ToShortDateString();

            Servicedate = data.Servicedate;
            ServicedateTime = Convert.ToDateTime(Servicedate);

            if (string.IsNullOrEmpty(data.Scheduledate))
                data.Scheduledate = DateTime.Now.ToShortDateString();

            Scheduledate = data.Scheduledate;
            ScheduledateTime = Convert.ToDateTime(Scheduledate);

            // The customer is matched by exact CustomerRef; no match leaves CustomerName empty.
            _customerItem = _customerDetails.FirstOrDefault(x => x.CustomerRef == CustomerRef);

            CustomerName = _customerItem?.ContactName ?? string.Empty;

            IsNewVehicle = string.IsNullOrEmpty(CustomerRef);

            // Assigned last, which turns the NotifyPropertyChanged follow-ups back on.
            _vehicleItem = data;
        }

        public override void UpdateView()
        {
            // Builds one entry per make, keeping the first stored vehicle seen for each make.
            // Setting VehicleList triggers UpdateCarMakeItem through NotifyPropertyChanged.
            VehicleList = new ObservableCollection<VehicleDetail>(_vehicleDB.GetItems().Distinct(new CarMakeComparer()));
        }

        /// <summary>
        /// With no vehicle given, it uses the loaded baseline, which must then be set.
        /// </summary>
        public void UpdateCarMakeItem(VehicleDetail vehicle)
        {
            if(vehicle == null)
                vehicle = _vehicleItem;

            // Nothing changes when the selected item already matches both the make and the model
            // shown; the item is set only when it changes, which stops the notification loop
            // through CarMakeItem.
            if (CarMakeItem != null)
                if (CarMakeItem.CarMake.Equals(CarMake) && CarMakeItem.CarModel.Equals(CarModel))
                    return;

            // Here the make is matched after trimming only, so the case must agree.
            var car = VehicleList.FirstOrDefault(x => x.CarMake.Trim().Equals(vehicle.CarMake.Trim()));

            // Setting CarMakeItem notifies and re-enters this method; the early return above then
            // ends the loop.
            if (car != null && car != CarMakeItem)
                CarMakeItem = car;

            // If no make matched and nothing was selected before, the vehicle keeps its own make.
            UpdateCarModelItem(CarMakeItem?.CarMake ?? vehicle.CarMake, vehicle.CarModel);
        }

        /// <summary>
        /// Rebuilds the model list from stored vehicles whose make matches ignoring case, with one
        /// entry per model. An empty model selects the first entry by index. Otherwise the entry
        /// with exactly that model is selected, or null if none matches.
        /// </summary>
        public void UpdateCarModelItem(string carMake, string carModel)
        {
            CarMake = carMake ?? string.Empty;

            CarModelList = new ObservableCollection<VehicleDetail>(_vehicleDB.Data.Where(x => x.CarMake.ToUpper() == CarMake.ToUpper()).Distinct(new CarModelComparer()));

            if (string.IsNullOrEmpty(carModel))
                CarModelIndex = 0;
            else
                CarModeltem = CarModelList.FirstOrDefault(x => x.CarModel == carModel);
        }

        public bool CheckRegNumber()
        {
            // Stores the result in VehicleExists as well as returning it, using the same
            // normalisation as Apply.
            return VehicleExists = _vehicleDB.Data.Any(x => x.RegNumber.ToUpper().Trim().Replace(" ", "").Equals(RegNumber.ToUpper().Trim().Replace(" ", "")));
        }

        #region Property Events

        public ObservableCollection<VehicleDetail> VehicleList
        {
            get { return GetValue<ObservableCollection<VehicleDetail>>("VehicleList"); }
            set { SetValue<ObservableCollection<VehicleDetail>>("VehicleList", value); }
        }

        public VehicleDetail CarMakeItem
        {
            get { return GetValue<VehicleDetail>("CarMakeItem"); }
            set { SetValue<VehicleDetail>("CarMakeItem", value); }
        }

        public int CarMakeIndex
        {
            get { return GetValue<int>("CarMakeIndex"); }
            set { SetValue<int>("CarMakeIndex", value); }
        }

        public string CarMakeText
        {
            get { return GetValue<string>("CarMakeText"); }
            set { SetValue<string>("CarMakeText",value); }
        }

        public ObservableCollection<VehicleDetail> CarModelList
        {
            get { return GetValue<ObservableCollection<VehicleDetail>>("CarModelList"); }
            set { SetValue<ObservableCollection<VehicleDetail>>("CarModelList", value); }
        }

        public VehicleDetail CarModeltem
        {
            get { return GetValue<VehicleDetail>("CarModeltem"); }
            set { SetValue<VehicleDetail>("CarModeltem", value); }
        }

        public int CarModelIndex
        {
            get { return GetValue<int>("CarModelIndex"); }
            set { SetValue<int>("CarModelIndex", value); }
        }

        public string CarModelText
        {
            get { return GetValue<string>("CarModelText"); }
            set { SetValue<string>("CarModelText",value); }
        }

        public DateTime MOTdateTime
        {
            get { return GetValue<DateTime>("MOTdateTime"); }
            set { SetValue<DateTime>("MOTdateTime", value); }
        }

        public DateTime ServicedateTime
        {
            get { return GetValue<DateTime>("ServicedateTime"); }
            set { SetValue<DateTime>("ServicedateTime", value); }
        }

        public DateTime ScheduledateTime
        {
            get { return GetValue<DateTime>("ScheduledateTime"); }
            set { SetValue<DateTime>("ScheduledateTime", value); }
        }

        public string CustomerName
        {
            get { return Getstring("CustomerName"); }
            set { SetValue<string>("CustomerName",value); }
        }

        public bool IsNewVehicle
        {
            get { return GetValue<bool>("IsNewVehicle"); }
            set { SetValue<bool>("IsNewVehicle", value); }
        }

        public bool VehicleExists
        {
            get { return GetValue<bool>("VehicleExists"); }
            set { SetValue<bool>("VehicleExists", value); }
        }

        public VehicleDetail NewVehicleDetail
        {
            // Each read builds a new snapshot of the current values, so Apply can change the copy
            // without touching the form's properties.
            get
            {
                return new VehicleDetail()
                {
                    ID = ID,
                    CustomerID = CustomerID,
                    CustomerRef = CustomerRef,
                    VehicleRef = VehicleRef,
                    CarMake = CarMake,
                    CarModel = CarModel,
                    RegNumber = RegNumber,
                    VINnumber = VINnumber,
                    EngineNumber = EngineNumber,
                    Mileage = Mileage,
                    MOTValue = MOTValue,
                    Fuel = Fuel,
                    MOTdate = MOTdate,
                    Servicedate = Servicedate,
                    Scheduledate = Scheduledate,
                    Comment = Comment
                };
            }
        }


        public int ID
        {
            get { return GetValue<int>("ID"); }
            set { SetValue<int>("ID", value); }
        }


        public int CustomerID
        {
            get { return GetValue<int>("CustomerID"); }
            set { SetValue<int>("CustomerID", value); }
        }

        public string CustomerRef
        {
            get { return Getstring("CustomerRef"); }
            set { SetValue<string>("CustomerRef",value); }
        }

        public string VehicleRef
        {
            get { return Getstring("VehicleRef"); }
            set { SetValue<string>("VehicleRef", value); }
        }


        public string CarMake
        {
            get { return Getstring("CarMake"); }
            set { SetValue<string>("CarMake", value); }
        }

        public string CarModel
        {
            get { return Getstring("CarModel"); }
            set { SetValue<string>("CarModel", value); }
        }

        public string RegNumber
        {
            get { return Getstring("RegNumber"); }
            // Stores the value uppercased with spaces removed, so "ab12 cde " is kept as
            // "AB12CDE".
            set { SetValue<string>("RegNumber", value.ToUpper().Replace(" ","").Trim()); }
        }

        public string VINnumber
        {
            get { return Getstring("VINnumber"); }
            set { SetValue<string>("VINnumber", value); }
        }


        public string EngineNumber
        {
            get { return Getstring("EngineNumber"); }
            set { SetValue<string>("EngineNumber", value); }
        }

        public string Mileage
        {
            get { return Getstring("Mileage"); }
            set { SetValue<string>("Mileage", value); }
        }

        /// <summary>
        /// These two are plain properties that do not go through SetValue, so changing them raises
        /// no notification.
        /// </summary>
        public double MOTValue { get; set; }
        public double Fuel { get; set; }
      
       

        public string MOTdate
        {
            get { return Getstring("MOTdate"); }
            set { SetValue<string>("MOTdate", value); }
        }

        public string Servicedate
        {
            get { return Getstring("Servicedate"); }
            set { SetValue<string>("Servicedate", value); }
        }

        public string Scheduledate
        {
            get { return Getstring("Scheduledate"); }
            set { SetValue<string>("Scheduledate", value); }
        }

        public string Comment
        {
            get { return Getstring("Comment"); }
            set { SetValue<string>("Comment", value); }
        }

        #endregion
    }
}
