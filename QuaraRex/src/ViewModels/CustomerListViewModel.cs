/*
 * Lists customers for a grid and feeds a search combobox whose contents depend on which search
 * flag is set. UpdateView sorts the cached customers by contact name into CustomerList, sets the
 * name flag and selects the first row. Every flag setter rebuilds the combobox through
 * SelectionMethod. Selecting a CustomerDetail or VehicleDetail through SelectedItem resolves the
 * owning customer and copies its name, address and registrations into Name, Address and RegNumber.
 * The customer cache is read when the object is built and is replaced only by UpdateViewAsync.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.ViewModels
{
  public class CustomerListViewModel : WindowViewModel
  {
    /// <summary>
    /// Customer cache used by UpdateView, SelectionMethod and the SelectedItem owner lookup; it is
    /// filled with GetItems here and swapped for the refreshed Data in UpdateViewAsync.
    /// </summary>
    private IEnumerable<CustomerDetail> _customerDetails = DatabaseFactory.Model<CustomerDetails>().GetItems();

    public CustomerListViewModel()
    {
      ColumnCollection = new ObservableCollection<DataGridColumn>(CreateColumns());
    }

    public override void UpdateView()
    {
      // CustomerList has no setter, so this call, keyed by the property's name, is the only place
      // the list is filled.
      SetValue("CustomerList", new ObservableCollection<CustomerDetail>(_customerDetails.OrderBy(x => x.ContactName)));

      // Setting the flag runs SelectionMethod, which leaves SelectedItem holding the first contact
      // name as a string; the lines below replace it with the first CustomerDetail so that Name,
      // Address and RegNumber are filled.
      IsNameSearch = true;

      // With no customers, SelectionMethod has already left SelectedItem null, so nothing is
      // selected.
      if (CustomerList.Count > 0)
      {
        SelectedItem = CustomerList.First();
      }
    }

    public void UpdateViewAsync()
    {
      // Refresh runs before Data is read, so UpdateView below works on the reloaded customers.
      DatabaseFactory.Refresh(Application.Current.MainWindow);
      _customerDetails = DatabaseFactory.Model<CustomerDetails>().Data;

      UpdateView();
    }

    public void SelectedGrid(DataGrid grid)
    {
      // The grid's selection goes through the SelectedItem setter, so picking a row also updates
      // Name, Address and RegNumber.
      SelectedItem = grid.SelectedItem;
    }

    /// <summary>
    /// Selects the correct method for selecting from a list of unique names
    /// </summary>
    private void SelectionMethod()
    {
      // Clearing both first means that when no flag is true, the combobox is left empty with no
      // selection; the null selection also sets Customer to null.
      ComboboxItems = null;
      SelectedItem = null;

      // Branches are checked in this order, so when several flags are true the earliest wins:
      // name, first name, surname, post code, registration.
      if (IsNameSearch)
      {
        ComboboxItems = new ObservableCollection<object>(_customerDetails.OrderBy(x => x.ContactName));

        // SelectedItem gets a string, not the record, so the setter leaves Customer null and keeps
        // Name, Address and RegNumber as they were; the other branches do the same.
        SelectedItem = (ComboboxItems.FirstOrDefault() as CustomerDetail)?.ContactName;

        DisplayPath = "ContactName";
      }
      else if (IsFirstNameSearch)
      {
        // The Where clause always returns true; it only clears ShowSurnameFirst on each customer
        // as the collection constructor enumerates it.
        ComboboxItems = new ObservableCollection<object>(_customerDetails.OrderBy(x => x.FirstName).Where(x =>
        {
          x.ShowSurnameFirst = false;

          return true;
        }));

        SelectedItem = (ComboboxItems.FirstOrDefault() as CustomerDetail)?.FirstName;

        DisplayPath = null;
      }
      else if (IsSurnameSearch)
      {
        // The filter is an assignment that yields true, so every customer is kept and has
        // ShowSurnameFirst set, the reverse of the first-name branch.
        ComboboxItems = new ObservableCollection<object>(_customerDetails.OrderBy(x => x.Surname).Where(x => x.ShowSurnameFirst = true));

        SelectedItem = (ComboboxItems.FirstOrDefault() as CustomerDetail)?.Surname;

        DisplayPath = null;
      }
      else if (IsPostCodeSearch)
      {
        // Customers with a null or empty post code are left out, so this list can be shorter than
        // the others.
        ComboboxItems = new ObservableCollection<object>(_customerDetails.Where(x => !string.IsNullOrEmpty(x.PostCode)).OrderBy(x => x.PostCode));

        SelectedItem = (ComboboxItems.FirstOrDefault() as CustomerDetail)?.PostCode;

        DisplayPath = "PostCode";
      }
      else if (IsRegNumberSearch)
      {
        // Registrations come from the vehicle table read at this point, not from the customer
        // cache, and the items are VehicleDetail records.
        ComboboxItems = new ObservableCollection<object>(DatabaseFactory.Model<VehicleDetails>().Data.OrderBy(x => x.RegNumber));

        SelectedItem = (ComboboxItems.FirstOrDefault() as VehicleDetail)?.RegNumber;

        DisplayPath = "RegNumber";
      }
    }

    private DataGridColumn[] CreateColumns()
    {
      var columns = new[]
      {
        NNDataGridColumn.TextColumn("Customer Ref", "CustomerRef", 80),
        NNDataGridColumn.TextColumn("Contact name", "ContactName", 120),
        NNDataGridColumn.TextColumn("First name", "FirstName"),
        NNDataGridColumn.TextColumn("Surname", "Surname"),
        NNDataGridColumn.TextColumn("Address", "Address", 100, false),
        NNDataGridColumn.TextColumn("Post code", "PostCode", 100, false),
        NNDataGridColumn.TextColumn("Telephone", "Telephone"),
        NNDataGridColumn.TextColumn("Fax", "Fax", 100, false),
        NNDataGridColumn.TextColumn("Work phone", "WorkPhone"),
        NNDataGridColumn.TextColumn("Mobile", "Mobile"),
        NNDataGridColumn.TextColumn("E_mail", "E_Mail", 100, false),
      };

      return columns;
    }

    public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

    public ObservableCollection<CustomerDetail> CustomerList
    {
      get { return GetValue<ObservableCollection<CustomerDetail>>(); }
    }

    public ObservableCollection<object> ControlItems { get; set; }

    public ObservableCollection<object> ComboboxItems
    {
      get { return GetValue<ObservableCollection<object>>(); }
      set { SetValue(value); }
    }

    public object SelectedItem
    {
      get { return GetValue<object>(); }
      set
      {
        SetValue(value);

        if (value is VehicleDetail)
        {
          Vehicle = value as VehicleDetail;

          // The owner is looked up in the customer cache by the vehicle's CustomerID; an owner not
          // in the cache gives a null Customer. Vehicle keeps its last value when anything other
          // than a vehicle is selected.
          Customer = _customerDetails.Where(x => x.ID == Vehicle.CustomerID).FirstOrDefault();
        }
        else
        {
          // Combobox strings and null both give a null Customer.
          Customer = value as CustomerDetail;
        }

        // With no customer, the three display fields keep their previous values.
        if (Customer != null)
        {
          Name = Customer.ContactName;
          Address = Customer.Address;

          string reg = "";

          // Joins the registration of each of the customer's vehicles with a trailing separator:
          // vehicles A1 and B2 give "A1, B2, ", and no vehicles give an empty string.
          foreach (var item in DatabaseFactory.Model<VehicleDetails>().Data.Where(x => 
          { 
            return x.CustomerID == Customer.ID; 
          }))
          {
            reg += item.RegNumber + ", ";
          }

          RegNumber = reg;
        }
      }
    }

    public VehicleDetail Vehicle { get; private set; }

    public CustomerDetail Customer { get; private set; }

    /// <summary>
    /// Name
    /// </summary>
    public string Name
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Address
    /// </summary>
    public string Address
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Reg number
    /// </summary>
    public string RegNumber
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// First name selection
    /// </summary>
    public bool IsFirstNameSearch
    {
      get { return GetValue<bool>(); }
      set
      {
        SetValue(value);

        SelectionMethod();
      }
    }

    /// <summary>
    /// Surname selection
    /// </summary>
    public bool IsSurnameSearch
    {
      get { return GetValue<bool>(); }
      set
      {
        SetValue(value);

        SelectionMethod();
      }
    }

    /// <summary>
    /// Name selection
    /// </summary>
    public bool IsNameSearch
    {
      get { return GetValue<bool>(); }
      set
      {
        // Clearing a flag also runs SelectionMethod, so the combobox is rebuilt from whichever
        // flag is still true.
        SetValue(value);

        SelectionMethod();
      }
    }

    /// <summary>
    /// Post code selection
    /// </summary>
    public bool IsPostCodeSearch
    {
      get { return GetValue<bool>(); }
      set
      {
        SetValue(value);

        SelectionMethod();
      }
    }

    /// <summary>
    /// Reg number selection
    /// </summary>
    public bool IsRegNumberSearch
    {
      get { return GetValue<bool>(); }
      set
      {
        SetValue(value);

        SelectionMethod();
      }
    }

    /// <summary>
    /// Display path for combobox
    /// </summary>
    public string DisplayPath
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }
  }
}
