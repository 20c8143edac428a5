/*
 * Backs the appointment booking window. It holds the booking's fields as bindable properties,
 * builds a fresh BookAppointment from them on demand, and keeps the last searched, loaded or saved
 * BookAppointment in _appointment as the baseline that HasChanged compares against. The customer
 * search, booking and worksheet commands open other dialogs and copy their results back into these
 * properties, and UpdateView loads a stored booking into them. Apply gives a new booking a
 * reference, stores it and takes back its ID, while OnIdle polls for changes to drive ApplyData
 * and the command states. NotifyPropertyChanged keeps BookInDateTime and BookInTime in step and
 * rebuilds the AppointmentDate text.
 */
using DatabaseInterface;
using QuaraRex.Document.DefaultPreviewSkin;
using QuaraRex.Model;
using QuaraRex.Views.Custormer;
using QuaraRex.Views.Vehicle;
using QuaraRex.Views.VehicleRepair;
using NNPrinter;
using CynoRel;
using CynoRel.Script;
using TallaRio;
using System;
using System.Linq;
using System.Windows;

namespace QuaraRex.Views.ScheduleAppointment
{
    public class BookAppointmentViewModel : WindowViewModel
    {
        /// <summary>
        /// Baseline snapshot for HasChanged, taken after a customer search, a load or a save; it
        /// stays null until one of those happens.
        /// </summary>
        private BookAppointment _appointment;
        private BookAppointments _appointmentDB = DatabaseFactory.Model<BookAppointments>();
        public BookAppointmentViewModel()
        {
            BookInDateTime = DateTime.Now;
            SearchCustomerCommand = new Command(SearchCustomerCommandExecute);
            // Book and Worksheet have CanExecute checks. OnIdle re-raises them because CustomerRef
            // and VehicleRef are plain properties that send no change notification.
            BookAppCommand = new Command(BookAppCommandExecute, BookAppCommandCanExecute);
            RemoveAppCommand = new Command(RemoveAppCommandExecute, RemoveAppCommandCanExecute);
            WorksheetCommand = new Command(WorksheetCommandExecute, WorksheetCommandCanExecute);
        }

        #region Commands
        public Command SearchCustomerCommand { get; set; }
        /// <summary>
        /// Two dialogs run in a row: first a customer is picked, then that customer is confirmed or
        /// edited in the detail view, where a vehicle may also be chosen. The fields are replaced
        /// only if both dialogs return true.
        /// </summary>
        private void SearchCustomerCommandExecute(object param)
        {
            SelectCustormerView select = new SelectCustormerView();
            select.Owner = App.MainForm;
            if(select.ShowDialog() == true)
            {
                CustomerDetailView edit = new CustomerDetailView();
                edit.Owner = App.MainForm;
                edit.DataModel.UpdateView(select.DataModel.CustomerItem);
                if (edit.ShowDialog() == true)
                {
                    Firstname = select.DataModel.CustomerItem.FirstName;
                    Surename = select.DataModel.CustomerItem.Surname;
                    PostCode = select.DataModel.CustomerItem.PostCode;
                    Mobile = select.DataModel.CustomerItem.Mobile;
                    VehicleReg = edit.DataModel.VehicleRegNumber;
                    // Summary is cleared for the new customer. The snapshot taken below makes
                    // these copied values the baseline, so unless CustomerRef came back empty,
                    // HasChanged sees no change straight after a search.
                    Summary = string.Empty;
                    CustomerRef = edit.DataModel.CustomerDataContext.CustomerRef;
                    // VehicleRef is null when the detail view has no vehicle selected, which keeps
                    // the Book and Worksheet commands disabled.
                    VehicleRef = edit.DataModel.VehicleItem?.VehicleItem.VehicleRef;
                    _appointment = NewBookAppointment;
                }
            }
        }

        public Command BookAppCommand { get; set; }
        private bool BookAppCommandCanExecute(object param)
        {
           // Both references must be non-empty. For example, a customer picked with no vehicle
           // leaves VehicleRef null, so this returns false.
           return !(string.IsNullOrEmpty(CustomerRef) || string.IsNullOrEmpty(VehicleRef));
        }
        private void BookAppCommandExecute(object param)
        {
            BookNewAppointment();
        }

        public Command RemoveAppCommand { get; set; }
        private bool RemoveAppCommandCanExecute(object param)
        {
            return true;
        }
        private void RemoveAppCommandExecute(object param)
        {
            // The window only sets this flag and closes as Cancel does, storing nothing pending;
            // deleting a stored booking is left to whoever opened the window.
            Remove = true;
            CancelExecute(null);
        }
        /// <summary>
        /// Read by the opener after the window closes; the private setter means only the remove
        /// command sets it.
        /// </summary>
        public bool Remove { get; private set; }


        public Command WorksheetCommand { get; set; }
        private bool WorksheetCommandCanExecute(object param)
        {
             // A worksheet has the same requirement as a booking: both a customer and a vehicle
             // reference.
             return BookAppCommandCanExecute(param);
        }
        private void WorksheetCommandExecute(object param)
        {
            WorksheetView worksheet = new WorksheetView();
            worksheet.Owner = App.MainForm;
            worksheet.DataModel.UpdateView<BookAppointment>(NewBookAppointment);
            if (worksheet.ShowDialog() == true && string.IsNullOrEmpty(worksheet.DataModel.WorkNumber))
            {
                UpdateView(_appointmentDB.GetItem(ID));
            }
            else
            {
                if (ID > 0 && string.IsNullOrEmpty(worksheet.DataModel.WorkNumber))
                {
                    UpdateView(_appointmentDB.GetItem(ID));
                }
                else
                {
                    // Reached whenever a work number came back, and also for a cancelled dialog on
                    // an unsaved booking with an empty work number. UpdateView leaves the fields
                    // as they are for any result, null included, that is not a BookAppointment.
                    UpdateView(_appointmentDB.GetItemByWorkNumber(worksheet.DataModel.WorkNumber));
                }
            }
        }

        #endregion commands

        #region Properties

        /// <summary>
        /// ID, CustomerRef and VehicleRef are plain auto-properties, so setting them raises no
        /// notification. ID is 0 until UpdateView or Apply sets it.
        /// </summary>
        public int ID { get;  set; }
        public string AppointmentRef { get { return GetValue<string>("AppointmentRef"); } set { SetValue("AppointmentRef", value); } }
        public DateTime BookInDateTime { get { return GetValue<DateTime>("BookInDateTime"); } set { SetValue("BookInDateTime", value); } }
        public TimeSpan BookInTime { get { return GetValue<TimeSpan>("BookInTime"); } set { SetValue("BookInTime", value); } }
        public string AppointmentDate { get { return GetValue<string>("AppointmentDate"); } set { SetValue("AppointmentDate", value); } }
        public string CustomerRef { get; set; }
        public string VehicleRef { get; set; }
        public string WorkNumber { get { return GetValue<string>("WorkNumber"); } set { SetValue("WorkNumber", value); } }
        public string Firstname { get { return GetValue<string>("Firstname"); } set { SetValue("Firstname", value); } }
        public string Surename { get { return GetValue<string>("Surename"); } set { SetValue("Surename", value); } }
        public string PostCode { get { return GetValue<string>("PostCode"); } set { SetValue("PostCode", value); } }
        public string Mobile { get { return GetValue<string>("Mobile"); } set { SetValue("Mobile", value); } }
        public string VehicleReg { get { return GetValue<string>("VehicleReg"); } set { SetValue("VehicleReg", value); } }
        public string Summary { get { return GetValue<string>("Summary"); } set { SetValue("Summary", value); } }
        public string Advice { get { return GetValue<string>("Advice"); } set { SetValue("Advice", value); } }


        /// <summary>
        /// Builds a new BookAppointment from the current fields on every read, replacing null text
        /// with empty strings except for AppointmentRef. Apply, the worksheet and printing each get
        /// their own copy.
        /// </summary>
        public BookAppointment NewBookAppointment
        {
            get
            {
                return new BookAppointment
                {
                    ID = ID,
                    AppointmentRef = AppointmentRef,
                    CustomerRef = CustomerRef ?? string.Empty,
                    VehicleRef = VehicleRef ?? string.Empty,
                    WorkNumber = WorkNumber ?? string.Empty,
                    AppointmentDateTime = BookInDateTime,
                    FirstName = Firstname ?? string.Empty,
                    Surname = Surename ?? string.Empty,
                    Postcode = PostCode ?? string.Empty,
                    Mobile = Mobile ?? string.Empty,
                    RegNumber = VehicleReg ?? string.Empty,
                    Summary = Summary ?? string.Empty,
                    Advice = Advice ?? string.Empty,
                };
            }
        }

        /// <summary>
        /// Each read creates a new skin control, fills it from a fresh NewBookAppointment and
        /// returns its view as the single document element.
        /// </summary>
        public DocumentElement[] SelectedDocs
        {
            get
            {
                VehicleDetail vehicle = DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == VehicleRef);
                // Job sheet printing uses the skin layout named "JobSheet", else the one the program
                // ships.
                var skinEditor = new MVVMControl(DatabaseFactory.Model<SkinLayouts>().Data.FirstOrDefault(x => x.Name == "JobSheet") ?? JobSheetSkin.Create());
                skinEditor.Model.GetControl(null);
                skinEditor.ViewModel.UpdateView(NewBookAppointment);
                return new DocumentElement[] { new DocumentElement(skinEditor.View) };
            }
        }

        #endregion properties

        /// <summary>
        /// The base apply runs first, then a fresh snapshot becomes the new baseline. An empty
        /// reference gets a new one from the store, and the ID that SetItem returns is also written
        /// to both the property and the snapshot, so HasChanged finds them equal afterwards.
        /// </summary>
        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
            _appointment = NewBookAppointment;
            if(string.IsNullOrEmpty(_appointment.AppointmentRef))
            {
                AppointmentRef = _appointment.AppointmentRef = _appointmentDB.NewAppointmentRef();
            }
            _appointment.ID = ID = _appointmentDB.SetItem(_appointment);
        }
        /// <summary>
        /// Changes are polled on idle rather than tracked edit by edit: ApplyData follows
        /// HasChanged, and the two guarded commands re-check their CanExecute.
        /// </summary>
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            ApplyData = HasChanged();
            BookAppCommand.RaiseCanExecute();
            WorksheetCommand.RaiseCanExecute();
        }
        /// <summary>
        /// Only these two properties reach the AppointmentDate update at the end; every other
        /// property returns at the default case.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            switch(info)
            {
                case "BookInDateTime":
                 {
                        // A new date whose time falls in the midnight hour keeps the existing
                        // BookInTime instead. For example, with BookInTime 09:30 and a new value
                        // at 00:00, BookInDateTime becomes that same day at 09:30; if BookInTime
                        // is also in hour 0, nothing is kept.
                        if(BookInDateTime.TimeOfDay.Hours < 1)
                        {
                            if(BookInTime.Hours > 0)
                            {
                                BookInDateTime = BookInDateTime.Date + BookInTime;
                            }
                        }
                        // Hours, minutes and seconds are compared but not milliseconds, so a value
                        // that differs only in milliseconds, as DateTime.Now gives, is not copied.
                        // Because only differing fields are written, once the two agree a further
                        // change does nothing.
                        if (BookInTime.Hours != BookInDateTime.TimeOfDay.Hours
                            || BookInTime.Minutes != BookInDateTime.TimeOfDay.Minutes
                            || BookInTime.Seconds != BookInDateTime.TimeOfDay.Seconds)
                        {
                            BookInTime = BookInDateTime.TimeOfDay;
                        }

                        break;
                    }
                case "BookInTime":
                    {
                        if (BookInTime.Hours != BookInDateTime.TimeOfDay.Hours
                            || BookInTime.Minutes != BookInDateTime.TimeOfDay.Minutes
                            || BookInTime.Seconds != BookInDateTime.TimeOfDay.Seconds)
                        {
                            // The date part is kept and the time replaced: setting the time to
                            // 14:05 turns a booking at 09:30 into the same day at 14:05.
                            BookInDateTime = BookInDateTime.Date + BookInTime;
                        }
                        break;
                    }
                default: return;
            }
            // Formatted in the current culture on a 12-hour clock, so 14:05 shows as 02:05 PM in
            // English.
            AppointmentDate = BookInDateTime.ToString("dd MMMM yyyy hh:mm tt");
        }


        public override void UpdateView<T>(T item)
        {
            if (!(item is BookAppointment appointment))
            {
                return;
            }
            ID = appointment.ID;
            AppointmentRef = appointment.AppointmentRef;
            BookInDateTime = appointment.AppointmentDateTime;
            WorkNumber = appointment.WorkNumber;
            Firstname = appointment.FirstName;
            Surename = appointment.Surname;
            PostCode = appointment.Postcode;
            Mobile = appointment.Mobile;
            VehicleReg = appointment.RegNumber;
            Summary = appointment.Summary;
            Advice = appointment.Advice;
            CustomerRef = appointment.CustomerRef;
            VehicleRef = appointment.VehicleRef;
            // With a vehicle but no work number, the work number is taken from the first work line
            // for that vehicle dated at or after the appointment time. Lines are taken in the
            // store's order, not sorted by date.
            if (!string.IsNullOrEmpty(appointment.VehicleRef) && string.IsNullOrEmpty(WorkNumber))
            {
                WorkDetail workDetail = DatabaseFactory.Model<WorkDetails>().Data.Where(x => x.VehicleRef == appointment.VehicleRef)?.ToArray()
                  .FirstOrDefault(x => DateTime.Compare(x.WorkDateTime, appointment.AppointmentDateTime) >= 0);
                if (workDetail != null)
                {
                    WorkNumber = workDetail.WorkNumber;
                }
            }
            // The loaded object becomes the baseline only after the lookup, so a work number found
            // above differs from it and HasChanged reports a change.
            _appointment = appointment;
        }

        /// <summary>
        /// Booking runs as a chain in which each step can stop it: make sure a vehicle is chosen,
        /// then make sure a work number exists, then open that job's repair details. The booking
        /// time is then taken from the job's work date, whatever that last dialog returns.
        /// </summary>
        private void BookNewAppointment()
        {
            if(VehicleSelected() && SelectedNewWorkNumber())
            {
                VehicleRepairDetails vehicleRepair = new VehicleRepairDetails();
                vehicleRepair.DataModel.UpdateView(WorkNumber);
                vehicleRepair.Owner = Application.Current.MainWindow;
                vehicleRepair.ShowDialog();
                BookInDateTime = vehicleRepair.DataModel.WorkDate;
            }
        }

        private bool VehicleSelected()
        {
            // Runs only when no vehicle is set: the customer's detail view opens so one can be
            // chosen. A cancelled dialog or no selection leaves VehicleRef empty, and booking
            // stops.
            if (string.IsNullOrEmpty(VehicleRef))
            {
               CustomerDetailView edit = new CustomerDetailView();
                edit.Owner = App.MainForm;
                edit.DataModel.UpdateView<string>(CustomerRef);
                if (edit.ShowDialog() == true)
                {
                    VehicleRef = edit.DataModel.VehicleItem?.VehicleItem.VehicleRef;
                }
            }
            return !string.IsNullOrEmpty(VehicleRef);
        }

        private bool SelectedNewWorkNumber()
        {
            // With no work number yet, the vehicle record opens with its schedule time set to this
            // booking's time. The work number and schedule date are read back even if the dialog
            // is cancelled, while the references change only on OK.
            if(string.IsNullOrEmpty(WorkNumber))
            {
                VehicleDetail vehicleDetail = DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == VehicleRef);
                vehicleDetail.ScheduleDateTime = BookInDateTime;
                VehicleDetailView vehicleEdit = new VehicleDetailView();
                vehicleEdit.DataModel.UpdateView(vehicleDetail);
                vehicleEdit.Owner = App.MainForm;
                if (vehicleEdit.ShowDialog() == true)
                {
                    VehicleRef = vehicleEdit.DataModel.VehicleDetailContext.VehicleRef;
                    CustomerRef = vehicleEdit.DataModel.VehicleDetailContext.CustomerRef;
                }
                // A null work number becomes empty, so the check below returns false and
                // BookNewAppointment stops.
                WorkNumber = vehicleEdit.DataModel.WorkNumber ?? string.Empty;
                BookInDateTime = vehicleEdit.DataModel.Scheduledate;
            }
            return !string.IsNullOrEmpty(WorkNumber);
        }

        /// <summary>
        /// When the baseline has no customer, the booking counts as changed as soon as first name,
        /// surname, postcode and mobile are all filled. Otherwise the fields are compared with the
        /// baseline, treating null VehicleRef, WorkNumber and VehicleReg as empty to match
        /// NewBookAppointment. With no baseline and incomplete details it returns false.
        /// </summary>
        private bool HasChanged()
        {
            if(string.IsNullOrEmpty(_appointment?.CustomerRef) && IsValidData()) { return true; }
            if(_appointment != null)
            {
                return ID != _appointment.ID
                    || AppointmentRef != _appointment.AppointmentRef
                    || CustomerRef != _appointment.CustomerRef
                    || (VehicleRef ?? string.Empty) != _appointment.VehicleRef
                    || (WorkNumber ?? string.Empty) != _appointment.WorkNumber
                    || BookInDateTime != _appointment.AppointmentDateTime
                    || Firstname != _appointment.FirstName
                    || Surename != _appointment.Surname
                    || PostCode != _appointment.Postcode
                    || Mobile != _appointment.Mobile
                    || (VehicleReg ?? string.Empty) != _appointment.RegNumber
                    || Summary != _appointment.Summary;
            }
            return false;
        }
        private bool IsValidData()
        {
            return !string.IsNullOrEmpty(Firstname)
                && !string.IsNullOrEmpty(Surename)
                && !string.IsNullOrEmpty(PostCode)
                && !string.IsNullOrEmpty(Mobile);
        }
    }
}
