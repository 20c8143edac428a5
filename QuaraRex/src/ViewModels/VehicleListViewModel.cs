/*
 * Shows every stored vehicle as an editable grid row with its owner, and applies or deletes them.
 * The customer, vehicle and work tables are read into fields, and the constructor and UpdateView
 * wrap each vehicle, in registration order, in a VehicleItem built from those tables. OnIdle
 * enables the command when any row reports a change. Apply writes the changed rows back, and
 * DeleteVehicle removes a vehicle that has no work and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.ViewModels
{
  public class VehicleListViewModel : WindowViewModel
  {
    /// <summary>
    /// Read when the object is built; UpdateView builds its new rows from these same references
    /// without reading the tables again.
    /// </summary>
    private IEnumerable<CustomerDetail> _customerDetails = DatabaseFactory.Model<CustomerDetails>().Data;
    private IEnumerable<VehicleDetail> _vehicleDetails = DatabaseFactory.Model<VehicleDetails>().Data;
    private IEnumerable<WorkDetail> _workDetails = DatabaseFactory.Model<WorkDetails>().Data;

    public VehicleListViewModel()
    {
      DetailsValidCommand = new DelegateCommand(ExecuteDetailsValid, CanExecuteDetailsValid);

      ColumnCollection = new ObservableCollection<DataGridColumn>(CreateColumns());

      VehicleList = new ObservableCollection<VehicleItem>(new VehicleItems(_customerDetails, _vehicleDetails, _workDetails));
    }

    protected override void OnIdle(object sender, EventArgs e)
    {
      base.OnIdle(sender, e);

      // True when at least one row has changed; CanExecuteDetailsValid returns this cached value.
      IsCustomerDetailsValid = VehicleList.FirstOrDefault(x => x.HasChanged) != null;

      NotifyPropertyChanged(nameof(IsCustomerDetailsValid));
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
      return IsCustomerDetailsValid;
    }

    public void Apply()
    {
      // Only rows reporting a change are written, each through its own VehicleItem.
      foreach (var item in VehicleList.Where(x => x.HasChanged))
      {
        item.UpadateVehicle();
      }
    }

    /// <summary>
    /// Deletes the selected vehicle unless work is recorded for it.
    /// </summary>
    public void DeleteVehicle()
    {
      if (VehicleSelectedItem == null || VehicleSelectedItem.ContainsWork)
        return;

      DatabaseFactory.Model<VehicleDetails>().DeleteItem(VehicleSelectedItem.VehicleID);
      // The whole list is rebuilt rather than the one row being removed.
      UpdateView();
    }

    /// <summary>
    /// Open vehicle details
    /// </summary>
    public void ShowVehicleDetails()
    {
      VehicleSelectedItem?.ShowVehicleDetails();
    }

    /// <summary>
    /// Open customer details
    /// </summary>
    public void ShowCustomerDetails()
    {
      VehicleSelectedItem?.ShowCustomerDetails();
    }

    public override void UpdateView()
    {
      base.UpdateView();

      // The old collection is emptied before it is replaced, so anything still holding it sees no
      // rows.
      VehicleList.Clear();

      VehicleList = new ObservableCollection<VehicleItem>(new VehicleItems(_customerDetails, _vehicleDetails, _workDetails));

      NotifyPropertyChanged(nameof(VehicleList));
    }

    private DataGridColumn[] CreateColumns()
    {
      var columns = new DataGridColumn[]
        {
          NNDataGridColumn.NumericColumn("Vehicle ID", "VehicleID", 50, true),
          NNDataGridColumn.ComboBoxColumn("Owner Details", "OwnerDetails", 200, _customerDetails.Select(s => VehicleItem.GetName(s)).ToList()),
          NNDataGridColumn.TextColumn("Car Make", "CarMake", isReadOnly: true),
          NNDataGridColumn.TextColumn("Car Model", "CarModel", isReadOnly: true),
          NNDataGridColumn.TextColumn("Reg Number", "RegNumber", 100, true, false)
         };

      return columns;
    }

    #region Properties

    /// <summary>
    /// True when all fields are valid
    /// </summary>
    public bool IsCustomerDetailsValid { get; set; }

    /// <summary>
    /// Column definitions
    /// </summary>
    public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

    /// <summary>
    /// The list of items
    /// </summary>
    public ObservableCollection<VehicleItem> VehicleList { get; private set; }

    /// <summary>
    /// Selected item in list
    /// </summary>
    public VehicleItem VehicleSelectedItem { get; set; }

    #endregion Properties
  }

  /// <summary>
  /// For the vehicles grid
  /// </summary>
  public class VehicleItems : List<VehicleItem>
  {
    public VehicleItems(IEnumerable<CustomerDetail> customers, IEnumerable<VehicleDetail> vehicles, IEnumerable<WorkDetail> workDetails)
    {
      // Rows follow registration order; each VehicleItem is given all customers and work lines
      // along with its own vehicle.
      foreach (var item in vehicles.OrderBy(x => x.RegNumber))
      {
        Add(new VehicleItem(customers, item, workDetails));
      }
    }

    /// <summary>
    /// True if any detail has changed
    /// </summary>
    public bool HasChanged
    {
      get { return this.FirstOrDefault(x => x.HasChanged) != null; }
    }
  }
}
