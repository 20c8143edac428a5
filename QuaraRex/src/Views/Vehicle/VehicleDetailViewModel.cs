/*
 * Shows one vehicle in a window, with the vehicle's repair jobs listed below the editor.
 * UpdateView<T> takes a VehicleDetail or a vehicle reference string and passes the vehicle to the
 * child VehicleDetailCtrlModel. When the window loads, RefreshPage fills the make list and builds
 * the repair list. On each idle tick, Apply is enabled from the child's change check, and adding a
 * job is re-evaluated. Open is given to VehicleRepairList as the callback that edits one job in a
 * modal dialog.
 */
using QuaraRex.Views.Custormer;
using QuaraRex.Views.Vehicle.Control;
using QuaraRex.Views.VehicleRepair;
using QuaraRex.Views.VehicleRepair.Control;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.Views.Vehicle
{
    public class VehicleDetailViewModel
        : WindowViewModel
    {
        /// <summary>
        /// Stays null until the window loads with a vehicle; while it is null, adding a job is
        /// disabled.
        /// </summary>
        VehicleRepairList _vehicleRepairList = null;
        VehicleDetail _vehicle;

        public VehicleDetailViewModel()
        {
            VehicleDetailContext = new VehicleDetailCtrlModel();
            AddRepairDetailsCommand = new Command(AddRepairDetailsCommandExecute, AddRepairDetailsCommandCanExecute);
        }

        public Command AddRepairDetailsCommand { get; set; }

        bool AddRepairDetailsCommandCanExecute(object param)
        {
            // This check also sets WorkNumber to the number of the first job whose invoice is
            // unpaid.
            WorkNumber = _vehicleRepairList?.FirstOrDefault(x => !x.InvoicePaid)?.WorkNumber;

            // Adding a job is allowed only when no unpaid job exists; before the page has loaded,
            // or with no vehicle found, the list is null, so this returns false.
            return _vehicleRepairList != null && string.IsNullOrEmpty(WorkNumber);
        }

        void AddRepairDetailsCommandExecute(object param)
        {
            DialogResult = true;

            // The new job uses the child's schedule date and customer name. The collection is
            // rebuilt so the view picks up the changed list.
            _vehicleRepairList.AddWork(Scheduledate, VehicleDetailContext.CustomerName);

            VehicleRepairCollection = new ObservableCollection<VehicleRepairItem>(_vehicleRepairList);
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            // The base result is ignored; Apply is enabled only by ApplyData, which OnIdle sets.
            base.ApplyCanExecute(parameter);
            return ApplyData;
        }

        protected override void ApplyExecute(object parameter)
        {
            if (VehicleDetailContext == null)
                return;

            base.ApplyExecute(parameter);

            VehicleDetailContext.Apply();
            AddRepairDetailsCommand.RaiseCanExecute();

        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            if (VehicleDetailContext == null)
                return;

            base.OnIdle(sender, e);

            // True only when the child has a loaded vehicle whose required fields are filled and
            // some value differs from the saved one.
            ApplyData = VehicleDetailContext.VehicleDetailsChanged();

            ApplyCommand.RaiseCanExecute();
            AddRepairDetailsCommand.RaiseCanExecute();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            // Without a vehicle the page is not refreshed and the repair list stays null.
            if (_vehicle != null)
                RefreshPage(_vehicle);

        }


        public override void UpdateView<T>(T item)
        {
            VehicleDetail vehicle = item as VehicleDetail;
            // A string item is treated as a VehicleRef. No match gives null, which the child
            // treats as no vehicle.
            if(item is string)
                vehicle = DatabaseFactory.Model<VehicleDetails>().GetItems().FirstOrDefault(x=>x.VehicleRef == item.ToString());

            _vehicle = vehicle;

            // This runs before the window loads, so the child's database handles exist by the time
            // RefreshPage uses them.
            VehicleDetailContext.UpdateView<VehicleDetail>(_vehicle);
        }

        private void RefreshPage(VehicleDetail vehicle)
        {
            VehicleDetailContext.UpdateView();
            VehicleDetailContext.UpdateCarMakeItem(_vehicle);

             _vehicleRepairList = new VehicleRepairList(vehicle, this.Open);

            VehicleRepairCollection = new ObservableCollection<VehicleRepairItem>(_vehicleRepairList);
        }

        /// <summary>
        /// Opens the job in a modal dialog and copies the edited values back only when it returns
        /// true. After any result, a job whose dialog ends with no work number is removed from the
        /// list, and the collection is rebuilt.
        /// </summary>
        WorkDetail Open(VehicleRepairItem item)
        {
            var work = item.WorkItem;

            VehicleRepairDetails repairDetails = new VehicleRepairDetails();

            repairDetails.DataModel.UpdateView(work);

            repairDetails.Owner = Application.Current.MainWindow;

            var dlgResult = repairDetails.ShowDialog();

            if (dlgResult == true)
            {
                work.CustomerName = repairDetails.DataModel.CustomerName;
                work.CarRegNumber = repairDetails.DataModel.RegNumber;
                work.WorkNumber = repairDetails.DataModel.WorkNumber;
                work.WorkDateTime = repairDetails.DataModel.WorkDate;
                work.MOTCompletedBy = repairDetails.DataModel.MotCompletedBy;
                work.Mechanic = repairDetails.DataModel.Mechanic;

            }

            if (string.IsNullOrEmpty(repairDetails.DataModel.WorkNumber))
            {
                _vehicleRepairList.Remove(item);
                VehicleRepairCollection = new ObservableCollection<VehicleRepairItem>(_vehicleRepairList);
            }

            return work;
        }

        #region Properties

        public ObservableCollection<VehicleRepairItem> VehicleRepairCollection
        {
            get { return GetValue<ObservableCollection<VehicleRepairItem>>("VehicleRepairCollection"); }
            set { SetValue<ObservableCollection<VehicleRepairItem>>("VehicleRepairCollection", value); }
        }

        public VehicleDetailCtrlModel VehicleDetailContext
        {
            get { return GetValue<VehicleDetailCtrlModel>("VehicleDetailContext"); }
            set { SetValue<VehicleDetailCtrlModel>("VehicleDetailContext", value); }
        }

        /// <summary>
        /// Forwards to the child's schedule date; it raises no notification of its own.
        /// </summary>
        public DateTime Scheduledate
        {
            get { return VehicleDetailContext.ScheduledateTime; }
            set { VehicleDetailContext.ScheduledateTime = value; }
        }

        public DateTime CompletionDate
        {
            get { return GetValue<DateTime>("CompletionDate"); }
            set { SetValue<DateTime>("CompletionDate", value); }
        }

        public string Comment
        {
            get { return VehicleDetailContext.Comment; }
            set { VehicleDetailContext.Comment = value; }
        }

        /// <summary>
        /// A plain property, written by AddRepairDetailsCommandCanExecute each time the add-repair
        /// command is re-evaluated.
        /// </summary>
        public string WorkNumber { get; set; }

        #endregion
    }
}
