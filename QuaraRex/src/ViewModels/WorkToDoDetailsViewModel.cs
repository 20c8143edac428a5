/*
 * Edits one job, made up of its work lines and a header of number, vehicle, customer, date,
 * mechanic and MOT name, and leads on to invoicing. UpdateWorkDetails(vehicleId, customerId,
 * workNumber) loads everything from the database models. After that, header and grid edits arrive
 * through NotifyPropertyChanged, which sets _valuesChanged and so enables DetailsValidCommand.
 * ValidDataCommand is enabled while silent validation passes. When run, it saves the lines, opens
 * CreateInvoiceWin with them and reloads the job if the window returns true. _customerId,
 * _vehicleId, _customer and _invoice carry the loaded context between these steps.
 */
using System;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaraRex.Document;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.ViewModels
{
    public class WorkToDoDetailsViewModel : WindowViewModel
    {
        private int _customerId;
        private CustomerDetail _customer;
        private CustomerInvoiceItem _invoice;

        private int _vehicleId;
        /// <summary>
        /// Set by tracked property changes; cleared at the end of a load and after a successful
        /// save.
        /// </summary>
        private bool _valuesChanged = false;
        public WorkToDoDetailsViewModel() : base()
        {
            UpdateColumns();

            DetailsValidCommand = new DelegateCommand(ExecuteDetailsValid, CanExecuteDetailsValid);
            ValidDataCommand = new DelegateCommand(ValidDataCommandExecute, ValidDataCommandCanExecute);
        }
        /// <summary>
        /// The base notification is raised first. Then only the names listed below mark the details
        /// changed, and any other name returns early.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "SelectedVehicle":
                    // Clearing the selection neither marks a change nor forgets the last chosen
                    // vehicle ID.
                    if (SelectedVehicle == null)
                        return;
                    // The chosen vehicle's ID is kept, so a job with no lines yet can take another
                    // of the customer's vehicles; IsDetailsValid then fails only with none chosen.
                    _vehicleId = SelectedVehicle.ID;
                    break;
                case "WorkList":
                case "Grid.Part Number":
                case "Grid.Unit Price":
                case "Grid.QTY":
                case "Grid.VAT":
                case "WorkDate":
                case "MotCompletedBy":
                case "Mechanic":
                    break;
                default: return;
            }
            _valuesChanged = true;
        }
        public ICommand DetailsValidCommand { get; set; }

        /// <summary>
        /// Does nothing; this command matters only through CanExecuteDetailsValid, which reports
        /// unsaved changes.
        /// </summary>
        public void ExecuteDetailsValid(object obj)
        { }
        public bool CanExecuteDetailsValid(object obj)
        {
            return _valuesChanged;
        }
        public ICommand ValidDataCommand { get; set; }
        public void ValidDataCommandExecute(object obj)
        {
            OpenInvoiceDocument();
        }
        public bool ValidDataCommandCanExecute(object obj)
        {
            // Passes false, so command requery checks never pop up the message box.
            return IsDetailsValid(false);
        }
        public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

        public ObservableCollection<WorkDetail> WorkList { get; private set; }
        public ObservableCollection<VehicleDetail> VehicleList { get; private set; }
        public string CustomerName
        {
            get { return GetValue<string>("CustomerName"); }
            set { SetValue<string>("CustomerName", value); }
        }
        public bool HasLoadedRecords { get; set; }
        public bool InvoiceNotPaid => !InvoicePaid;
        /// <summary>
        /// With no invoice loaded, InvoicePaid is false and InvoiceNotPaid is true.
        /// </summary>
        public bool InvoicePaid => _invoice?.InvoicePaid ?? false;

        public string InvoiceStatus
        {
            get { return GetValue<string>("InvoiceStatus"); }
            set { SetValue<string>("InvoiceStatus", value); }
        }
        public bool IsRegNumberEnabled
        {
            get { return GetValue<bool>("IsRegNumberEnabled"); }
            set { SetValue<bool>("IsRegNumberEnabled", value); }
        }

        public string Mechanic
        {
            get { return GetValue<string>("Mechanic"); }
            set { SetValue<string>("Mechanic", value); }
        }
        public string MotCompletedBy
        {
            get { return GetValue<string>("MotCompletedBy"); }
            set { SetValue<string>("MotCompletedBy", value); }
        }
        public VehicleDetail SelectedVehicle
        {
            get { return GetValue<VehicleDetail>("SelectedVehicle"); }
            set { SetValue<VehicleDetail>("SelectedVehicle", value); }
        }
        public DateTime WorkDate
        {
            get { return GetValue<DateTime>("WorkDate"); }
            set { SetValue<DateTime>("WorkDate", value); }
        }
        public string WorkNumber
        {
            get { return GetValue<string>("WorkNumber"); }
            set { SetValue<string>("WorkNumber", value); }
        }
        public void OpenInvoiceDocument()
        {
            // SaveWorkDetails validates with a visible message first, so the invoice window only
            // opens for stored, valid lines.
            if (!SaveWorkDetails())
                return;

            var dlg = new CreateInvoiceWin(WorkList.ToArray())
            {
                Owner = Application.Current.MainWindow
            };

            if (dlg?.ShowDialog() == true)
            {
                // Reloading picks up the invoice just created, so InvoiceStatus and the paid flags
                // refresh.
                UpdateWorkDetails();
            }
        }
        /// <summary>
        /// Stores every line with the job's header (number, vehicle, customer, date, names) once
        /// the details are valid.
        /// </summary>
        public bool SaveWorkDetails()
        {
            if (!IsDetailsValid())
                return false;

            var workDB = DatabaseFactory.Model<WorkDetails>();
            foreach (var work in WorkList)
            {
                work.WorkNumber = WorkNumber;
                // Validation has already rejected a null SelectedVehicle, because its null ID
                // never equals _vehicleId.
                work.VehicleID = SelectedVehicle.ID;
                work.VehicleRef = SelectedVehicle.VehicleRef;
                work.CarRegNumber = SelectedVehicle.RegNumber;
                // _customer is assumed loaded here; validation only checks CustomerName, which a
                // load sets from it.
                work.CustomerID = _customer.ID;
                work.CustomerRef = _customer.CustomerRef;
                work.CustomerName = _customer.ContactName;
                work.WorkDateTime = WorkDate;
                work.MOTCompletedBy = MotCompletedBy;
                work.Mechanic = Mechanic;
                // The value SetItem returns is written back as the line's ID, so a later save
                // updates the same record.
                work.ID = workDB.SetItem(work);
            }
            _valuesChanged = false;
            return true;
        }
        public void UpdateWorkDetails(int vehicleId, int customerId, string workNumber)
        {
            // The IDs and number must be stored before the load, which reads them.
            _vehicleId = vehicleId;
            _customerId = customerId;
            WorkNumber = workNumber;
            UpdateWorkDetails();
        }
        /// <summary>
        /// Loads the lines of WorkNumber (a new job gets the next number), the customer, the
        /// customer's vehicles and the job's invoice.
        /// </summary>
        private void UpdateWorkDetails()
        {
            HasLoadedRecords = false;
            var workDB = DatabaseFactory.Model<WorkDetails>();
            if (string.IsNullOrEmpty(WorkNumber))
                WorkNumber = workDB.NewWorkNumberRef();

            WorkList = new ObservableCollection<WorkDetail>(workDB.Data.Where(x => x.WorkNumber == WorkNumber));
            _customer = DatabaseFactory.Model<CustomerDetails>().Data.FirstOrDefault(x => x.ID == _customerId);
            CustomerName = _customer?.ContactName;
            VehicleList = new ObservableCollection<VehicleDetail>(DatabaseFactory.Model<VehicleDetails>().Data.Where(x => x.CustomerID == _customerId));
            // VehicleList has no change notification of its own, so it is raised here, before
            // SelectedVehicle is picked from it.
            NotifyPropertyChanged("VehicleList");
            // Setting this runs NotifyPropertyChanged; a match leaves _vehicleId as it is, and no
            // match gives null with _vehicleId still holding the requested ID.
            SelectedVehicle = VehicleList.FirstOrDefault(x => x.ID == _vehicleId);
            // A job with no stored lines yet can still be given another of the customer's vehicles.
            IsRegNumberEnabled = WorkList.Count == 0;

            var first = WorkList.FirstOrDefault();
            WorkDate = first?.WorkDateTime ?? DateTime.Now;
            Mechanic = first?.Mechanic;
            MotCompletedBy = first?.MOTCompletedBy;

            _invoice = DatabaseFactory.Model<CustomerInvoice>().Data.FirstOrDefault(x => x.WorkNumber == WorkNumber);
            // For example, invoice "INV9" unpaid shows "INV9 Due"; no invoice shows an empty
            // status.
            InvoiceStatus = _invoice == null ? string.Empty : _invoice.InvoiceNumber + (InvoicePaid ? " Paid" : " Due");
            NotifyPropertyChanged("WorkList");
            NotifyPropertyChanged("InvoicePaid");
            NotifyPropertyChanged("InvoiceNotPaid");
            HasLoadedRecords = true;
            // Must come last: setting SelectedVehicle, WorkDate, Mechanic, MotCompletedBy and
            // raising WorkList above all marked the details changed.
            _valuesChanged = false;
        }
        /// <summary>
        /// The headers name the "Grid." changes that mark the details changed.
        /// </summary>
        private void UpdateColumns()
        {
            ColumnCollection = new ObservableCollection<DataGridColumn>
            {
                NNDataGridColumn.TextColumn("Part Number", "PartNumber", 100),
                NNDataGridColumn.TextColumn("Description", "Description", 250),
                NNDataGridColumn.NumericColumn("QTY", "Qty", 50),
                NNDataGridColumn.NumericColumn("Unit Price", "UnitPrice", 70),
                NNDataGridColumn.NumericColumn("VAT", "VAT", 50),
                NNDataGridColumn.NumericColumn("Total", "Total", 70, true)
            };
        }
        private bool IsDetailsValid(bool showMsg = true)
        {
            // Every failed check adds its own line, joined by CRLF; validity is simply an empty
            // message.
            string message = string.Empty;
            if (WorkList == null || WorkList.Count < 1)
            {
                message = "No work details found";
            }
            if (string.IsNullOrEmpty(WorkNumber))
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Invalid Worknumber";
            }
            if (string.IsNullOrEmpty(CustomerName))
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Invalid Customer name";
            }
            // An MOT name is required only when some part number contains "mot" in any case, such
            // as "MOT-01".
            if (string.IsNullOrEmpty(MotCompletedBy) && WorkList?.Where(x => x.PartNumber.ToLower().Contains("mot")).Count() > 0)
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Require name of who completed MOT";
            }
            if (string.IsNullOrEmpty(Mechanic))
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Require Mechanic's name";
            }
            // Only years are compared: if the current year is Y, any date in year Y-5 or later
            // passes.
            if (WorkDate.Year < DateTime.Now.AddYears(-5).Year)
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Invalid date";
            }
            // Fails when no vehicle is selected or the selection differs from the job's vehicle
            // ID; otherwise the vehicle still needs a registration.
            if (SelectedVehicle?.ID != _vehicleId)
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Invalid Car reg number";
            }
            else
                if (string.IsNullOrEmpty(SelectedVehicle?.RegNumber))
            {
                message += (message.Length > 0 ? "\r\n" : "") + "Invalid Car reg number";
            }

            if (showMsg && !string.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, "Invalid Work details", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return string.IsNullOrEmpty(message);
        }
        /// <summary>
        /// Public route into the protected NotifyPropertyChanged, so names such as "Grid.QTY"
        /// raised from outside also mark the details changed.
        /// </summary>
        public void SetPropertyChanged(string info)
        {
            NotifyPropertyChanged(info);
        }
    }
}
