/*
 * Builds the list of repair jobs for one vehicle and the row view model shown for each.
 * VehicleRepairList reads all work lines for the vehicle, keeps one per work number, and wraps
 * each in a VehicleRepairItem that shares the list's Open callback. AddWork opens the repair
 * dialog for a new job and adds it on OK. Each item shows its job's number, date, car model,
 * summed total and paid state, and refreshes them after Open returns.
 */
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraRex.Views.VehicleRepair.Control
{
    public class VehicleRepairList : List<VehicleRepairItem>
    {
        private WorkDetails _workDetailDB;
        private VehicleDetail _vehicle;
        private Func<VehicleRepairItem, WorkDetail> _open;
        public VehicleRepairList(VehicleDetail vehicle, Func<VehicleRepairItem, WorkDetail> open)
        {
            _vehicle = vehicle;
            _open = open;
            _workDetailDB = DatabaseFactory.Model<WorkDetails>();
            // Keyed by work number so that a job with several lines gives one row; a later line
            // with the same number replaces an earlier one.
            Dictionary<string, WorkDetail> data = new Dictionary<string, WorkDetail>();
            WorkDetail[] workDetails = _workDetailDB.Data.Where(x => x.VehicleRef == vehicle.VehicleRef).ToArray();
            foreach (WorkDetail work in workDetails)
            {
                data[work.WorkNumber] = work;
            }
            foreach (WorkDetail work in data.Values)
            {
                Add(new VehicleRepairItem(work, _vehicle) {Open = open });
            }
        }

        /// <summary>
        /// The new job starts with the given date, contact name and this vehicle's references. On
        /// OK it is read again from the store by the work number the dialog returns; the return
        /// value tells whether a job was added.
        /// </summary>
        public bool AddWork(DateTime date, string contactName)
        {
            WorkDetail workDetail = new WorkDetail
            {
                WorkDateTime = date,
                CustomerRef = _vehicle.CustomerRef,
                CustomerName = contactName,
                VehicleRef = _vehicle.VehicleRef,
            };
            VehicleRepairDetails edit = new VehicleRepairDetails();
            edit.DataModel.UpdateView(workDetail);
            edit.Owner = System.Windows.Application.Current.MainWindow;
            if (edit.ShowDialog() == true)
            {
                workDetail = _workDetailDB.GetItem(edit.DataModel.WorkNumber);
                // Items added here open their invoice through the same callback as the listed ones.
                Add(new VehicleRepairItem(workDetail, _vehicle) { Open = _open });
                return true;
            }
            return false;
        }

    }
    public class VehicleRepairItem : ViewModel
    {
        /// <summary>
        /// Supplied by the list; it opens the job and returns its updated WorkDetail, or null to
        /// keep the current one.
        /// </summary>
        public Func<VehicleRepairItem, WorkDetail> Open;
        VehicleDetail _vehicle;
        /// <summary>
        /// The public constructor chains here so that the command always exists.
        /// </summary>
        private VehicleRepairItem()
        {
            OpenInvoiceCommand = new Command(OpenInvoiceCommandExecute);
        }
        public VehicleRepairItem(WorkDetail work, VehicleDetail vehicle) : this()
        {
            _vehicle = vehicle;
            WorkItem = work;
            UpdateView();
        }

        public Command OpenInvoiceCommand { get; set; }
        private void OpenInvoiceCommandExecute(object param)
        {
            // A null result, or no callback at all, keeps the current work item, and the row is
            // refreshed either way.
            WorkItem = Open?.Invoke(this) ?? WorkItem;
            UpdateView();
        }

        public override void UpdateView()
        {
            WorkNumber = WorkItem.WorkNumber;
            WorkNumber = WorkItem.WorkNumber;
            WorkDate = WorkItem.WorkDate;
            CarModel = _vehicle.CarModel;
            // The job's total is the sum of its lines' totals.
            SummaryTotal = WorkItem.SummaryTotal = DatabaseFactory.Model<WorkDetails>().Data.Where(x => x.WorkNumber == WorkItem.WorkNumber).Sum(x => x.Total);
            // The first invoice with this work number decides the paid flag; if there is none, the
            // job shows as unpaid.
            CustomerInvoiceItem invoice = DatabaseFactory.Model<CustomerInvoice>().Data.FirstOrDefault(x => x.WorkNumber == WorkItem.WorkNumber);
            InvoicePaid = invoice?.InvoicePaid ?? false;
        }

        public string WorkNumber { get { return Getstring("WorkNumber"); } set { SetValue("WorkNumber", value); } }
        public string WorkDate { get { return Getstring("WorkDate"); } set { SetValue("WorkDate", value); } }
        public string CarModel { get { return Getstring("CarModel"); } set { SetValue("CarModel", value); } }
        public double SummaryTotal { get { return GetValue<double>("SummaryTotal"); } set { SetValue("SummaryTotal", value); } }
        public bool InvoicePaid { get { return GetValue<bool>("InvoicePaid"); } set { SetValue("InvoicePaid", value); } }
        public WorkDetail WorkItem { get; private set; }
    }
}
