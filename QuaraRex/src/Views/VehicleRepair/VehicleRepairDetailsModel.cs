/*
 * Drives the job-details window. UpdateView<T> resets the models and the invoice list, then routes
 * a work number, WorkDetail or BookAppointment to Show, which fills the customer, vehicle and job
 * fields and reloads the rows for that work number. Adding an item builds a WorkDetail from the
 * form and appends it through VehicleInvoiceList, whose RefreshView callback updates the price
 * strings. OnIdle compares the form with WorkItem to drive Apply, and both Apply and ShowInvoice
 * save through SaveInvoice. VehicleInvoiceCollection is replaced with a fresh copy of the list
 * after each change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.Views.VehicleRepair.Control;
using TallaRio;

namespace QuaraRex.Views.VehicleRepair {
	public class VehicleRepairDetailsModel : WindowViewModel {
		private CustomerInvoiceItem _invoiceItem;
		private CustomerDetail _customerItem;
		private VehicleDetail _vehicleItem;
		/// <summary>
		/// This holds the totals and does the saving; VehicleInvoiceCollection is only a copy of it
		/// for binding.
		/// </summary>
		private VehicleInvoiceList _invoiceList;
		private CustomerDetails _customerDetails;
		private VehicleDetails _vehicleDetails;
		private WorkDetails _workDetails;
		private CustomerInvoice _customerInvoiceDetails;

		public VehicleRepairDetailsModel() {
			this.AddItemCommand = new Command(this.AddItemCommandExecute);
			this.ShowInvoiceCommand = new Command(this.ShowInvoiceCommandExecute, this.ShowInvoiceCommandCanExecute);
		}

		public Command AddItemCommand { get; set; }

		public ObservableCollection<VehicleInvoiceItem> VehicleInvoiceCollection {
			get { return this.GetValue<ObservableCollection<VehicleInvoiceItem>>(); }
			set { this.SetValue(value); }
		}

		public string CustomerName {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public bool InvoiceNotPaid {
			get { return this.GetValue<bool>(); }
			set { this.SetValue(value); }
		}

		public bool InvoicePaid {
			get { return this.GetValue<bool>(); }
			set { this.SetValue(value); }
		}

		public string InvoiceStatus {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public bool IsRegNumberEnabled {
			get { return this.GetValue<bool>(); }
			set { this.SetValue(value); }
		}

		public string Mechanic {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public string MotCompletedBy {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public DateTime WorkDate {
			get { return this.GetValue<DateTime>(); }
			set { this.SetValue(value); }
		}

		public string WorkNumber {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public string RegNumber {
			get { return this.GetValue<string>(); }
			set { this.SetValue(value); }
		}

		public string UnitPrice {
			get { return this.Getstring(); }
			set { this.SetValue(value); }
		}

		public string VAT {
			get { return this.Getstring(); }
			set { this.SetValue(value); }
		}

		public string Total {
			get { return this.Getstring(); }
			set { this.SetValue(value); }
		}

		/// <summary>
		/// This is the job being edited. It is null until Show or AddItemCommandExecute sets it,
		/// and SaveInvoice needs it to be set.
		/// </summary>
		public WorkDetail WorkItem { get; private set; }

		/// <summary>
		/// The work number is set before NewWorkDetail reads it, so the new row is stored under it.
		/// NewWorkDetail also reads _vehicleItem and _customerItem, so a customer and a vehicle
		/// must already have been shown.
		/// </summary>
		private void AddItemCommandExecute(object parameter) {
			if( string.IsNullOrEmpty(this.WorkNumber) ) {
				this.WorkNumber = this._workDetails.NewWorkNumberRef();
			}

			this.WorkItem = this._invoiceList.Add(this.NewWorkDetail, this.RemoveRow);
			this.DialogResult = true;
			this.VehicleInvoiceCollection = new ObservableCollection<VehicleInvoiceItem>(this._invoiceList);
		}

		public Command ShowInvoiceCommand { get; set; }

		/// <summary>
		/// The invoice can be shown only when the list has at least one row; OnIdle re-raises
		/// CanExecute so the button follows the row count.
		/// </summary>
		private bool ShowInvoiceCommandCanExecute(object parameter) => (this._invoiceList?.Count > 0);

		private void ShowInvoiceCommandExecute(object parameter) {
			this.OpenInvoiceDocument();
		}

		/// <summary>
		/// The base result is not used; whether Apply is available comes from ApplyData, which
		/// OnIdle sets.
		/// </summary>
		protected override bool ApplyCanExecute(object parameter) {
			base.ApplyCanExecute(parameter);
			return this.ApplyData;
		}

		protected override void ApplyExecute(object parameter) {
			base.ApplyExecute(parameter);
			this.SaveInvoice();
		}

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e) {
			base.OnWindowLoaded(sender, e);
		}

		/// <summary>
		/// Change detection runs by polling on idle, and it is skipped while no job is loaded.
		/// </summary>
		protected override void OnIdle(object sender, EventArgs e) {
			base.OnIdle(sender, e);

			if( this.WorkItem == null ) {
				return;
			}

			this.ApplyData = this.HasChanged(this.WorkItem);
			this.ShowInvoiceCommand.RaiseCanExecute();
		}

		/// <summary>
		/// This keeps InvoiceNotPaid and InvoiceStatus in step with InvoicePaid. It does nothing
		/// until UpdateView&lt;T&gt; has created _customerInvoiceDetails.
		/// </summary>
		protected override void NotifyPropertyChanged(string info) {
			base.NotifyPropertyChanged(info);

			if( this._customerInvoiceDetails == null ) {
				return;
			}

			switch( info ) {
			case "InvoicePaid":
				this.InvoiceNotPaid = !this.InvoicePaid;
				this.InvoiceStatus = this.InvoicePaid ? "Paid" : "Due";
				break;
			}
		}

		#region View Methods
		/// <summary>
		/// Resets all models and fields before loading, so the same window can be reused for a new
		/// job; item may be a work number string, a WorkDetail or a BookAppointment, and any other
		/// type, or a work number with no stored job, leaves the form blank.
		/// </summary>
		public override void UpdateView<T>( T item ) {
			this._customerDetails = DatabaseFactory.Model<CustomerDetails>();
			this._vehicleDetails = DatabaseFactory.Model<VehicleDetails>();
			this._workDetails = DatabaseFactory.Model<WorkDetails>();
			this._customerInvoiceDetails = DatabaseFactory.Model<CustomerInvoice>();
			// The list starts empty with its callback wired, so later RefreshView totals reach the
			// price fields. Show replaces it when a job is loaded.
			this._invoiceList = new VehicleInvoiceList() {
				UpdateView = this.UpdateView,
			};

			this.WorkDate = DateTime.Now;
			this.MotCompletedBy = string.Empty;
			this.Mechanic = string.Empty;
			this.WorkItem = null;

			// Cases match the simple name of the runtime type, so a subclass of WorkDetail or
			// BookAppointment matches no case. A null item throws here.
			switch( item.GetType().Name ) {
			case "String":
				string workNumber = item.ToString();
				this.Show(this._workDetails.Data.FirstOrDefault(x => x.WorkNumber == workNumber));
				break;
			case "WorkDetail":
				this.Show(item as WorkDetail);
				break;
			case "BookAppointment":
				this.Show(item as BookAppointment);
				break;
			}
		}

		/// <summary>
		/// Rows are reloaded from the store for WorkItem's work number. The constructor fires no
		/// callback, so the totals are pushed explicitly afterwards, along with the paid state.
		/// </summary>
		public override void UpdateView() {
			this._invoiceList = new VehicleInvoiceList(this.WorkItem.WorkNumber, this.RemoveRow) {
				UpdateView = this.UpdateView,
			};
			this.VehicleInvoiceCollection = new ObservableCollection<VehicleInvoiceItem>(this._invoiceList);

			this.UpdateView(this._invoiceList);
			this.ShowInvoiceStatus(this.WorkNumber);
		}

		/// <summary>
		/// "0.##" gives at most two decimals and drops trailing zeros, so 36.50 shows as 36.5 and
		/// 36.00 as 36.
		/// </summary>
		public void UpdateView(VehicleInvoiceList invoiceList) {
			this.UnitPrice = this._invoiceList.TotalUnitPrice.ToString("0.##");
			this.VAT = this._invoiceList.VATValue.ToString("0.##");
			this.Total = this._invoiceList.Total.ToString("0.##");
		}
		#endregion

		/// <summary>
		/// A new object is built on each read, and a null MOT name or mechanic becomes an empty
		/// string.
		/// </summary>
		private WorkDetail NewWorkDetail => new WorkDetail() {
			WorkNumber = this.WorkNumber,
			VehicleID = this._vehicleItem.ID,
			CustomerID = this._customerItem.ID,
			VehicleRef = this._vehicleItem.VehicleRef,
			CustomerRef = this._customerItem.CustomerRef,
			CustomerName = this.CustomerName,
			MOTCompletedBy = this.MotCompletedBy ?? string.Empty,
			Mechanic = this.Mechanic ?? string.Empty,
			WorkDateTime = this.WorkDate,
			CarRegNumber = this.RegNumber,
		};

		/// <summary>
		/// The result is true if any row changed or any form field differs from the stored job. The
		/// dates must match exactly, including the time.
		/// </summary>
		private bool HasChanged(WorkDetail workItem) {
			if( workItem == null ) {
				return false;
			}

			return this._invoiceList.HasChanged 
				|| this.CustomerName != workItem.CustomerName
				|| this.RegNumber != workItem.CarRegNumber
				|| this.WorkNumber != workItem.WorkNumber
				|| this.WorkDate != workItem.WorkDateTime
				|| this.MotCompletedBy != workItem.MOTCompletedBy
				|| this.Mechanic != workItem.Mechanic;
		}

		/// <summary>
		/// Nothing opens when the save reports no rows. After the dialog closes, the paid state is
		/// read again from the invoice records.
		/// </summary>
		private void OpenInvoiceDocument() {
			if( !this.SaveInvoice() ) {
				return;
			}

			VehicleRepairInvoiceView invoiceView = new VehicleRepairInvoiceView();
			invoiceView.DataModel.UpdateView(this.WorkItem);

			invoiceView.Owner = Application.Current.MainWindow;

			invoiceView.ShowDialog();

			this.ShowInvoiceStatus(this.WorkNumber);
		}

		/// <summary>
		/// The first Remove call is this list's overload, which deletes the stored record. The
		/// second is List.Remove, which drops the row. RefreshView then totals the remaining rows.
		/// Once the last row is gone the work number is cleared, and the summary window checks for
		/// that.
		/// </summary>
		private void RemoveRow( VehicleInvoiceItem item ) {
			this.DialogResult = true;
			this._invoiceList.Remove(item.WorkItem);
			this._invoiceList.Remove(item);
			this._invoiceList.RefreshView(item);

			if( this._invoiceList.Count < 1 ) {
				this.WorkNumber = string.Empty;
			}

			this.VehicleInvoiceCollection = new ObservableCollection<VehicleInvoiceItem>(this._invoiceList);
		}

		/// <summary>
		/// Form fields are copied into WorkItem first because Save stamps every row with WorkItem's
		/// work number and builds each row from it.
		/// </summary>
		private bool SaveInvoice() {
			this.WorkItem.CustomerName = this.CustomerName;
			this.WorkItem.CarRegNumber = this.RegNumber;
			this.WorkItem.WorkNumber = this.WorkNumber;
			this.WorkItem.WorkDateTime = this.WorkDate;
			this.WorkItem.MOTCompletedBy = this.MotCompletedBy ?? string.Empty;
			this.WorkItem.Mechanic = this.Mechanic ?? string.Empty;

			return this._invoiceList.Save(this.WorkItem);
		}

		/// <summary>
		/// The looked-up customer name and registration are written into the job, so HasChanged
		/// does not flag them straight away. A year below 100, such as DateTime.MinValue, counts as
		/// no date and is replaced by now. WorkItem is set before UpdateView() because UpdateView()
		/// reads its work number.
		/// </summary>
		private void Show( WorkDetail workItem ) {
			if( workItem == null ) {
				return;
			}

			this.ShowCustomerDetails(workItem.CustomerRef);
			this.ShowVehicleDetails(workItem.VehicleRef);

			workItem.CustomerName = this.CustomerName;
			workItem.CarRegNumber = this.RegNumber;

			this.WorkNumber = workItem.WorkNumber;
			if( workItem.WorkDateTime.Date.Year < 100 ) {
				workItem.WorkDateTime = DateTime.Now;
			}
			this.WorkDate = workItem.WorkDateTime;
			this.MotCompletedBy = workItem.MOTCompletedBy;
			this.Mechanic = workItem.Mechanic;

			this.WorkItem = workItem;
			this.UpdateView();
		}

		/// <summary>
		/// An existing job gets the full Show. Otherwise only the customer, vehicle and paid state
		/// are filled in, and WorkItem stays null until an item is added.
		/// </summary>
		private void Show( BookAppointment appointment ) {
			this.WorkNumber = appointment.WorkNumber;
			this.WorkItem = this._workDetails.Data.FirstOrDefault(x => x.WorkNumber == this.WorkNumber);

			if( this.WorkItem != null ) {
				this.Show(this.WorkItem);
				return;
			}

			this.ShowCustomerDetails(appointment.CustomerRef);
			this.ShowVehicleDetails(appointment.VehicleRef);
			this.ShowInvoiceStatus(appointment.WorkNumber);
		}

		/// <summary>
		/// The reference must match a stored customer, because the result of FirstOrDefault is
		/// dereferenced.
		/// </summary>
		private void ShowCustomerDetails( string customerRef ) {
			this._customerItem = this._customerDetails.Data.FirstOrDefault(x => x.CustomerRef == customerRef);
			this.CustomerName = this._customerItem.ContactName;
		}

		private void ShowVehicleDetails( string vehicleRef ) {
			this._vehicleItem = this._vehicleDetails.Data.FirstOrDefault(x => x.VehicleRef == vehicleRef);
			this.RegNumber = this._vehicleItem.RegNumber;
		}

		/// <summary>
		/// A work number with no invoice record shows as unpaid.
		/// </summary>
		private void ShowInvoiceStatus( string workNumber ) {
			this._invoiceItem = this._customerInvoiceDetails.Data.FirstOrDefault(x => x.WorkNumber == workNumber);
			this.InvoicePaid = this._invoiceItem?.InvoicePaid ?? false;
		}
	}
}
