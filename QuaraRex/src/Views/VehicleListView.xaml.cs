/*
 * Shows the vehicle list with Apply, OK, Cancel and a context menu, handing each action to the
 * view model. The window's result tells the caller whether anything was applied or deleted, and
 * ScheduleAppointmentView refreshes its columns only when it gets true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaraRex.ViewModels;

namespace QuaraRex.Views
{
  /// <summary>
  /// Interaction logic for VehicleListView.xaml
  /// </summary>
  public partial class VehicleListView : Window
  {
    /// <summary>
    /// Becomes true after an Apply or a delete, so that Cancel afterwards still reports a change to
    /// the caller.
    /// </summary>
    bool _result = false;

    public VehicleListView()
    {
      InitializeComponent();
    }

    void OnCancelClick(object sender, RoutedEventArgs e)
    {
      DialogResult = _result;
      Close();
    }

    void OnApplyClick(object sender, RoutedEventArgs e)
    {
      ViewModel.Apply();
      _result = true;
    }

    void OnOkClick(object sender, RoutedEventArgs e)
    {
      OnApplyClick(sender, e);
      DialogResult = true;
      Close();
    }

    void OnDataGridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Any left-button double click opens the vehicle's details, the same as the context menu
      // item.
      if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && e.ClickCount > 0)
      {
        ViewModel.ShowVehicleDetails();
      }
    }

    private void OnMenuDeleteVehicleClick(object sender, RoutedEventArgs e)
    {
      ViewModel.DeleteVehicle();
      _result = true;
    }

    private void OnMenuShowCustonerClick(object sender, RoutedEventArgs e)
    {
      ViewModel.ShowCustomerDetails();
    }

    private void OnMenuShowVehicleClick(object sender, RoutedEventArgs e)
    {
      ViewModel.ShowVehicleDetails();
    }

    VehicleListViewModel ViewModel
    {
      get { return DataContext as VehicleListViewModel; }
    }
  }
}
