/*
 * Wraps one WorkDetail as a row for a work-in-progress list, copying its date, work number,
 * registration, invoice and customer name into bindable properties. These values are resolved by
 * searching the vehicle, invoice and customer database models by reference or work number. The
 * command opens the repair details window for the item and refreshes the row from that window. It
 * then calls RefreshList so the owner can react.
 */
using System.Linq;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.Views.ScheduleAppointment.Controls
{
    public class WorkInProgressItem : ViewModel
    {
        public WorkInProgressItem()
        {
            OpenInvoiceCommand = new Command(OpenInvoiceCommandExecute);
        }

        public WorkInProgressItem(WorkDetail workItem)
            : this()
        {
            // WorkItem is get-only, so it is assigned here, and the same object is passed to
            // SetWorkItem.
            SetWorkItem(WorkItem = workItem);
        }

        public Command OpenInvoiceCommand { get; set; }

        /// <summary>
        /// Opens the repair details of the work item
        /// </summary>
        /// <param name="param">null</param>
        private void OpenInvoiceCommandExecute(object param)
        {
            VehicleRepair.VehicleRepairDetails invoiceViewDisplay = new VehicleRepair.VehicleRepairDetails();
            invoiceViewDisplay.Owner = System.Windows.Application.Current.MainWindow;
            invoiceViewDisplay.DataModel.UpdateView(WorkItem);
            if (invoiceViewDisplay.ShowDialog() == true)
            {
                // WorkItem itself stays the original object; only the displayed fields are taken
                // from the dialog's work item.
                SetWorkItem(invoiceViewDisplay.DataModel.WorkItem);
            }
            // The paid flag is taken from the window whether or not the dialog returned true.
            InvoicePaid = invoiceViewDisplay.DataModel.InvoicePaid;

            RefreshList?.Invoke(this);
        }

        /// <summary>
        /// Sets the work item details in the local properties
        /// </summary>
        /// <param name="workItem">the work details</param>
        private void SetWorkItem(WorkDetail workItem)
        {
            // ToLongDateString formats the date with the current culture's long date pattern.
            WorkDate = workItem.WorkDateTime.ToLongDateString();
            WorkNumber = workItem.WorkNumber;
            // A missing registration is looked up from the vehicle whose VehicleRef matches and
            // written back onto the work item; with no match it becomes an empty string.
            if (string.IsNullOrEmpty(workItem.CarRegNumber))
            {
                workItem.CarRegNumber = DatabaseInterface.DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == workItem.VehicleRef)?.RegNumber ?? string.Empty;
            }

            CarRegNumber = workItem.CarRegNumber;
            // The first invoice with the same work number supplies the number and paid flag; with
            // none, InvoiceNumber is null and InvoicePaid false.
            var invoiceItem = DatabaseInterface.DatabaseFactory.Model<CustomerInvoice>().Data.FirstOrDefault(x => x.WorkNumber == workItem.WorkNumber);
            InvoiceNumber = invoiceItem?.InvoiceNumber;
            InvoicePaid = invoiceItem?.InvoicePaid ?? false;
            var customer = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>().Data.FirstOrDefault(x => x.CustomerRef == workItem.CustomerRef);
            CustomerName = customer?.ContactName;
        }

        /// <summary>
        /// Set by the owner of the row and invoked after the repair window closes; a null value is
        /// skipped.
        /// </summary>
        public System.Action<WorkInProgressItem> RefreshList { get; set; }

        public string WorkNumber
        {
            get => Getstring("WorkNumber");
            set => SetValue("WorkNumber", value);
        }

        public string InvoiceNumber
        {
            get => Getstring("InvoiceNumber");
            set => SetValue("InvoiceNumber", value);
        }

        public string CustomerName
        {
            get => Getstring("CustomerName");
            set => SetValue("CustomerName", value);
        }

        public string CarRegNumber
        {
            get => Getstring("CarRegNumber");
            set => SetValue("CarRegNumber", value);
        }

        public string WorkDate
        {
            get => Getstring("WorkDate");
            set => SetValue("WorkDate", value);
        }

        public bool InvoicePaid
        {
            get => GetValue<bool>("InvoicePaid");
            set => SetValue("InvoicePaid", value);
        }

        public WorkDetail WorkItem { get; }
    }
}
