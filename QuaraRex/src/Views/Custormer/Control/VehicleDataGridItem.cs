/*
 * Wraps one vehicle record as a grid row showing its registration, make and model. Its open and
 * remove commands hand the row to delegates that the owner assigns. Removing asks for
 * confirmation, unlinks and saves the vehicle, and only then calls the remove delegate.
 */
namespace QuaraRex.Views.Custormer.Control
{
    using TallaRio;
    using QuaraRex.Model;
    using System;

    public class VehicleDataGridItem : ViewModel
    {
        /// <summary>
        /// Both delegates are assigned by the owning list after construction, and the commands call
        /// them directly.
        /// </summary>
        public Action<VehicleDataGridItem> OpenItem;
        public Action<VehicleDataGridItem> RemoveItem;

        public VehicleDataGridItem()
        {
            OpenCommand = new Command(OpenCommandExecute);
            RemoveCommand = new Command(RemoveCommandExecute);
        }
        public VehicleDataGridItem(VehicleDetail vehicle)
            : this()
        {
            Update(vehicle);
        }

        public void Update(VehicleDetail vehicle)
        {
            // Called again after the vehicle is edited, so the row's shown fields follow the new
            // record.
            VehicleItem = vehicle;
            RegNumber = VehicleItem.RegNumber;
            CarMake = VehicleItem.CarMake;
            CarModel = VehicleItem.CarModel;
        }

        public Command OpenCommand { get; set; }
        private void OpenCommandExecute(object param)
        {
            OpenItem(this);
        }

        public Command RemoveCommand { get; set; }
        private void RemoveCommandExecute(object param)
        {
            if (System.Windows.MessageBox.Show("Do you want to remove vehicle " + RegNumber + " ?", "Remove vehicle " + RegNumber + " ", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
            {
                // Removing only unlinks the vehicle from the customer by clearing its reference
                // and customer ID; the vehicle record stays and is saved.
                VehicleItem.CustomerRef = string.Empty;
                VehicleItem.CustomerID = -1;
                DatabaseInterface.DatabaseFactory.Model<VehicleDetails>().SetItem(VehicleItem);

                // Runs only after a Yes answer and the save, and passes this row to the owner's
                // delegate.
                RemoveItem(this);
            }
        }

        public string RegNumber { get { return Getstring(); } set { SetValue(value); } }
        public string CarMake { get { return Getstring(); } set { SetValue(value); } }
        public string CarModel { get { return Getstring(); } set { SetValue(value); } }

        public VehicleDetail VehicleItem { get; private set; }
    }
}
