/*
 * Backs a window that shows a booking as a job sheet, built from a skin layout and placed on an A4
 * print preview. UpdateView<T> must receive the booking first, because it builds the skin once and
 * fills it. Applying stores the sheet's work rows under the booking's work number and saves the
 * booking. On idle, ApplyData follows the skin's change flag, which enables Apply and disables
 * Invoice while edits are pending.
 */
namespace QuaraRex.Views.ScheduleAppointment
{
    using Document.DefaultPreviewSkin;
    using Model;
    using NNPrinter;
    using CynoRel;
    using CynoRel.Script;
    using TallaRio;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

	public class WorksheetViewModel : WindowViewModel
	{
        private MVVMControl _mVVMcontrol;
        private ISkinViewModel _skinViewModel;
        private BookAppointment _appointment;
		private WorkDetails _workDetailDB;
        private IEnumerable<WorkDetail> _workDetails;
        private BookAppointments _bookAppointmentDB;

		public WorksheetViewModel()
        {
			InvoiceCommand = new Command(InvoiceCommandExecute, InvoiceCommandCanExecute);
        }

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);
			_workDetailDB = DatabaseInterface.DatabaseFactory.Model<WorkDetails>();
			_bookAppointmentDB = DatabaseInterface.DatabaseFactory.Model<BookAppointments>();
		}

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            if (_skinViewModel == null)
            {
                return;
            }

            ApplyData = _skinViewModel.HasChanged;
			InvoiceCommand.RaiseCanExecute();
        }

		public Command InvoiceCommand { get; set; }
        private bool InvoiceCommandCanExecute(object param)
        {
            return !ApplyData;
        }

        /// <summary>
        /// The work number is read back whether or not the dialog was accepted. When one is
        /// present, the booking is saved with it and reloaded by that number, and an accepted
        /// dialog then also stores the sheet rows.
        /// </summary>
        private void InvoiceCommandExecute(object param)
        {
			var view = new VehicleRepair.VehicleRepairDetails();
            view.DataModel.UpdateView<BookAppointment>(_appointment);
            view.Owner = Application.Current.MainWindow;
			var accepted = view.ShowDialog() == true;

            WorkNumber = view.DataModel.WorkNumber;
            if (!string.IsNullOrEmpty(WorkNumber))
            {
                SaveAppointment();
                UpdateView(_bookAppointmentDB.GetItemByWorkNumber(WorkNumber));
            }

			if (accepted)
			{
				UpdateView();
			}
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }

        protected override void ApplyExecute(object parameter)
        {
            UpdateView();
            base.ApplyExecute(parameter);
        }

        public override void UpdateView()
        {
            // Needs the skin built by UpdateView<T>. For a booking with no work number, one new
            // number is made and every sheet row is stamped with it and stored, so three rows
            // share one number; the booking is then saved with that same number.
            _workDetails = _skinViewModel.GetCollection<WorkDetail>();
			if(string.IsNullOrEmpty(WorkNumber))
			{
				WorkNumber = _workDetailDB.NewWorkNumberRef();
			}

			foreach(var work in _workDetails)
			{
				work.WorkNumber = WorkNumber;
				_workDetailDB.SetItem(work);
			}

            SaveAppointment();
            _mVVMcontrol.ViewModel.UpdateView(_appointment);
        }

        public override void UpdateView<T>(T item)
        {
			_appointment = item as BookAppointment;
			// Any item that is not a booking clears the held booking and returns without drawing.
			if (_appointment == null)
			{
				return;
			}

            WorkNumber = _appointment.WorkNumber;
			var skinLayout = DatabaseInterface.DatabaseFactory.Model<SkinLayouts>().Data.FirstOrDefault(x => x.Name == "JobSheet")
                ?? JobSheetSkin.Create();
            // The skin is built only once; a database with no "JobSheet" layout gets the one this
            // program ships.
            if (skinLayout != null && _mVVMcontrol == null)
            {
                AddSkin(skinLayout);
            }

            _mVVMcontrol.ViewModel.UpdateView(_appointment);
        }

        /// <summary>
        /// The booking row takes the sheet's work number, so reopening the booking finds its sheet.
        /// </summary>
        private void SaveAppointment()
        {
            if (string.IsNullOrEmpty(_appointment.AppointmentRef))
            {
                _appointment.AppointmentRef = _bookAppointmentDB.NewAppointmentRef();
            }

            _bookAppointmentDB.SetItem(_appointment);
        }

        private void AddSkin(SkinLayout skinLayout)
        {
            DataModel = new PrintPreViewModel();
            _mVVMcontrol = new MVVMControl(skinLayout);
            _mVVMcontrol.Model.GetControl();
            // GetControl runs before Control is read; a control that is not an ISkinViewModel
            // leaves _skinViewModel null, and OnIdle then does nothing.
            _skinViewModel = _mVVMcontrol.Model.Control as ISkinViewModel;
            DataModel.UpdateView(
                PageLayout.A4s,
                90,
                new DocumentElement(_mVVMcontrol.View));
        }

        public string WorkNumber
        {
            get => Getstring();
            // Writes the number into the held booking as well, so SaveAppointment stores it; a
            // booking must be held before this is set.
            set => SetValue(_appointment.WorkNumber = value);
		}

        public object SelectedPrinter
        {
            get => GetValue<object>();
            set => SetValue(value);
        }

        public PrintPreViewModel DataModel
        {
            get => GetValue<PrintPreViewModel>();
            set => SetValue(value);
        }
    }
}
