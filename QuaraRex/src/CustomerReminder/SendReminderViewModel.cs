/*
 * Shows MOT and service reminder lists for a shared date range, and opens a mobile SMS sender
 * window. When the window loads, it builds one ReminderListCtrlModel for each reminder kind, sets
 * the range to today through one month ahead, and fills both lists. Afterwards, changing either
 * date stores it, refreshes both lists and, through the NotifyPropertyChanged override, copies the
 * new date into both list models, so the lists always use the view's range.
 */
using QuaraRex.CustomerReminder.Control;
using QuaraRex.Model;
using NNSMSControls.Views;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Windows;

namespace QuaraRex.CustomerReminder
{
    public class SendReminderViewModel : WindowViewModel
    {
        #region Constructor
        public SendReminderViewModel()
        {
            SMSMobileCommand = new Command(SMSMobileCommandExecute);
        }
        #endregion

        #region Override functions
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // Both list models must exist before a date changes, because this switch writes into
            // them without checking for null.
            switch (info)
            {
                case "SelectFrom":
                    MOTDataContext.SelectFrom = SelectFrom;
                    ServiceDataContext.SelectFrom = SelectFrom; 
                    break;

                case "SelectTo":
                    MOTDataContext.SelectTo = SelectTo;
                    ServiceDataContext.SelectTo = SelectTo;
                    break;
            }
        }


        /// <summary>
        /// The list models are created before the dates are set, so the change handler has both
        /// targets when the dates are stored.
        /// </summary>
        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
 	        base.OnWindowLoaded(sender, e);

            MOTDataContext = new ReminderListCtrlModel(RemainderEnum.MOT);
            ServiceDataContext = new ReminderListCtrlModel(RemainderEnum.Service);
            // SetValue stores the date directly and bypasses the SelectFrom and SelectTo setters.
            // That skips their same-day check and their refreshes, so the lists are filled once,
            // below, instead of once for each date.
            SetValue("SelectFrom", DateTime.Now);
            SetValue("SelectTo", DateTime.Now.AddMonths(1));

            MOTDataContext.UpdateRemainderList();
            ServiceDataContext.UpdateRemainderList();
        }

        /// <summary>
        /// Closing is always allowed, whatever the parameter.
        /// </summary>
        protected override bool CloseCanExecute(object parameter)
        {
            return true;
        }

        #endregion

        #region SMS Command
        public Command SMSMobileCommand
        { get; set; }

        /// <summary>
        /// The parameter becomes the dialog's owner only if it is a Window; any other value leaves
        /// the dialog without an owner. ShowDialog blocks until the sender window closes.
        /// </summary>
        public void SMSMobileCommandExecute(object parameter)
        {
            // open Mobile List Sender View
            Window smsMobileSender = new MobileListView();

            smsMobileSender.Owner = parameter as Window;
            smsMobileSender.ShowDialog();
        }

        #endregion

        #region properties

        public ReminderListCtrlModel MOTDataContext
        {
            get { return GetValue<ReminderListCtrlModel>("MOTDataContext"); }
            set { SetValue("MOTDataContext", value); }
        }

        public DateTime SelectFrom
        {
            get
            { return GetValue<DateTime>("SelectFrom"); }
            set
            {
                // Only the calendar day is compared: moving from 09:00 to 17:00 on the same day
                // stores nothing and triggers no refresh.
                if (this.SelectFrom.Date == value.Date)
                    return;

                SetValue("SelectFrom", value);

                MOTDataContext.UpdateRemainderList();
                ServiceDataContext.UpdateRemainderList();
            }
        }

        public DateTime SelectTo
        {
            get
            { return GetValue<DateTime>("SelectTo"); }
            set
            {
                // As with SelectFrom, a new time on the same day is ignored.
                if (this.SelectTo.Date == value.Date)
                    return;

                SetValue("SelectTo", value);

                MOTDataContext.UpdateRemainderList();
                ServiceDataContext.UpdateRemainderList();
            }
        }

        public ReminderListCtrlModel ServiceDataContext
        {
            get { return GetValue<ReminderListCtrlModel>("ServiceDataContext"); }
            set { SetValue("ServiceDataContext", value); }
        }
        #endregion

    }
}
