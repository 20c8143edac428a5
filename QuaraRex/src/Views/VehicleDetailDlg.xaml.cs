/*
 * Edits a customer's vehicle and lists its work records, with Apply, OK and Cancel deciding what
 * the caller sees. Apply saves through the view model and remembers that a save happened, so
 * Cancel after Apply still closes with a true result. Work records open in WorkToDoDetailsDlg,
 * which receives this view model, and the work list is reloaded after each such dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuaraRex.Model;
using QuaraRex.ViewModels;

namespace QuaraRex.Views
{
  public partial class VehicleDetailDlg : Window
	{
    /// <summary>
    /// Set once an Apply has saved; Cancel returns it as the DialogResult.
    /// </summary>
    bool _result = false;

    public VehicleDetailDlg()
		{
      InitializeComponent();
		}

    /// <summary>
    /// Chains to the parameterless constructor so that InitializeComponent has run before ViewModel
    /// is used.
    /// </summary>
    public VehicleDetailDlg(int customerID) : this()
    {
      ViewModel.UpdateCustomer(customerID);
    }

    public VehicleDetailDlg(int customerID, int vehicleID) : this()
    {
      ViewModel.UpdateView(customerID, vehicleID);
    }

    void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count < 1) { return; }

      VehicleDetail vehicle = e.AddedItems[0] as VehicleDetail;

      if (vehicle != null)
      {
        ViewModel.SelectItem(vehicle);
      }
    }

    void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      
    }

    void OnDataGridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      (sender as DataGrid).IsEnabled = false;
      DataGrid grid = sender as DataGrid;
      var item = grid.SelectedItem as VehicleDetailViewModel.WorkSummaryItem;
      if (item != null)
      {
        WorkToDoDetailsDlg dlg = new WorkToDoDetailsDlg(ViewModel, item.WorkNumber){ Owner = App.MainForm };
        dlg.ShowDialog();
      }
      ViewModel.UpdateWorkList();
      grid.Items.Refresh();
      grid.IsEnabled = true;
      grid.Focus();
    }

    void OnApplyClick(object sender, RoutedEventArgs e)
    {
      _result = true;
      ViewModel.SaveDetails();
    }

    void OnCancelClick(object sender, RoutedEventArgs e)
    {
      DialogResult = _result;
      Close();
    }

    void OnOkClick(object sender, RoutedEventArgs e)
    {
      // OK saves like Apply, then closes with true whether or not Apply was pressed earlier.
      OnApplyClick(sender, e);
      DialogResult = true;
      Close();
    }

    void OnAddInvoiceClick(object sender, RoutedEventArgs e)
    {
      // Details are saved before the work dialog opens, and the work list is reloaded after it
      // closes.
      ViewModel.SaveDetails();
      WorkToDoDetailsDlg dlg = new WorkToDoDetailsDlg(ViewModel, "") { Owner = App.MainForm };
      dlg.ShowDialog();

      ViewModel.UpdateWorkList();
    }

    public VehicleDetailViewModel ViewModel
    {
      get { return DataContext as VehicleDetailViewModel; }
    }
  }
}
