/*
 * Drives the appointment screen, opening the reminder, customer list, vehicle list, stock search
 * and work detail windows from its buttons and work-in-progress grid. After a modal window that
 * can change data, it calls DatabaseFactory.Refresh on the main window and then
 * ViewModel.UpdateColumns. For the customer and vehicle lists, the column update happens only when
 * that window returns true. The controls that open a window are disabled while it is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DatabaseInterface;
using QuaraRex.CustomerReminder;
using QuaraRex.Model;
using QuaraRex.StockViews;
using QuaraRex.ViewModels;

namespace QuaraRex.Views
{
  /// <summary>
  /// Interaction logic for ScheduleAppointmentView.xaml
  /// </summary>
  public partial class ScheduleAppointmentView : UserControl
  {
    public ScheduleAppointmentView()
    {
      InitializeComponent();
    }

    void OnMOTRemainderClick(object sender, RoutedEventArgs e)
    {
      // The reminder window is modeless, so the button stays disabled until OnDlgClosed re-enables
      // it, allowing one such window from here at a time.
      _btnSendMOT.IsEnabled = false;
      SendReminderView dlg = new SendReminderView() { Owner = App.MainForm };
      dlg.Closed += OnDlgClosed;
      dlg.Show();
    }

    void OnWorkInProgressMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      (sender as DataGrid).IsEnabled = false;
      DataGrid grid = sender as DataGrid;
      WorkDetail item = grid.SelectedItem as WorkDetail;
      if ( item != null)
      {
        WorkToDoDetailsDlg dlg = new WorkToDoDetailsDlg(item.VehicleID, item.CustomerID, item.WorkNumber) { Owner = App.MainForm };
        dlg.ShowDialog();
        DatabaseFactory.Refresh(Application.Current.MainWindow);

        ViewModel.UpdateColumns();
      }

      grid.Items.Refresh();
      grid.IsEnabled = true;
      grid.Focus();
    }

    void OnDlgClosed(object sender, EventArgs e)
    {
      _btnSendMOT.IsEnabled = true;
    }

    void OnUserListClick(object sender, RoutedEventArgs e)
    {
      // The tab pages and the button are both disabled for as long as the modal list is open and
      // are restored afterwards.
      _tabPages.IsEnabled = _btnUserList.IsEnabled = false;
      var dlg = new CustormerListViewWin(){ Owner = App.MainForm};
      bool? result = dlg.ShowDialog();
      if (result == true)
      {
        // The database is refreshed in both branches; only an accepted list also waits 500 ms and
        // updates the columns.
        DatabaseFactory.Refresh(Application.Current.MainWindow);
        System.Threading.Thread.Sleep(500);
        ViewModel.UpdateColumns();
      }
      else
      {
        DatabaseFactory.Refresh(Application.Current.MainWindow);
      }
      _tabPages.IsEnabled = _btnUserList.IsEnabled = true;
    }

    public void OnPartListClick(object sender, RoutedEventArgs e)
    {
      new SearchStockView() { Owner = Application.Current.MainWindow }.ShowDialog();
    }

    public void OnVehicleListClick(object sender, RoutedEventArgs e)
    {
      _tabPages.IsEnabled = _btnVehicleList.IsEnabled = false;
      var dlg = new VehicleListView() { Owner = App.MainForm };
      bool? result = dlg.ShowDialog();
      // Unlike the customer list, a vehicle list closed without a true result triggers no refresh
      // at all.
      if (result == true)
      {
        DatabaseFactory.Refresh(Application.Current.MainWindow);
        System.Threading.Thread.Sleep(500);
        ViewModel.UpdateColumns();
      }
      _tabPages.IsEnabled = _btnVehicleList.IsEnabled = true;
    }

    ScheduleAppointmentViewModel ViewModel
    {
      get { return DataContext as ScheduleAppointmentViewModel; }
    }
  }
}
