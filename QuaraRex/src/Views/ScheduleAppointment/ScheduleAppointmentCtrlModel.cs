/*
 * Drives the schedule screen, whose tab 0 is a week calendar of bookings and tab 1 the customer
 * invoice list. Loaded fetches the data models, creates both tab contexts and then sets
 * SelectedDate; that change notice, like a tab change, redraws the selected tab. Picking a
 * calendar time opens the booking dialog and places a tile for the stored booking. Each tile calls
 * SetBookingDate after its own dialog, so the calendar moves to that date. On idle, the reminder
 * and part-list commands re-check whether the database is being read.
 */
namespace QuaraRex.Views.ScheduleAppointment
{
    using CustomerReminder;
    using Model;
    using RenveNia.Controls;
    using TallaRio;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Views.ScheduleAppointment.Controls;

	public class ScheduleAppointmentCtrlModel : ControlViewModel
	{
		private CustomerDetails _customerDetails;
        private VehicleDetails _vehicleDetails;
        private WorkDetails _workDetails;
        private BookAppointments _appointmentDetails;
        /// <summary>
        /// Holds only tiles created on this screen; a redraw shows their stored bookings instead.
        /// </summary>
        private List<BookingTextBlock> _bookingList = new List<BookingTextBlock>();

		public ScheduleAppointmentCtrlModel()
		{
            // Both stay disabled while the database is read; OnIdle re-runs their checks.
            MOTRemainderCommand = new Command(MOTRemainderCommandExecute, MOTRemainderCommandCanExecute);
            PartListCommand = new Command(PartListCommandExecute, PartListCommandCanExecute);
        }

        public Command MOTRemainderCommand { get; set; }

        private bool MOTRemainderCommandCanExecute(object param)
		{
			return !DatabaseInterface.DatabaseFactory.IsReadingDatabase;
		}

        private void MOTRemainderCommandExecute(object param)
        {
            var view = new SendReminderView();
            view.Owner = App.MainForm;
            view.ShowDialog();

        }

        public Command PartListCommand { get; set; }

        private bool PartListCommandCanExecute(object param)
        {
            return !DatabaseInterface.DatabaseFactory.IsReadingDatabase;
        }

        private void PartListCommandExecute(object param)
        {
            var view = new StockViews.SearchStockView();
            view.Owner = Application.Current.MainWindow;
            view.ShowDialog();
        }

        protected override void Loaded(object sender, RoutedEventArgs e)
		{
			_customerDetails = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>();
            _vehicleDetails = DatabaseInterface.DatabaseFactory.Model<VehicleDetails>();
            _workDetails = DatabaseInterface.DatabaseFactory.Model<WorkDetails>();
			_appointmentDetails = DatabaseInterface.DatabaseFactory.Model<BookAppointments>();
            // The subscription is removed in Unloaded, so selections reach this model only while
            // it is loaded.
            PropertyCollection.SelectionChanged += ScheduleAppointmentCtrlModel_SelectionChanged;
            WeekCalendarContext = new WeekCalendarCtrlModel();

            // Only users whose AppCode equals the Administrator name see the reminder and
            // part-list buttons.
            if (DatabaseInterface.DatabaseFactory.SelectedUser.AppCode != UserTypes.Administrator.ToString())
            {
                MOTRemainderVisible = Visibility.Hidden;
                PartListVisible = Visibility.Hidden;
            }

            CustomerInvoiceContext = new CustomerInvoiceCtrlModel();
            // Set last: its change notice draws the first view, and notices are ignored until
            // WeekCalendarContext exists.
            SelectedDate = DateTime.Now; ;
        }

        protected override void Unloaded(object sender, RoutedEventArgs e)
        {
            base.Unloaded(sender, e);
            PropertyCollection.SelectionChanged -= ScheduleAppointmentCtrlModel_SelectionChanged;
        }

		private void ScheduleAppointmentCtrlModel_SelectionChanged(object sender, PropertyEventArgs e)
		{
            // Only a calendar time opens the dialog; any other selected value is ignored.
            if (!(e.Value is CalenderTime time))
            {
                return;
            }

            var view = new BookAppointmentView();
			view.Owner = Application.Current.MainWindow;
			view.DataModel.BookInDateTime = time.Date;
            switch (view.ShowDialog())
            {
                // A booking that was not stored (not valid) draws no tile.
                case true when view.DataModel.ID > 0:
                    // Kept in the list of this screen's tiles; a redraw shows the stored booking
                    // instead.
                    _bookingList.Add(new BookingTextBlock(SetBookingDate, view.DataModel.NewBookAppointment));
                    // The tile goes at the dialog's book-in date, and the database is refreshed
                    // afterwards.
                    WeekCalendarContext.ShowBooking(view.DataModel.BookInDateTime, _bookingList.Last());
                    DatabaseInterface.DatabaseFactory.Refresh(Application.Current.MainWindow);
                    break;
            }
        }

		protected override void OnIdle(object sender, EventArgs e)
		{
			base.OnIdle(sender, e);
			// Before Loaded has run these are null, and the command states are left alone.
			if (WeekCalendarContext == null || _appointmentDetails == null)
			{
				return;
			}

            MOTRemainderCommand.RaiseCanExecute();
            PartListCommand.RaiseCanExecute();
        }

		protected override void NotifyPropertyChanged(string info)
		{
			base.NotifyPropertyChanged(info);
			if (WeekCalendarContext == null)
			{
				return;
			}

			switch (info)
			{
                // A tab change or a new date redraws whichever tab is selected.
                case nameof(TabSelectedItem):
                case nameof(SelectedDate):
                    UpdateView(SelectedDate);
					break;
			}
		}

		public override void UpdateView()
		{
			UpdateView(SelectedDate);
		}

		private async void UpdateView(DateTime date)
		{
			// DoEvents first lets pending UI work run; a date before 1900, such as the default
			// DateTime of year 1, draws nothing.
			DispatchService.DoEvents();
			if (date.Year < 1900)
			{
				return;
			}

            // The background task only hands the drawing to DispatchService.Invoke; because the
            // method is async void, callers do not wait for it.
            await Task.Run(() =>
            {
                DispatchService.Invoke(() =>
                {
                    // Index 0 redraws the calendar and 1 the invoice list; any other index draws
                    // nothing.
                    switch (TabSelectedIndex)
                    {
                        case 0:
                            UpdateWorkCalender(date);
                            break;

                        case 1:
                            UpdateCustomerInvoice();
                            break;
                    }
                });
            });
		}

        private void UpdateCustomerInvoice()
        {
            CustomerInvoiceContext.UpdateView();
        }

        private void UpdateWorkCalender(DateTime date)
        {
            // The calendar moves to the date first, so IsDateVisible filters bookings against the
            // new week.
            WeekCalendarContext.UpdateView(date);
            ShowAppointments();
        }

		private void ShowAppointments()
		{
			if (_appointmentDetails != null)
			{
				// Every redraw makes fresh tiles from the stored bookings in the visible range;
				// the query is copied to an array before any tile is added.
				var appointments = _appointmentDetails.Data.Where(x => WeekCalendarContext.IsDateVisible(x.AppointmentDateTime));
				foreach (var appointment in appointments.ToArray())
				{
					WeekCalendarContext.ShowBooking(
						appointment.AppointmentDateTime, 
						new BookingTextBlock(SetBookingDate, appointment));
				}
			}

			// Raised so bindings re-read the calendar context after the tiles are added.
			NotifyPropertyChanged(nameof(WeekCalendarContext));
		}

		private void SetBookingDate(DateTime date)
		{
			// Setting the date runs NotifyPropertyChanged, which redraws the week containing it.
			SelectedDate = date;
        }

		public DateTime SelectedDate
		{
			get => GetValue<DateTime>();
			set => SetValue(value);
		}

		public WeekCalendarCtrlModel WeekCalendarContext
		{
			get => GetValue<WeekCalendarCtrlModel>();
			set => SetValue(value);
		}

		public TabItem TabSelectedItem
		{
			get => GetValue<TabItem>();
			set => SetValue(value);
		}

		public int TabSelectedIndex
		{
			get => GetValue<int>();
			set => SetValue(value);
		}

		public CustomerInvoiceCtrlModel CustomerInvoiceContext
		{
			get => GetValue<CustomerInvoiceCtrlModel>();
			set => SetValue(value);
		}

        public Visibility PartListVisible
        {
            get => GetValue<Visibility>();
            set => SetValue(value);
        }

        public Visibility MOTRemainderVisible
        {
            get => GetValue<Visibility>();
            set => SetValue(value);
        }
    }
}
