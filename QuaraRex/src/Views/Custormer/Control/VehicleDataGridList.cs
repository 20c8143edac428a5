/*
 * Builds the grid rows for one customer's vehicles from the vehicle store. Each row's open action
 * goes to Open in this list, which edits the vehicle in a modal dialog and then refreshes the row.
 * The remove action is supplied by the caller.
 */
namespace QuaraRex.Views.Custormer.Control
{
    using System;
    using System.Collections.Generic;
    
    using TallaRio;
    using QuaraRex.Model;
    using System.Windows;
    using QuaraRex.Views.Vehicle;
    using DatabaseInterface;

    public class VehicleDataGridList : List<VehicleDataGridItem>
    {
        private VehicleDetails _vehicleDB;
        private CustomerDetail _customerItem;

        public VehicleDataGridList( CustomerDetail customer, Action<VehicleDataGridItem> remove)
        {
            _customerItem = customer;

            _vehicleDB = DatabaseInterface.DatabaseFactory.Model<VehicleDetails>();
            ResetList(remove);
        }

        /// <summary>
        /// Clears and refills the rows from the store, so it can be called again after changes. It
        /// returns the list itself for chaining.
        /// </summary>
        public VehicleDataGridList ResetList(Action<VehicleDataGridItem> remove)
        {
            Clear();
            foreach (var item in _vehicleDB.GetCustomerVehicle(_customerItem))
            {
                Add(new VehicleDataGridItem(item)
                {
                    OpenItem = Open,
                    RemoveItem = remove
                });
            }
            return this;
        }

        public void Open(VehicleDataGridItem vehicle)
        {
            var vehicletView = new  Vehicle.VehicleDetailView();

            vehicletView.DataModel.UpdateView(vehicle.VehicleItem);
            vehicletView.Owner = App.MainForm;
            // Only a dialog closed with true updates the row, using the dialog's vehicle. A
            // cancelled or closed dialog leaves the row as it was.
            if ( vehicletView.ShowDialog() == true)
            {
                vehicle.Update(vehicletView.DataModel.VehicleDetailContext.NewVehicleDetail);
            }
        }
    }
}
