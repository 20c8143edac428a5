/*
 * Models one day cell of a month grid. The date-taking constructor fixes the cell's date, gives
 * today a red two-pixel border, shades Saturdays and Sundays, and fills the day-number and Islamic
 * calendar labels. Later, SetSelectedCell receives the selected date and the event list. It gives
 * a borderless matching cell a gray border, then rebuilds CanvasItems with one TextBlock per
 * distinct event description that covers the cell's date.
 */
using NNThemes.IslamicCalender;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenveNia.Controls
{
    public class MonthDayCtrlModel : ViewModel
    {
        #region Constructors

        public MonthDayCtrlModel()
        {
            LeftClickCommand = new Command(LeftClickCommandExecute);
        }
        public Command LeftClickCommand { get; set; }

        public void LeftClickCommandExecute(object parameter)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor so the command exists before the date-dependent
        /// properties are set.
        /// </summary>
        public MonthDayCtrlModel(DateTime date) : this()
        {
            SelectDate = date;

            // Day, month and year are compared separately, so the time of day is ignored and
            // today's cell is marked whatever hour date carries.
            if (DateTime.Now.Day == date.Day && DateTime.Now.Month == date.Month && DateTime.Now.Year == date.Year)
            {
                BorderColor = "Red";
                BorderSize = 2;
            }
            else
            {
                BorderSize = 0;
            }

            SetBackgroundColour(date);

            // Holds the day of the month as text, for example "7" for the seventh.
            UkDayOfWeek = date.Day.ToString();
            IslamicDay = Calender.Day(date);
            IslamicMonth = string.Format("{0} {1}", Calender.Day(date), Calender.MonthName(date));
        }

        #endregion

        #region Public functions

        public void UpdateView(DateTime date)
        {

        }

        public void SetSelectedCell(DateTime date, IEnumerable<MonthEvent> eventDates)
        {
            // The BorderSize == 0 test keeps today's red border: a cell that already has a border
            // is not recoloured even when it is also the selected date.
            if (BorderSize == 0 && SelectDate.Day == date.Day && SelectDate.Month == date.Month && SelectDate.Year == date.Year)
            {
                BorderColor = "LightSlateGray";
                BorderSize = 2;
            }

            UpdateCanvas(eventDates);
        }

        #endregion

        #region Private functions

        private void UpdateCanvas(IEnumerable<MonthEvent> eventDates)
        {
            // The old collection is emptied first so that a null eventDates leaves the cell
            // showing no events instead of stale ones.
            if (CanvasItems != null)
            {
                CanvasItems.Clear();
            }

            if (eventDates == null)
                return;

            var items = new List<TextBlock>();

            // An event covers the cell when StartDate <= SelectDate <= EndDate, compared with full
            // date and time. If SelectDate holds midnight, an event starting at 10:00 that day
            // does not match.
            foreach (var data in eventDates.Where(x => x.StartDate.CompareTo(SelectDate) <= 0 && x.EndDate.CompareTo(SelectDate) >= 0))
            {
                // Events sharing a Description appear once, with the brushes of the first such
                // event met.
                if (items.FirstOrDefault(x => x.Text == data.Description) == null)
                {
                    items.Add(new TextBlock()
                    {
                        Text = data.Description,
                        Background = data.Background,
                        Foreground = data.Foreground,
                        FontSize = 13,
                        Height = 17,
                    });
                }
            }

            // A new collection replaces the old one, so the CanvasItems setter runs once instead
            // of items being added to the observed list one by one.
            CanvasItems = new ObservableCollection<object>(items);
        }

        private void SetBackgroundColour(DateTime date)
        {
            // Weekend cells use WhiteSmoke and weekdays White, both stored as colour strings.
            if(date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                BackgroundColor = Colors.WhiteSmoke.ToString();
            }
            else
            {
                BackgroundColor = Colors.White.ToString();
            }
        }

        #endregion

        #region Public properties

        public string BackgroundColor
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public int BorderSize
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public string BorderColor
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<object> CanvasItems
        {
            get { return GetValue<ObservableCollection<object>>(); }
            set { SetValue(value); }
        }

        public int UkDay
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public string UkDayOfWeek
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public int IslamicDay
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public string IslamicMonth
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public DateTime SelectDate
        {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }
        #endregion
    }
}
