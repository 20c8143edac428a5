/*
 * Builds the list of work jobs shown on the invoice tab, one entry per work number. By default,
 * jobs with a paid invoice are hidden; turning IsShowAll on rebuilds the list with them included.
 * Each entry gets RefreshList so it can drop itself once paid while paid jobs are hidden.
 */
namespace QuaraRex.Views.ScheduleAppointment.Controls
{
    using Model;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TallaRio;

	public class CustomerInvoiceCtrlModel : ViewModel
	{
        private List<WorkInProgressItem> _progressItems;
        private IEnumerable<CustomerDetail> _customerDetails;
        private IEnumerable<WorkDetail> _workDetails;
        private IEnumerable<CustomerInvoiceItem> _invoiceDetails;

		public CustomerInvoiceCtrlModel()
		{
		}

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            switch (info)
            {
                case nameof(IsShowAll):
                    UpdateView();
                    break;
            }
        }

        public override void UpdateView()
        {
            _customerDetails = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>().Data;
            _workDetails = DatabaseInterface.DatabaseFactory.Model<WorkDetails>().Data;
            _invoiceDetails = DatabaseInterface.DatabaseFactory.Model<CustomerInvoice>().Data;
            _progressItems = new List<WorkInProgressItem>();
            // DistinctBy keeps one work row per work number, visited in descending work-number
            // order.
            foreach (var workItem in _workDetails.DistinctBy(x => x.WorkNumber).OrderByDescending(x => x.WorkNumber))
            {
                var invoice = _invoiceDetails.FirstOrDefault(x => x.WorkNumber == workItem.WorkNumber);
                if (!IsShowAll && (invoice?.InvoicePaid ?? false))
                {
                    continue;
                }

                // The customer matches by stored ref or by the ref built from the work row's
                // customer ID; a job with no match or with an empty contact name is left out.
                var customer = _customerDetails.FirstOrDefault(x =>
                    x.CustomerRef == workItem.CustomerRef ||
                    x.CustomerRef == CustomerDetails.CustomerRef(workItem.CustomerID));
                if (!string.IsNullOrEmpty(customer?.ContactName))
                {
                    _progressItems.Add(
                        new WorkInProgressItem(workItem)
                        {
                            RefreshList = RefreshList,
                        });
                }
            }

            // A new collection is assigned rather than edited, so one property change refreshes
            // the bound list.
            WorkInProgress = new ObservableCollection<WorkInProgressItem>(_progressItems);
        }

        /// <summary>
        /// _progressItems holds exactly the entries on screen, so removing the paid item from it
        /// and rebuilding keeps the two in step; with IsShowAll on, or for an unpaid item, nothing
        /// changes.
        /// </summary>
        private void RefreshList(WorkInProgressItem item)
        {
            if (IsShowAll || !item.InvoicePaid)
            {
                return;
            }

            _progressItems.Remove(item);
            WorkInProgress = new ObservableCollection<WorkInProgressItem>(_progressItems);
        }

        public ObservableCollection<WorkInProgressItem> WorkInProgress
        {
            get => GetValue<ObservableCollection<WorkInProgressItem>>();
            set => SetValue(value);
		}

		public bool IsShowAll
		{
			get => GetValue<bool>();
            set => SetValue(value);
        }
    }
}
