/*
 * Keeps a month calendar model and a week calendar model in step with a tab's dates. When the base
 * class calls NotifyPropertyChanged with "SelectedDate" or "DisplayDate", the override passes that
 * property's value to UpdateView on both child models.
 */
using TallaRio;
using System;

namespace RenveNia.Controls
{
    public class CalendarTabCtrlModel : ViewModel
    {
        #region Constructor
        public CalendarTabCtrlModel()
        {
            // Both children are created before the dates below are assigned, because those
            // assignments lead to UpdateView calls on both.
            MonthContext = new MonthCalendarCtrlModel();
            WeekContext = new WeekCalendarCtrlModel();
            // The chained assignment sets SelectedDate first and DisplayDate second, so both
            // children may be updated twice with the same moment.
            DisplayDate = SelectedDate = DateTime.Now;
        }

        #endregion

        #region Event handlers

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // Property names are matched as plain strings, so renaming either property without
            // changing its case here stops the children from following it.
            switch (info)
            {
                case "SelectedDate":
                    UpdateSelectedDate(SelectedDate);
                    break;
                case "DisplayDate":
                    UpdateSelectedDate(DisplayDate);
                    break;
            }
        }

        #endregion

        #region Public functions

        protected virtual void UpdateSelectedDate(DateTime date)
        {
            MonthContext.UpdateView(date);
            WeekContext.UpdateView(date);
        }

        #endregion

        #region Public properties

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

        public DateTime DisplayDate
        {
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
