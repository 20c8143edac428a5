/*
 * Edits one vehicle record and summarises the work done on it. UpdateView reads the owner and
 * registration lists, picks the owner by CustomerID and, when VehicleID is stored, selects that
 * vehicle and copies it into the editable properties. All of those properties write through to one
 * private VehicleDetail. SelectItem then gathers the stored vehicles sharing the normalised
 * registration, and UpdateWorkList folds their work lines into one row per work number with its
 * invoice state. SaveDetails writes the edited values back and reloads, while OnIdle keeps
 * HasValidDetails current for the command.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using TallaRio;
using System.Collections.Generic;

namespace QuaraRex.ViewModels
{
  public class VehicleDetailViewModel : WindowViewModel
  {
    /// <summary>
    /// Groups work lines by work number into WorkSummaryItem rows; all vehicles passed to one
    /// instance share the same dictionary, so a work number found under two vehicles gives a single
    /// row holding both totals.
    /// </summary>
    public class WorkSummary
    {
      private Dictionary<string, WorkSummaryItem> _workList = new Dictionary<string, WorkSummaryItem>();

      public WorkSummary(string carModel, IEnumerable<WorkDetail> workItems, IEnumerable<VehicleDetail> vehicles)
      {
        foreach (var vehicle in vehicles)
        {
          AddList(carModel, workItems.Where(x => x.VehicleID == vehicle.ID));
        }
      }

      public WorkSummary(IEnumerable<WorkDetail> workItems, string carModel, int customerID, int vehicleID)
      {
        // Keeps only lines that match both the customer and the vehicle.
        AddList(carModel, workItems.Where(x => x.CustomerID == customerID && x.VehicleID == vehicleID));
      }

      /// <summary>
      /// One entry per work number: its first line starts it and the other lines add their totals.
      /// </summary>
      private void AddList(string carModel, IEnumerable<WorkDetail> workSumaryList)
      {
        foreach (var item in workSumaryList)
        {
          if (_workList.ContainsKey(item.WorkNumber))
          {
            _workList[item.WorkNumber].AddValue(item.Total);
            continue;
          }

          // The invoice is looked up only for the first line of a work number; with no invoice the
          // paid state is null and the row shows Due. Example: lines W1 10 and W1 5 give one W1
          // row with total 15 and the first line's date.
          var invoice = DatabaseFactory.Model<CustomerInvoice>().Data.FirstOrDefault(x => x.WorkNumber == item.WorkNumber);
          _workList.Add(item.WorkNumber, new WorkSummaryItem(item, carModel, invoice?.InvoicePaid));
        }
      }

      public WorkSummaryItem[] WorkList
      {
        get { return _workList.Values.ToArray(); }
      }
    }

    public class WorkSummaryItem
    {
      public WorkSummaryItem(WorkDetail item, string carModel, bool? invoicePaid)
      {
        WorkNumber = item.WorkNumber;
        WorkDate = item.WorkDate;
        CarModel = carModel;
        SummaryTotal = item.Total;
        // Only a true flag gives Paid; false and null both give Due.
        InvoicePaid = invoicePaid == true ? "Paid" : "Due";
      }

      public void AddValue(double value)
      {
        SummaryTotal += value;
      }

      #region Properties

      public string WorkNumber { get; private set; }

      public string WorkDate { get; private set; }

      public string CarModel { get; private set; }

      public double SummaryTotal { get; private set; }

      public string InvoicePaid { get; private set; }

      #endregion Properties
    }

    private WorkSummary _workSummary;

    /// <summary>
    /// Stored vehicles whose normalised registration equals the selected one; empty until
    /// SelectItem fills it, and read by UpdateWorkList.
    /// </summary>
    private List<VehicleDetail> _vehicleRegDetails = new List<VehicleDetail>();

    private CustomerDetail _selectedOwner = new CustomerDetail();

    /// <summary>
    /// Working copy behind the editable properties; the dates are held as strings in the formats
    /// the date setters write, and SaveDetails copies those strings unchanged.
    /// </summary>
    private VehicleDetail _vehicle = new VehicleDetail();

    public VehicleDetailViewModel()
    {
      DetailsValidCommand = new DelegateCommand(ExecuteDetailsValid, CanExecuteDetailsValid);
      UpdateColumns();
    }

    protected override void OnIdle(object sender, EventArgs e)
    {
      base.OnIdle(sender, e);

      // Re-evaluated on every idle pass: make, model and registration must be non-empty and an
      // owner chosen. SelectedOwner starts as an empty record, so it counts as chosen until
      // UpdateView replaces it with the lookup result, which is null when no customer has
      // CustomerID.
      HasValidDetails = !string.IsNullOrEmpty(CarMake) && !string.IsNullOrEmpty(CarModel) && !string.IsNullOrEmpty(RegNumber) && SelectedOwner != null;

      NotifyPropertyChanged("HasValidDetails");
    }

    public ICommand DetailsValidCommand { get; set; }

    public void ExecuteDetailsValid(object obj)
    {
    }

    /// <summary>
    /// Confirms if the data is valid
    /// </summary>
    public bool CanExecuteDetailsValid(object obj)
    {
      // Returns the value OnIdle last computed rather than checking the fields again.
      return HasValidDetails;
    }

    /// <summary>
    /// Stores the vehicle for the selected owner; a new vehicle gets its reference, a stored one
    /// keeps it. The lists and the work summary are then read again.
    /// </summary>
    public void SaveDetails()
    {
      var vehicleDB = DatabaseFactory.Model<VehicleDetails>();
      // A VehicleID that matches no stored vehicle, such as 0 for one not yet saved, leaves stored
      // null.
      var stored = vehicleDB.Data.FirstOrDefault(x => x.ID == VehicleID);
      var vehicle = new VehicleDetail
      {
        ID = VehicleID,
        CustomerID = SelectedOwner.ID,
        CustomerRef = SelectedOwner.CustomerRef,
        VehicleRef = stored?.VehicleRef ?? vehicleDB.NewVehicleRef(),
        CarMake = CarMake,
        CarModel = CarModel,
        RegNumber = RegNumber,
        VINnumber = VINnumber,
        EngineNumber = EngineNumber,
        Mileage = Mileage,
        MOTdate = _vehicle.MOTdate,
        MOTValue = stored?.MOTValue ?? 0,
        Servicedate = _vehicle.Servicedate,
        Fuel = stored?.Fuel ?? 0,
        Scheduledate = _vehicle.Scheduledate,
        Comment = Comment
      };

      // SetItem returns the record's ID; keeping it, together with the owner's ID, lets UpdateView
      // find and reselect the saved vehicle, including one just added.
      VehicleID = vehicleDB.SetItem(vehicle);
      CustomerID = vehicle.CustomerID;
      UpdateView();
    }

    /// <summary>
    /// Select vehicle state
    /// </summary>
    public void SelectItem(VehicleDetail item)
    {
      VehicleID = item.ID;
      CustomerID = item.CustomerID;
      CarMake = item.CarMake;
      CarModel = item.CarModel;

      // A null registration shows as empty (the setter turns null into an empty string), so the
      // registration of a vehicle shown before is not kept.
      RegNumber = item.RegNumber;

      VINnumber = item.VINnumber;
      EngineNumber = item.EngineNumber;
      Mileage = item.Mileage;
      // Convert.ToDateTime turns a null string into DateTime.MinValue and throws on text it cannot
      // parse; each setter then stores the value back in its own string format.
      MOTdate = Convert.ToDateTime(item.MOTdate);
      Servicedate = Convert.ToDateTime(item.Servicedate);
      Scheduledate = Convert.ToDateTime(item.Scheduledate);
      Comment = item.Comment;

      // Matches against SelectedItem, not item, so callers must set SelectedItem first, as
      // UpdateView does; with no selection the key is empty and only vehicles with no registration
      // match. Example: stored "ab 12" and selected "AB12" both become "AB12".
      _vehicleRegDetails = DatabaseFactory.Model<VehicleDetails>().Data.Where(x => GetRegNumber(x.RegNumber) == GetRegNumber(SelectedItem?.RegNumber)).ToList();

      UpdateWorkList();
    }

    /// <summary>
    /// Starts a new vehicle for the customer; its registration can be typed or picked.
    /// </summary>
    public void UpdateCustomer(int customerID)
    {
      IsRegNumberEnabled = true;

      // The flag is a plain property, so its change is announced by hand; the other UpdateView
      // overload turns it off.
      NotifyPropertyChanged("IsRegNumberEnabled");

      CustomerID = customerID;

      UpdateView();
    }

    public void UpdateView(int customerID, int vehicleID)
    {
      IsRegNumberEnabled = false;

      NotifyPropertyChanged("IsRegNumberEnabled");

      // Both IDs must be set before UpdateView, which selects by them.
      VehicleID = vehicleID;
      CustomerID = customerID;

      UpdateView();
    }

    /// <summary>
    /// Reads the owner and registration lists, selects the owner CustomerID and loads the vehicle
    /// VehicleID when it is stored.
    /// </summary>
    public override void UpdateView()
    {
      OwnerItems = new ObservableCollection<CustomerDetail>(DatabaseFactory.Model<CustomerDetails>().Data.OrderBy(x => x.ContactName));
      RegNumberItems = new ObservableCollection<VehicleDetail>(DatabaseFactory.Model<VehicleDetails>().Data.OrderBy(x => x.RegNumber));

      NotifyPropertyChanged("OwnerItems");
      NotifyPropertyChanged("RegNumberItems");

      // Null when no customer has CustomerID, which makes HasValidDetails false.
      SelectedOwner = OwnerItems.FirstOrDefault(x => x.ID == CustomerID);

      var vehicle = RegNumberItems.FirstOrDefault(x => x.ID == VehicleID);
      // When no stored vehicle has VehicleID, the editable fields and the work list keep their
      // previous contents.
      if (vehicle != null)
      {
        // SelectedItem is set before SelectItem because SelectItem matches registrations against
        // it.
        SelectedItem = vehicle;
        SelectItem(vehicle);
      }
    }

    /// <summary>
    /// Updates columns
    /// </summary>
    private void UpdateColumns()
    {
      HasLoadedRecords = false;
      NotifyPropertyChanged("HasLoadedRecords");

      // Columns are built only once; later calls only re-announce them.
      if (ColumnCollection == null)
      {
        ColumnCollection = new ObservableCollection<DataGridColumn>
        {
          NNDataGridColumn.TextColumn("Work number", "WorkNumber", 100),
          NNDataGridColumn.TextColumn("Date", "WorkDate", 100),
          NNDataGridColumn.TextColumn("Car model", "CarModel", 100),
          NNDataGridColumn.NumericColumn("Total", "SummaryTotal", 70),
          NNDataGridColumn.TextColumn("Invoice", "InvoicePaid", 70)
        };
      }

      NotifyPropertyChanged("ColumnCollection");
    }

    public void UpdateWorkList()
    {
      // HasLoadedRecords is false while the summary is rebuilt and true once WorkList holds the
      // new rows.
      HasLoadedRecords = false;

      NotifyPropertyChanged("HasLoadedRecords");

      // Until SelectItem has run there are no vehicles, so the summary is empty.
      _workSummary = new WorkSummary(CarMake + " : " + CarModel, DatabaseFactory.Model<WorkDetails>().Data, _vehicleRegDetails);

      // The view is told of null before the new collection, so the bound list drops the old rows
      // first.
      WorkList = null;

      NotifyPropertyChanged("WorkList");

      // Each row's car model text is make and model joined: Ford and Focus give "Ford : Focus".
      WorkList = new ObservableCollection<object>(_workSummary.WorkList);

      NotifyPropertyChanged("WorkList");

      HasLoadedRecords = true;

      NotifyPropertyChanged("HasLoadedRecords");
    }

    private string GetRegNumber(string reg)
    {
      // Uppercases, trims and removes every space, and null gives an empty string. Example: " ab
      // 12 cd " becomes "AB12CD". The stored registration and every match use this form.
      return reg?.ToUpper().Trim().ToUpper().Replace(" ", "") ?? string.Empty;
    }

    #region Properties

    /// <summary>
    /// Get the items owned by the current customer
    /// </summary>
    public ObservableCollection<CustomerDetail> OwnerItems { get; private set; }

    /// <summary>
    /// Selected owner
    /// </summary>
    public CustomerDetail SelectedOwner
    {
      get { return _selectedOwner; }
      set
      {
        // A plain field with its own notification, unlike the keyed SelectedItem below.
        _selectedOwner = value;

        NotifyPropertyChanged("SelectedOwner");
      }
    }

    /// <summary>
    /// Sets when the view should display records
    /// </summary>
    public bool HasLoadedRecords { get; set; }

    /// <summary>
    /// Column definitions
    /// </summary>
    public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

    /// <summary>
    /// ObservableCollection of workSummary columns
    /// </summary>
    public ObservableCollection<object> WorkList { get; private set; }

    /// <summary>
    /// Selected item in list
    /// </summary>
    public VehicleDetail SelectedItem
    {
      get { return GetValue<VehicleDetail>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// List of all vehicle reg numbers on file
    /// </summary>
    public ObservableCollection<VehicleDetail> RegNumberItems { get; private set; }

    /// <summary>
    /// True when all fields are valid
    /// </summary>
    public bool HasValidDetails { get; set; }

    /// <summary>
    /// Private setters: only the UpdateView overloads, UpdateCustomer, SelectItem and SaveDetails
    /// change these IDs.
    /// </summary>
    public int CustomerID { get; private set; }

    public int VehicleID { get; private set; }

    /// <summary>
    /// Flag to set when details are being edited
    /// </summary>
    public bool IsRegNumberEnabled { get; set; }

    /// <summary>
    /// Vehicle car make
    /// </summary>
    public string CarMake
    {
      get { return _vehicle.CarMake; }
      set
      {
        _vehicle.CarMake = value;

        NotifyPropertyChanged("CarMake");
      }
    }

    public string CarModel
    {
      get { return _vehicle.CarModel; }
      set
      {
        _vehicle.CarModel = value;

        NotifyPropertyChanged("CarModel");
      }
    }

    public string RegNumber
    {
      get { return _vehicle.RegNumber; }
      set
      {
        // Every registration is stored normalised, so "ab 12" is held as "AB12".
        _vehicle.RegNumber = GetRegNumber(value);

        NotifyPropertyChanged("RegNumber");
      }
    }

    public string VINnumber
    {
      get { return _vehicle.VINnumber; }
      set
      {
        _vehicle.VINnumber = value;

        NotifyPropertyChanged("VINnumber");
      }
    }

    public string EngineNumber
    {
      get { return _vehicle.EngineNumber; }
      set
      {
        _vehicle.EngineNumber = value;

        NotifyPropertyChanged("EngineNumber");
      }
    }

    public string Mileage
    {
      get { return _vehicle.Mileage; }
      set
      {
        _vehicle.Mileage = value;

        NotifyPropertyChanged("Mileage");
      }
    }

    public DateTime MOTdate
    {
      // The string is parsed by Convert.ToDateTime; a null string reads as DateTime.MinValue.
      get { return Convert.ToDateTime(_vehicle.MOTdate); }
      set
      {
        // Stored as a short date string, so the time of day is dropped.
        _vehicle.MOTdate = value.ToShortDateString();

        NotifyPropertyChanged("MOTdate");
      }
    }

    public DateTime Servicedate
    {
      get { return Convert.ToDateTime(_vehicle.Servicedate); }
      set
      {
        _vehicle.Servicedate = value.ToShortDateString();

        NotifyPropertyChanged("Servicedate");
      }
    }

    public DateTime Scheduledate
    {
      get { return Convert.ToDateTime(_vehicle.Scheduledate); }
      set
      {
        // Unlike the other two dates, the schedule date is stored as a long date string; the
        // getter parses it back with Convert.ToDateTime.
        _vehicle.Scheduledate = value.ToLongDateString();

        NotifyPropertyChanged("Scheduledate");
      }
    }

    public string Comment
    {
      get { return _vehicle.Comment; }
      set
      {
        _vehicle.Comment = value;

        NotifyPropertyChanged("Comment");
      }
    }

    #endregion Properties
  }
}
