/*
 * Lists the jobs of one vehicle and opens any of them in the details window. The list is built
 * from the vehicle with Open as the callback for each row. Open shows the details window modally
 * and copies the edited fields back when it returns true. It drops the row if the job's work
 * number ended up empty, then rebuilds the bound collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using QuaraRex.Model;
using QuaraRex.Views.VehicleRepair.Control;
using TallaRio;

namespace QuaraRex.Views.VehicleRepair {
	public class VehicleRepairSummaryViewModel : WindowViewModel {
		private VehicleRepairList _vehicleRepairList;

		public VehicleRepairSummaryViewModel() {
		}

		public ObservableCollection<VehicleRepairItem> VehicleRepairCollection {
			get { return this.GetValue<ObservableCollection<VehicleRepairItem>>(); }
			set { this.SetValue(value); }
		}

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e) {
			base.OnWindowLoaded(sender, e);
		}

		#region View Methods
		/// <summary>
		/// A null or non-VehicleDetail item leaves the current list and collection as they were.
		/// </summary>
		public override void UpdateView<T>(T item) {
			if( !(item is VehicleDetail vehicleDetail) ) {
				return;
			}

			this._vehicleRepairList = new VehicleRepairList(vehicleDetail, this.Open);
			this.VehicleRepairCollection = new ObservableCollection<VehicleRepairItem>(this._vehicleRepairList);
		}
		#endregion

		/// <summary>
		/// The WorkDetail returned is the row's own object, updated in place. ShowDialog returns a
		/// nullable bool, so both false and null skip the copy.
		/// </summary>
		private WorkDetail Open( VehicleRepairItem item ) {
			WorkDetail workItem = item.WorkItem;
			VehicleRepairDetails vehicleRepairDetails = new VehicleRepairDetails();
			vehicleRepairDetails.DataModel.UpdateView(workItem);

			vehicleRepairDetails.Owner = Application.Current.MainWindow;

			if( vehicleRepairDetails.ShowDialog() == true ) {
				workItem.CustomerName = vehicleRepairDetails.DataModel.CustomerName;
				workItem.CarRegNumber = vehicleRepairDetails.DataModel.RegNumber;
				workItem.WorkNumber = vehicleRepairDetails.DataModel.WorkNumber;
				workItem.WorkDateTime = vehicleRepairDetails.DataModel.WorkDate;
				workItem.MOTCompletedBy = vehicleRepairDetails.DataModel.MotCompletedBy;
				workItem.Mechanic = vehicleRepairDetails.DataModel.Mechanic;
			}

			// This check runs whatever the dialog result was. Removing every invoice row in the
			// details window clears its work number, and that is what drops the job here.
			if( string.IsNullOrEmpty(vehicleRepairDetails.DataModel.WorkNumber) ) {
				this._vehicleRepairList.Remove(item);
				this.VehicleRepairCollection = new ObservableCollection<VehicleRepairItem>(this._vehicleRepairList);
			}

			return workItem;
		}
	}
}
