/*
 * Top-level window model that owns a CalendarTabCtrlModel and forwards its own SelectedDate to it
 * whenever a "SelectedDate" change is notified, so the tab's month and week models follow the
 * window's date. The constructor creates the tab first because setting SelectedDate right after it
 * triggers that forwarding.
 */
using System;
using RenveNia.Controls;
using TallaRio;
#pragma warning disable 0168

namespace RenveNia
{
    public class MainViewModel : WindowViewModel
    {
        #region Constructor / destructor

        public MainViewModel() : base()
        {
            CalenderTabContext = new CalendarTabCtrlModel();
            SelectedDate = DateTime.Now;
        }

        #endregion

        #region Event handlers

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "SelectedDate":
                    CalenderTabContext.SelectedDate = SelectedDate;
                    break;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// MonthContext, WeekContext, AcademicYear and DisplayDate are stored here but neither set
        /// nor forwarded by this class, and are separate from the models the tab creates.
        /// </summary>
        public MonthCalendarCtrlModel MonthContext
        {
            get { return GetValue<MonthCalendarCtrlModel>(); }
            set { SetValue(value); }
        }

        public WeekCalendarCtrlModel WeekContext
        {
            get { return GetValue<WeekCalendarCtrlModel>(); }
            set { SetValue(value); }
        }

        public CalendarTabCtrlModel CalenderTabContext
        {
            get { return GetValue<CalendarTabCtrlModel>(); }
            set { SetValue(value); }
        }

        public string AcademicYear
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public DateTime DisplayDate {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }

        public DateTime SelectedDate
        {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }

        #endregion
    }
}
