/*
 * Drives a week-view appointment grid and a work-in-progress list from the work-detail, invoice
 * and customer data. Setting SelectedDate runs UpdateColumns, which relabels the seven day columns
 * with that week's dates and highlights the selected day's column. It then calls UpdateWeek, which
 * refreshes the work-in-progress list and builds 24 hourly rows of appointment text for the
 * Monday-to-Sunday week. Toggling IsShowAll refreshes only the work-in-progress list. The field
 * _currentDay is shared between these steps as the highlighted column index. Rows are wrapped in
 * DataGridRow objects, and the cell-selection command reads their Item back by reflection.
 */
using RenveNia.Controls;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using TallaRio;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace QuaraRex.ViewModels
{
    public class ScheduleAppointmentViewModel : WindowViewModel
    {
        #region Constructor

        /// <summary>
        /// Assigning SelectedDate already runs UpdateColumns once, before the commands exist; the
        /// explicit call at the end runs it a second time, and on that pass WorkToDos is set, so
        /// the first highlight is cleared and rebuilt.
        /// </summary>
        public ScheduleAppointmentViewModel()
        {
            this.SelectedDate = DateTime.Now.Date;
            WeekCalendarContext = new WeekCalendarCtrlModel();

            SelectedCellsChangedCommand = new DelegateCommand(ExecuteSelectedCellsChanged);
            ShowCustomerListCommand = new DelegateCommand(ExecuteShowCustomerList);

            UpdateColumns();
        }

        #endregion Constructor

        #region Command

        public ICommand SelectedCellsChangedCommand { get; set; }
        public void ExecuteSelectedCellsChanged(object obj)
        {
            var e = obj as SelectedCellsChangedEventArgs;
            // Nothing is read when the change only removed cells.
            if (e.AddedCells.Count < 1)
                return;

            var displayIndex = e.AddedCells[0].Column.DisplayIndex;
            // Each grid item is a DataGridRow built in UpdateWeek, so the WeekDays record is its
            // Item; the column's SortMemberPath names the matching WeekDays property, which is
            // read by reflection.
            var row = e.AddedCells[0].Item as DataGridRow;
            var sortMemberPath = e.AddedCells[0].Column.SortMemberPath;
            var property = row.Item.GetType().GetProperty(sortMemberPath);
            var value = property.GetValue(row.Item);
        }

        public ICommand ShowCustomerListCommand { get; set; }
        public void ExecuteShowCustomerList(object obj)
        {
            // Brings the main window to the front.
            App.MainForm.Activate();
        }

        #endregion

        #region Columns

        public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

        #endregion

        #region Backing Field
        /// <summary>
        /// Column index of the highlighted day: 1 for Monday through 7 for Sunday, with 0 being the
        /// Time column.
        /// </summary>
        private int _currentDay;
        private bool _isShowAll;
        #endregion

        #region Properties
        public ObservableCollection<object> WorkToDos { get; private set; }

        public ObservableCollection<DataGridColumn> WorkInProgressColumnCollection { get; private set; }

        public ObservableCollection<WorkDetail> WorkInProgress { get; set; }

        public DateTime SelectedDate
        {
            get { return base.GetValue<DateTime>("SelectedDate"); }
            set
            {
                base.SetValue<DateTime>("SelectedDate", value);

                UpdateColumns();
            }
        }

        /// <summary>
        /// False while UpdateColumns is rebuilding, true once UpdateWeek has filled WorkToDos.
        /// </summary>
        public bool HasLoadedRecords { get; set; }

        public bool IsShowAll
        {
            get { return _isShowAll; }
            set
            {
                // Each change reloads the work-in-progress list with the new filter.
                _isShowAll = value;
                NotifyPropertyChanged("IsShowAll");
                UpdateColumnsWorkInProgress();
            }
        }

        public bool EnableShowAll { get; set; }

        public WeekCalendarCtrlModel WeekCalendarContext
        {
            get { return base.GetValue<WeekCalendarCtrlModel>("WeekCalendarContext"); }
            set { base.SetValue<WeekCalendarCtrlModel>("WeekCalendarContext", value); }
        }

        #endregion Properties

        #region Private Functions
        public void UpdateColumns()
        {
            HasLoadedRecords = false;
            NotifyPropertyChanged("HasLoadedRecords");

            if (WorkToDos != null)
            {
                // Removes the highlight from the previous day's column, which must happen before
                // _currentDay is recomputed; it is skipped on the first run because no rows or old
                // index exist yet.
                ColumnCollection[_currentDay].CellStyle = null;
            }

            WorkToDos?.Clear();

            // DayOfWeek puts Sunday at 0, so 7 is added to move it after Saturday: Wednesday gives
            // 3, Sunday gives 7, matching the column order below.
            _currentDay = (int)SelectedDate.DayOfWeek + ((SelectedDate.DayOfWeek == DayOfWeek.Sunday) ? 7 : 0);

            // Days from SelectedDate back to that week's Monday: for a Wednesday, 1 - 3 = -2.
            var offsetDay = 1 - _currentDay;

            // Columns are created only once; later calls reuse them and change only headers and
            // the highlight style.
            if (ColumnCollection == null)
            {
                ColumnCollection = new ObservableCollection<DataGridColumn>()
                {
                    NNDataGridColumn.TextColumn("", "Time", 30,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Monday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Tuesday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Wednesday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Thursday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Friday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Saturday", 130,isReadOnly:true, excludeFromSort:true),
                    NNDataGridColumn.TextColumn("", "Sunday", 130,isReadOnly:true, excludeFromSort:true)
                };
            }
            foreach (var column in ColumnCollection)
            {
                if (column.SortMemberPath == "Time")
                    continue;

                // offsetDay advances once per day column, so for a Wednesday the Monday column
                // gets SelectedDate - 2, Wednesday gets + 0 and Sunday gets + 4.
                var dateTime = SelectedDate.AddDays(offsetDay++);
                column.Header = $"{column.SortMemberPath}\r\n{dateTime.ToLongDateString()}";
            }
            // A new style is built on each call, giving the selected day's cells a light blue
            // background with black text.
            ColumnCollection[_currentDay].CellStyle = new Style(typeof(System.Windows.Controls.DataGridCell));
            ColumnCollection[_currentDay].CellStyle.Setters.Add(
                new Setter(Control.BackgroundProperty,
                    new SolidColorBrush(Colors.LightBlue)));
            ColumnCollection[_currentDay].CellStyle.Setters.Add(
                new Setter(Control.ForegroundProperty,
                    new SolidColorBrush(Colors.Black)));

            UpdateWeek();

            NotifyPropertyChanged("ColumnCollection");
        }

        #endregion

        #region WorkInProgress

        /// <summary>
        /// Lists one row per work number, newest first; jobs whose invoice is paid are left out
        /// unless IsShowAll is set.
        /// </summary>
        private async void UpdateColumnsWorkInProgress()
        {
            // The columns are created and announced only on the first call.
            if (WorkInProgressColumnCollection == null)
            {
                WorkInProgressColumnCollection = new ObservableCollection<DataGridColumn>()
                {
                    NNDataGridColumn.TextColumn("Work number", "WorkNumber", 80),
                    NNDataGridColumn.TextColumn("Date", "WorkDate", 130),
                    NNDataGridColumn.TextColumn("Customer", "CustomerName", 130),
                    NNDataGridColumn.TextColumn("Reg number", "CarRegNumber", 80),
                    NNDataGridColumn.TextColumn("Description", "Description", 200)
                };
                NotifyPropertyChanged("WorkInProgressColumnCollection");
            }

            // Invoices are matched by work number only, and only the first matching invoice
            // counts; a work number with no invoice is kept, since null?.InvoicePaid != true
            // holds. Within each work number, the row shown is the first detail in source order.
            var invoices = DatabaseInterface.DatabaseFactory.Model<CustomerInvoice>().Data;
            WorkInProgress = new ObservableCollection<WorkDetail>(DatabaseInterface.DatabaseFactory.Model<WorkDetails>().Data
                .GroupBy(x => x.WorkNumber).Select(x => x.First())
                .Where(x => IsShowAll || invoices.FirstOrDefault(i => i.WorkNumber == x.WorkNumber)?.InvoicePaid != true)
                .OrderByDescending(x => x.WorkNumber));
            NotifyPropertyChanged("WorkInProgress");
            // EnableShowAll becomes true after the first load and is not reset here.
            EnableShowAll = true;
            NotifyPropertyChanged("EnableShowAll");
        }

        #endregion WorkInProgress

        private async void UpdateWeek()
        {
            UpdateColumnsWorkInProgress();

            // Uses the same Monday offset as UpdateColumns, which relies on _currentDay having
            // already been updated there.
            var offsetDay = 1 - _currentDay;

            var firstDateTime = SelectedDate.AddDays(offsetDay);
            var lastDateTime = SelectedDate.AddDays(offsetDay + 7);

            // Half-open range from Monday to the following Monday, at SelectedDate's time of day;
            // with SelectedDate at midnight this covers exactly the seven days of that week.
            var results = DatabaseInterface.DatabaseFactory.Model<WorkDetails>().Data
                .Where(x => DateTime.Compare(x.WorkDateTime, firstDateTime) >= 0 && DateTime.Compare(x.WorkDateTime, firstDateTime.AddDays(7)) < 0).ToArray();

            // Splitting the results by weekday lets each hour row search only one day's work.
            var monday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Monday).ToArray();
            var tuesday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Tuesday).ToArray();
            var wednesday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Wednesday).ToArray();
            var thursday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Thursday).ToArray();
            var friday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Friday).ToArray();
            var saturday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Saturday).ToArray();
            var sunday = results.Where(x => x.WorkDateTime.DayOfWeek == DayOfWeek.Sunday).ToArray();

            ObservableCollection<object> oData = new ObservableCollection<object>();
            // One row per hour from 0 to 23; Time shows the hour as two digits, so 9 becomes 09.
            for (int row = 0; row < 24; row++)
            {
                var item = new DataGridRow();
                item.Item = new WeekDays()
                {
                    Time = $"{row:00}",
                    Monday = GetAppointments(monday, row),
                    Tuesday = GetAppointments(tuesday, row),
                    Wednesday = GetAppointments(wednesday, row),
                    Thursday = GetAppointments(thursday, row),
                    Friday = GetAppointments(friday, row),
                    Saturday = GetAppointments(saturday, row),
                    Sunday = GetAppointments(sunday, row)
                };

                // NaN lets each row grow to fit multi-line appointment text.
                item.Height = Double.NaN;

                // Before the 12:00 row, a red, non-interactive separator at most 2 units high is
                // inserted, so the collection holds 25 rows and the rows from noon onward sit one
                // index later.
                if (row == 12)
                {
                    oData.Add(new DataGridRow
                    {
                        Item = new WeekDays(),
                        Background = Brushes.Red,
                        IsHitTestVisible = false,
                        IsManipulationEnabled = false,
                        IsTabStop = false,
                        MaxHeight = 2.0
                    });
                }
                oData.Add(item);
            }

            // A new collection replaces the old one, so the change is announced for the grid to
            // rebind.
            WorkToDos = oData;

            NotifyPropertyChanged("WorkToDos");
            this.HasLoadedRecords = true;
            NotifyPropertyChanged("HasLoadedRecords");
        }
        /// <summary>
        /// Builds one cell's text: each work detail in that hour becomes a line like "09:30: name -
        /// description - Due" ending in CRLF, and an empty string is returned when there are none.
        /// </summary>
        private string GetAppointments(WorkDetail[] workDetails, int hour)
        {
            string sData = string.Empty;
            var result = workDetails.Where(x => x.WorkDateTime.Hour == hour).ToArray();
            if (result.Length != 0)
            {
                foreach (var work in result)
                {
                    // The invoice is matched on vehicle, customer and work number; anything other
                    // than InvoicePaid == true, including a missing invoice, shows as Due.
                    var payment = DatabaseInterface.DatabaseFactory.Model<CustomerInvoice>().Data.Where(x => x.VehicleID == work.VehicleID
                                                                                                && x.CustomerID == work.CustomerID
                                                                                                && x.WorkNumber == work.WorkNumber).FirstOrDefault();
                    var paid = (payment?.InvoicePaid == true) ? "Paid" : "Due";
                    // A missing customer gives null, which the concatenation turns into an empty
                    // name.
                    var customer = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>().Data.Where(x => x.ID == work.CustomerID).FirstOrDefault()?.ContactName;
                    sData += work.WorkDateTime.ToShortTimeString() + ": " + customer + " - " + work.Description + " - " + paid + " \r\n";
                }
            }
            return sData;
        }
    }

    /// <summary>
    /// Record behind each grid row; its property names equal the day columns' SortMemberPath
    /// values, which the selection command's reflection lookup needs. The separator row uses the
    /// defaults, so its day cells hold 1 to 7 and Time stays null.
    /// </summary>
    public class WeekDays
    {
        public object Time { get; set; }
        public object Monday { get; set; } = 1;
        public object Tuesday { get; set; } = 2;
        public object Wednesday { get; set; } = 3;
        public object Thursday { get; set; } = 4;
        public object Friday { get; set; } = 5;
        public object Saturday { get; set; } = 6;
        public object Sunday { get; set; } = 7;
    }
}
