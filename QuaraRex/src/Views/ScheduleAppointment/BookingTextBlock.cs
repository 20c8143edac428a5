/*
 * Shows one stored booking as a fixed-size, read-only tile on the week calendar and opens the
 * booking dialog when the tile is clicked. ShowText fills the tile from the booking and looks up
 * its vehicle. After the dialog closes, ShowBooking either deletes the booking or, if its date
 * moved, passes the new date to the UpdateView callback so the owner redraws. The appointment,
 * invoice and vehicle models are static, so every tile reads the same data.
 */
namespace QuaraRex.Views.ScheduleAppointment
{
	using Model;
	using TallaRio;
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	public class BookingTextBlock : TextBox
	{
		/// <summary>
		/// Receives a date to move the schedule to; the schedule passes its SetBookingDate here,
		/// which changes the selected date and so redraws.
		/// </summary>
		public Action<DateTime> UpdateView;

		private static BookAppointments _appointmentDB = DatabaseInterface.DatabaseFactory.Model<BookAppointments>();
        private static CustomerInvoice _customerInvoice = DatabaseInterface.DatabaseFactory.Model<CustomerInvoice>();
        private static VehicleDetails _vehicleDetails = DatabaseInterface.DatabaseFactory.Model<VehicleDetails>();

		private BookingTextBlock()
		{
			Cursor = Cursors.Hand;
			IsReadOnly = true;
			AcceptsReturn = true;
			TextWrapping = TextWrapping.NoWrap;
			VerticalContentAlignment = VerticalAlignment.Center;
		}

		public BookingTextBlock(Action<DateTime> updateView, BookAppointment appointment) : this()
		{
			UpdateView = updateView;
			ShowText(appointment);
		}

		public DateTime BookingDate { get; private set; }

		public WorkDetail WorkItem { get; }

		public BookAppointment Appointment { get; private set; }

        /// <summary>
        /// True only when an invoice with the booking's work number exists and is marked paid; no
        /// matching invoice gives false.
        /// </summary>
        private bool InvoicePaid
        {
            get
            {
                var invoice = _customerInvoice.Data.FirstOrDefault(x => x.WorkNumber == Appointment.WorkNumber);
                return invoice?.InvoicePaid ?? false;
            }
        }

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
		}

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            e.Handled = false;
            base.OnPreviewMouseDown(e);
        }

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (WorkItem != null)
			{
				ShowVehicleRepair();
			}
			else if (Appointment != null)
			{
				ShowBooking();
			}

			// Marking the click handled keeps it from travelling on to the box's ordinary
			// mouse-down handling once the dialog has been shown.
			e.Handled = true;

			base.OnPreviewMouseLeftButtonDown(e);
		}

		private void ShowVehicleRepair()
		{
			var view = new VehicleRepair.VehicleRepairDetails();
			view.Owner = Application.Current.MainWindow;
            view.DataModel.UpdateView<WorkDetail>(WorkItem);
            switch (view.ShowDialog())
			{
				case true:
					break;
			}

			UpdateView?.Invoke(view.DataModel.WorkDate);
		}

		private void ShowBooking()
		{
			var view = new BookAppointmentView();
			view.Owner = Application.Current.MainWindow;
			view.DataModel.UpdateView<BookAppointment>(Appointment);
			switch (view.ShowDialog())
			{
				case true:
					break;
			}

            // The booking is replaced before InvoicePaid is read, so the paid check uses the
            // edited booking's work number.
            Appointment = view.DataModel.NewBookAppointment;
			// A booking deleted in the dialog, or one whose invoice is paid, leaves the calendar;
			// otherwise only a changed date triggers a redraw.
			if(view.DataModel.Remove || InvoicePaid)
			{
				Remove(view.DataModel);
			}
			else if (DateTime.Compare(BookingDate, Appointment.AppointmentDateTime) != 0)
			{
				BookingDate = Appointment.AppointmentDateTime;
				RefreashView(view.DataModel);
            }
		}

		private void Remove(BookAppointmentViewModel model)
		{
			// Deletes the row with the dialog's ID, then redraws at the dialog's book-in date.
			_appointmentDB.DeleteItem(model.ID);
			RefreashView(model);
		}

		private void AddAppointment(BookAppointment appointment)
		{
			ShowText(appointment);
			if (string.IsNullOrEmpty(appointment.AppointmentRef))
			{
				appointment.AppointmentRef = _appointmentDB.NewAppointmentRef();
			}

			_appointmentDB.SetItem(appointment);
		}

		private void ShowText(BookAppointment appointment)
		{
			Appointment = appointment;
			BookingDate = appointment.AppointmentDateTime;
			// A booking with no stored vehicle shows an empty make and model line.
			var vehicle = _vehicleDetails.Data.FirstOrDefault(x => x.VehicleRef == appointment.VehicleRef);
			// Five lines separated by carriage returns, which AcceptsReturn lets the box show:
			// summary, full name, mobile, make and model, registration.
			Text = $"{appointment.Summary}\r" 
				+ $"{appointment.FirstName + " " + appointment.Surname}\r"
				+ $"{appointment.Mobile}\r"
				 + $"{vehicle?.CarMake} {vehicle?.CarModel}\r"
				+ appointment.RegNumber;

			Background = Brushes.DarkBlue;
			Foreground = Brushes.White;
			Height = 90;
			Width = 120;
			ToolTip = Text + "\r" + appointment.Summary;
		}

		private void RefreashView(BookAppointmentViewModel dataModel)
		{
			UpdateView?.Invoke(dataModel.BookInDateTime);
        }
    }
}
