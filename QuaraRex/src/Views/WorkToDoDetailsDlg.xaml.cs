using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using QuaraRex.Views.Vehicle;
using QuaraRex.Model;
using QuaraRex.ViewModels;
using VehicleDetailViewModel = QuaraRex.ViewModels.VehicleDetailViewModel;


namespace QuaraRex.Views
{
    /// <summary>
    /// Interaction logic for WorkToDoDetailsDlg.xaml
    /// </summary>
    public partial class WorkToDoDetailsDlg : Window
    {
        /// <summary>
        /// Set once a part found by Search Part Number has been added as a line.
        /// </summary>
        bool _partNumberSelected = false;
        DispatcherTimer _refreshTimer;
        VehicleDetailViewModel _vehicle;
        CustomerDetail _customer;
        public WorkToDoDetailsDlg()
        {
            InitializeComponent();

            // One-shot timer: the row edit event fires before the edited values reach the bound
            // WorkDetail, so the totals are recomputed about 100 ms later, once the edit has been
            // committed.
            _refreshTimer = new DispatcherTimer();
            _refreshTimer.Tick += new EventHandler(OnCalculateTimer);
            _refreshTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
        }

        public WorkToDoDetailsDlg(VehicleDetailViewModel vehicle,string workNumber)
            : this(vehicle.VehicleID,vehicle.CustomerID, workNumber)
        {




        }

        /// <summary>
        /// The view model is loaded first so the grid has its items before the first totals pass.
        /// </summary>
        public WorkToDoDetailsDlg(int vehicleId,int customerId, string workNumber)
            : this()
        {
            ViewModel.UpdateWorkDetails(vehicleId,customerId,workNumber);
            
            CalculateTotalPrice();
        }
        void OnApplyClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveWorkDetails();
        }

        #region UI Interface

        /// <summary>
        /// OK saves through the same path as Apply, then closes; Cancel closes without saving.
        /// </summary>
        void OnOkClick(object sender, RoutedEventArgs e)
        {

            OnApplyClick(sender, e);
            Close();

        }
        void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// An edit of a priced column ("Grid." and its header) marks the details changed.
        /// </summary>
        void OnDataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ViewModel.SetPropertyChanged("Grid." + e.Column.Header);
        }
        /// <summary>
        /// Restarting the timer on every row edit delays the recalculation rather than running it
        /// once per edit.
        /// </summary>
        void OnDataGridRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            _refreshTimer.Start();
        }
        /// <summary>
        /// The part chosen in the stock search (OK) becomes a new line of the job with its part
        /// number, description and price, as in repair details.
        /// </summary>
        void OnSearchPartNumberClick(object sender, RoutedEventArgs e)
        {
            var search = new QuaraRex.StockViews.SearchStockView { Owner = this };
            if (search.ShowDialog() != true)
                return;

            var stock = search.DataModel.SelectedStockItem;
            ViewModel.WorkList.Add(new WorkDetail { PartNumber = stock.PartNumber, Description = stock.Description, UnitPrice = stock.UnitRetailPrice, Qty = 1 });
            ViewModel.SetPropertyChanged("WorkList");
            _partNumberSelected = true;
            CalculateTotalPrice();
        }
        #endregion
        void OnCalculateTimer(object sender, EventArgs e)
        {
            try
            {
                // Stopped first so each row edit produces one recalculation.
                _refreshTimer.Stop();
                CalculateTotalPrice();
                // Lets command CanExecute states catch up with the new totals.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sums price times quantity (DQty, or Qty when DQty is 0) for every grid item, and VAT per
        /// item at its own percentage; items with zero or negative VAT add nothing to the VAT total.
        /// For example, qty 2 at 10.00 with VAT 20 gives cost 20.00, VAT 4.00 and total 24.00.
        /// Figures use invariant culture, so the decimal point is always a full stop.
        /// </summary>
        void CalculateTotalPrice()
        {
            try
            {
                double costTotal = 0;
                double VatTotal = 0;
                foreach (WorkDetail item in _dataGrid.Items.SourceCollection)
                {
                    double itemTotal = item.UnitPrice * (item.DQty == 0 ? item.Qty : item.DQty);
                    costTotal += itemTotal;
                    if (item.VAT > 0) VatTotal += (itemTotal * item.VAT / 100.0);
                }

                _txtCostPrice.Text = costTotal.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                _txtVat.Text = VatTotal.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                // The sum is rounded before display so the total matches the two-decimal cost and
                // VAT shown beside it.
                _txtTotal.Text = Math.Round(costTotal + VatTotal, 2).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                InvalidateVisual();
            }
            catch (Exception)
            {
            }
        }


        QuaraRex.ViewModels.WorkToDoDetailsViewModel ViewModel
        {
            get
            {
                return DataContext as QuaraRex.ViewModels.WorkToDoDetailsViewModel;
            }
        }
    }
}
