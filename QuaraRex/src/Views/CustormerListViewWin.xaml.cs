/*
 * Lists customers so that one can be picked and opened in the customer details dialog, or a new
 * customer added. Picking an entry in the combo box, whether a customer or a vehicle, moves the
 * data grid's selection through SelectRow. OK or a double click opens the current
 * ViewModel.Customer in CustomerDetailsDlg. The window's DialogResult follows whether that details
 * dialog was accepted, and ScheduleAppointmentView updates its columns only when it is true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuaraRex.Model;
using QuaraRex.ViewModels;
using TallaRio;

namespace QuaraRex.Views
{
  /// <summary>
  /// Interaction logic for CustormerListViewWin.xaml
  /// </summary>
	public partial class CustormerListViewWin : Window
	{
    public CustormerListViewWin()
		{
      InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      ViewModel.UpdateView();
    }

    CustomerListViewModel ViewModel
    {
      get { return DataContext as CustomerListViewModel; }
    }

    /// <summary>
    /// The window closes after the add dialog whatever its outcome; DialogResult is set to true
    /// only when the new customer was accepted, so otherwise the caller gets false.
    /// </summary>
    private void OnAddClick(object sender, RoutedEventArgs e)
    {
      CustomerDetailsDlg dlg = new CustomerDetailsDlg(new CustomerDetail()) { Owner = App.MainForm };
      bool? result = dlg.ShowDialog();
      if (result == true)
      {
        DialogResult = true;
      }

      Close();
    }

    private void OnShowDuplicatesClick(object sender, RoutedEventArgs e)
    {
      CustomerDetail custDetail = ViewModel.SelectedItem as CustomerDetail;
      if (custDetail == null) { return; }
      CustomerDuplicateDlg dlg = new CustomerDuplicateDlg(custDetail) { Owner = App.MainForm };
      dlg.ShowDialog();
      // The list is reloaded however the duplicate dialog was closed.
      ViewModel.UpdateViewAsync();
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
      // Nothing happens when the view model has no customer; otherwise this window reports
      // whatever the details dialog returned.
      if (ViewModel?.Customer == null) { return ;}
      CustomerDetailsDlg dlg = new CustomerDetailsDlg(ViewModel.Customer);
      dlg.Owner = App.MainForm;

      DialogResult = dlg.ShowDialog();
      Close();
    }

    private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count < 1) { return; }

      // Combo entries may be customers or vehicles; a vehicle is matched to its owner by comparing
      // CustomerID with the customer's ID, so a vehicle with CustomerID 7 selects the customer
      // whose ID is 7. An item of neither type, or a vehicle with no matching customer, changes
      // nothing.
      CustomerDetail foundItem = e.AddedItems[0] as CustomerDetail;
      VehicleDetail vehicleItem = e.AddedItems[0] as VehicleDetail;
      if (vehicleItem != null)
      {
        foundItem = ViewModel.CustomerList.FirstOrDefault(x => x.ID == vehicleItem.CustomerID);
      }

      if (foundItem == null) { return; }

      SelectRow(foundItem);
    }

    private void OnDataGridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Any left-button double click acts exactly like pressing OK.
      if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && e.ClickCount > 0)
      {
        OnOkClick(sender, e);
      }
    }

    private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The handler does nothing while the combo box reports IsSealed.
      if (_cmbSelectedCust.IsSealed) { return; }

      DataGrid grid = sender as DataGrid;
      // The grid stays disabled while the view model handles the selection and the rows are
      // redrawn.
      grid.IsEnabled = false;
      ViewModel.SelectedGrid(grid);
      grid.Items.Refresh();
      grid.IsEnabled = true;
    }

     public void SelectRow(object value)
    {
      if (value == null) { return; }
      _dataGrid.SelectedItem = value;
      // Forces a layout pass so the newly selected row exists before ScrollIntoView tries to bring
      // it on screen.
      _dataGrid.UpdateLayout();
      _dataGrid.ScrollIntoView(_dataGrid.SelectedItem);
      InvalidateVisual();
    }
  }
}
