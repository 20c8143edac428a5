/*
 * Models a week view whose columns run Sunday to Saturday, each column a WeekDayCtrlModel plus a
 * day-number label. UpdateView finds the Sunday on or before a date, creates or re-dates the seven
 * day models and sets the labels. ShowSelectedDate then sets every column whose day of the month
 * differs from the target date to width 0, and remembers the matching day so later ActualWidth
 * changes resize it. ShowBooking, IsDateVisible and ShowTime dereference the day models, so
 * UpdateView must run first; the constructor does this with the current time. Scrolling goes
 * through the ScrollToVerticalOffset callback and is skipped while it is null.
 */
using TallaRio;
using System;
using System.Windows;

namespace RenveNia.Controls
{
    public class WeekCalendarCtrlModel : ViewModel
    {
        #region Private variables
        /// <summary>
        /// Assigned from outside after construction; each call site uses ?.Invoke, so an unset
        /// callback just skips scrolling.
        /// </summary>
        public Action<double> ScrollToVerticalOffset;
        /// <summary>
        /// The day model kept visible by the last ShowSelectedDate. It stays null until then, so
        /// earlier ActualWidth changes resize nothing.
        /// </summary>
        private WeekDayCtrlModel _selectedWeekDay;
        #endregion

        #region Constructor

        public WeekCalendarCtrlModel()
        {
            // Positive infinity is the value GetColumnWidth gives the selected column, so all
            // seven columns start in the shown state.
            Column1 = double.PositiveInfinity;
            Column2 = double.PositiveInfinity;
            Column3 = double.PositiveInfinity;
            Column4 = double.PositiveInfinity;
            Column5 = double.PositiveInfinity;
            Column6 = double.PositiveInfinity;
            Column7 = double.PositiveInfinity;
            // Runs before ScrollToVerticalOffset can be set, so this first scroll is skipped. It
            // still creates all seven day models, which the other methods rely on.
            UpdateView(DateTime.Now);
        }

        #endregion

        #region Event override
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "ActualWidth":
                    // Only the column left visible by ShowSelectedDate receives the new width.
                    _selectedWeekDay?.SetWidth(ActualWidth);
                    break;
            }
        }
        #endregion

        #region Public functions

        public void ShowTime(int hour)
        {
            // Only the Sunday model's layout is used to turn the hour into an offset.
            ScrollToVerticalOffset?.Invoke(Sunday.VerticalLocation(hour));
        }

        public void UpdateView(DateTime date)
        {
            // Steps back by the weekday number, where Sunday is 0, to that week's Sunday and keeps
            // the time of day. For example, a Wednesday (3) minus 3 days gives the Sunday before,
            // and a Tuesday the 2nd steps back into the previous month.
            var newdate = date.AddDays(((int)date.DayOfWeek) * -1);
            // SetDate picks the model by the date's own weekday, not by the label its result is
            // stored in. Because newdate is a Sunday, offsets 0 to 6 line the labels up with
            // Sunday through Saturday.
            SundayDay = SetDate(newdate);
            MondayDay = SetDate(newdate.AddDays(1));
            TuesdayDay = SetDate(newdate.AddDays(2));
            WednesdayDay = SetDate(newdate.AddDays(3));
            ThursdayDay = SetDate(newdate.AddDays(4));
            FridayDay = SetDate(newdate.AddDays(5));
            SaturdayDay = SetDate(newdate.AddDays(6));
            ScrollToVerticalOffset?.Invoke(Sunday.ScrollVertical);
        }

        public void ShowSelectedDate(DateTime date)
        {
            var newdate = date.AddDays(((int)date.DayOfWeek) * -1);
            // Re-dates the seven existing models with the current width. Unlike the
            // single-argument overload, this one never creates models, so UpdateView must already
            // have run.
            SetDate(newdate, ActualWidth);

            // Matches on day of the month only. Seven consecutive days never repeat a day number
            // and date lies in this week, so exactly one column stays at infinity and the other
            // six get 0.
            Column1 = GetColumnWidth(Sunday, date.Day);
            Column2 = GetColumnWidth(Monday, date.Day);
            Column3 = GetColumnWidth(Tuesday, date.Day);
            Column4 = GetColumnWidth(Wednesday, date.Day);
            Column5 = GetColumnWidth(Thursday, date.Day);
            Column6 = GetColumnWidth(Friday, date.Day);
            Column7 = GetColumnWidth(Saturday, date.Day);
            ScrollToVerticalOffset?.Invoke(Sunday.ScrollVertical);
        }

        public void ShowBooking(DateTime date, FrameworkElement element)
        {
            var hour = date.Hour;
            // Times before 09:00 are moved to the 08:00 hour of the same day, keeping minutes and
            // seconds. For example, 03:30 gains 8 - 3 = 5 hours and becomes 08:30.
            if (hour < 9)
            {
                date = date.AddHours(8 - hour);
            }
            // A booking is added only if the model for its weekday currently holds the same
            // calendar date, so bookings outside the displayed week are dropped.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    if (DateTime.Compare(date.Date, Sunday.SelectedDate.Date) == 0)
                    {
                        Sunday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Monday:
                    if (DateTime.Compare(date.Date, Monday.SelectedDate.Date) == 0)
                    {
                        Monday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Tuesday:
                    if (DateTime.Compare(date.Date, Tuesday.SelectedDate.Date) == 0)
                    {
                        Tuesday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Wednesday:
                    if (DateTime.Compare(date.Date, Wednesday.SelectedDate.Date) == 0)
                    {
                        Wednesday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Thursday:
                    if (DateTime.Compare(date.Date, Thursday.SelectedDate.Date) == 0)
                    {
                        Thursday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Friday:
                    if (DateTime.Compare(date.Date, Friday.SelectedDate.Date) == 0)
                    {
                        Friday.AddBooking(date, element);
                    }
                    break;
                case DayOfWeek.Saturday:
                    if (DateTime.Compare(date.Date, Saturday.SelectedDate.Date) == 0)
                    {
                        Saturday.AddBooking(date, element);
                    }
                    break;
            }
        }

        public bool IsDateVisible(DateTime date)
        {
            // Compares calendar dates only, inclusive at both ends: a date is visible from the
            // Sunday model's date through the Saturday model's date.
            var start = DateTime.Compare(date.Date.Date, Sunday.SelectedDate.Date);
            var end = DateTime.Compare(date.Date.Date, Saturday.SelectedDate.Date);

            if (start >= 0 && end <= 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Private functions

        private double GetColumnWidth(WeekDayCtrlModel weekDay, int day)
        {
            // Besides choosing the width, this stores the matching model so that
            // NotifyPropertyChanged can later pass it new ActualWidth values.
            if (weekDay.SelectedDate.Day == day)
            {
                _selectedWeekDay = weekDay;
                return double.PositiveInfinity;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Updates the existing models in place with a width and rewrites the seven labels. The
        /// labels line up only when date is a Sunday.
        /// </summary>
        private void SetDate(DateTime date, double width)
        {
            Sunday.SetDate(date, width);
            SundayDay = date.Day.ToString();

            Monday.SetDate(date.AddDays(1), width);
            MondayDay = date.AddDays(1).Day.ToString();

            Tuesday.SetDate(date.AddDays(2), width);
            TuesdayDay = date.AddDays(2).Day.ToString();

            Wednesday.SetDate(date.AddDays(3), width);
            WednesdayDay = date.AddDays(3).Day.ToString();

            Thursday.SetDate(date.AddDays(4), width);
            ThursdayDay = date.AddDays(4).Day.ToString();

            Friday.SetDate(date.AddDays(5), width);
            FridayDay = date.AddDays(5).Day.ToString();

            Saturday.SetDate(date.AddDays(6), width);
            SaturdayDay = date.AddDays(6).Day.ToString();
        }

        /// <summary>
        /// Routes a date to the model for its weekday, creating that model the first time and
        /// re-dating it afterwards. It returns the day of the month as the column label, for
        /// example "7".
        /// </summary>
        private string SetDate(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    if (Sunday == null)
                    {
                        Sunday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Sunday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Monday:
                    if (Monday == null)
                    {
                        Monday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Monday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Tuesday:
                    if (Tuesday == null)
                    {
                        Tuesday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Tuesday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Wednesday:
                    if (Wednesday == null)
                    {
                        Wednesday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Wednesday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Thursday:
                    if (Thursday == null)
                    {
                        Thursday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Thursday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Friday:
                    if (Friday == null)
                    {
                        Friday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Friday.SetDate(date);
                    }
                    break;
                case DayOfWeek.Saturday:
                    if (Saturday == null)
                    {
                        Saturday = new WeekDayCtrlModel(date);
                    }
                    else
                    {
                        Saturday.SetDate(date);
                    }
                    break;
            }
            return date.Day.ToString();
        }
        #endregion

        #region Public properties
        public double ActualWidth
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Monday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Tuesday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Wednesday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Thursday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Friday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Saturday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekDayCtrlModel Sunday
        {
            get { return GetValue<WeekDayCtrlModel>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Day-of-month labels for each column, written by both SetDate overloads.
        /// </summary>
        public string MondayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string TuesdayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string WednesdayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string ThursdayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string FridayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string SaturdayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string SundayDay
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Column1 through Column7 hold the Sunday-through-Saturday widths in that order, as
        /// ShowSelectedDate assigns them.
        /// </summary>
        public double Column1
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column2
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column3
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column4
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column5
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column6
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double Column7
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }
        #endregion
    }
}
