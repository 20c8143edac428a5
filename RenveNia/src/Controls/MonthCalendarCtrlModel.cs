/*
 * Builds a six-week month grid of day cell models and keeps a companion week view on the same
 * date. UpdateView stores the date, points the week view at it, then fills WeekRows with six
 * Sunday-first rows whose cells each receive the selected date and the last supplied events.
 * Picking a cell with a different date raises CurrentCell, and its change notification calls
 * UpdateView again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TallaRio;

namespace RenveNia.Controls
{
    public class MonthCalendarCtrlModel : ViewModel
    {
        private DateTime _selectedDate;
        public Action<int, int> SelectCell;
        private IEnumerable<MonthEvent> _eventDates;

        public MonthCalendarCtrlModel()
        {
            WeekRows = new ObservableCollection<MonthWeeks>();
            DataGridLeftClick = new Command(DataGridLeftClickExecute);
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // There is no week view before the first UpdateView, so cell changes are ignored until
            // then.
            if (DayContext == null)
            {
                return;
            }

            // The date check skips a rebuild when the chosen cell already holds the shown date.
            if (info == "CurrentCell" && _selectedDate != CurrentCell.SelectDate)
            {
                UpdateView(CurrentCell.SelectDate);
            }
        }

        public Command DataGridLeftClick { get; set; }

        public void DataGridLeftClickExecute(object parameter)
        {
        }

        public void UpdateView(DateTime date)
        {
            if (DayContext == null)
            {
                DayContext = new WeekCalendarCtrlModel();
            }

            _selectedDate = date;
            DayContext.ShowSelectedDate(date);
            var firstDate = new DateTime(date.Year, date.Month, 1);
            // Steps back to the Sunday before the first: a month starting on Wednesday (DayOfWeek
            // 3) starts the grid three days earlier.
            int startIndex = 0 - (int) firstDate.DayOfWeek;

            // A month starting on Sunday shows a whole week of the previous month first.
            if (startIndex == 0)
            {
                startIndex = -7;
            }

            // Six rows give 42 cells.
            WeekRows.Clear();
            var addDate = AddDataGridRow(firstDate.AddDays(startIndex));
            addDate = AddDataGridRow(addDate);
            addDate = AddDataGridRow(addDate);
            addDate = AddDataGridRow(addDate);
            addDate = AddDataGridRow(addDate);
            addDate = AddDataGridRow(addDate);
        }

        public void UpdateView(DateTime date, IEnumerable<MonthEvent> eventDates)
        {
            // The events are kept, so later one-argument calls reuse them.
            _eventDates = eventDates;
            UpdateView(date);
        }

        private DateTime AddDataGridRow(DateTime date)
        {
            WeekRows.Add(new MonthWeeks
            {
                Sunday = CreateDay(0, date),
                Monday = CreateDay(1, date),
                Tuesday = CreateDay(2, date),
                Wednesday = CreateDay(3, date),
                Thursday = CreateDay(4, date),
                Friday = CreateDay(5, date),
                Saturday = CreateDay(6, date),
            });
            return date.AddDays(7);
        }

        /// <summary>
        /// Offsets 0 to 6 map to Sunday to Saturday only because each row starts on a Sunday.
        /// </summary>
        private MonthDayCtrlModel CreateDay(int day, DateTime date)
        {
            var cellData = new MonthDayCtrlModel(date.AddDays(day));
            cellData.SetSelectedCell(_selectedDate, _eventDates);
            return cellData;
        }

        public ObservableCollection<MonthWeeks> WeekRows
        {
            get => GetValue<ObservableCollection<MonthWeeks>>();
            set => SetValue(value);
        }

        public object SelectedWeek
        {
            get => GetValue<object>();
            set => SetValue(value);
        }

        public MonthDayCtrlModel CurrentCell
        {
            get => GetValue<MonthDayCtrlModel>();
            set => SetValue(value);
        }

        public WeekCalendarCtrlModel DayContext
        {
            get => GetValue<WeekCalendarCtrlModel>();
            set => SetValue(value);
        }
    }
}
