/*
 * Wraps one stored vehicle as an editable row, pairing it with its owner from a supplied customer
 * list and with a work summary built from the supplied work lines. Edits to the registration or
 * the owner set HasChanged. UpadateVehicle writes the vehicle back through the database model and
 * clears the flag. The two Show methods open modal dialogs owned by App.MainForm for the owner or
 * the vehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraRex.Model;
using System.Windows;

namespace QuaraRex.ViewModels
{
    public class VehicleItem
    {
        private VehicleDetail _vehicle;
        private CustomerDetail _customer;
        private IEnumerable<CustomerDetail> _customers;
        private VehicleDetailViewModel.WorkSummary _workList;

        public VehicleItem(IEnumerable<CustomerDetail> customers, VehicleDetail vehicle, IEnumerable<WorkDetail> workDetails)
        {
            _customers = customers;
            _vehicle = vehicle;
            // The owner is null when no customer matches the vehicle's CustomerID, and GetName
            // then shows "UnKnown".
            _customer = customers.FirstOrDefault(c => c.ID == vehicle.CustomerID);
            _workList = new VehicleDetailViewModel.WorkSummary(workDetails, vehicle.CarModel, vehicle.CustomerID, vehicle.ID);
            // ContainsWork is fixed here from the summary's WorkList length and is not recomputed
            // later.
            ContainsWork = _workList.WorkList.Length > 0;
            HasChanged = false;
        }
        public int VehicleID
        {
            get { return _vehicle.ID; }
        }
        public bool HasChanged { get; private set; }
        public bool ContainsWork { get; set; }
        public string OwnerDetails
        {
            get
            {
                return GetName(_customer);
            }
            set
            {
                // The ID is read from the text before the first comma, the form GetName writes:
                // "12, Jo\r\n..." gives "12". Text that does not parse, such as "UnKnown...", or
                // an ID of zero or less is ignored.
                string[] vals = value.Split(',');
                int id = -1;
                if (int.TryParse(vals[0], out id))
                {
                    if (id > 0)
                    {
                        // HasChanged is worked out before the lookup, so an ID with no matching
                        // customer still counts as a change and sets the owner to null; the same
                        // owner keeps an earlier change, such as a new registration.
                        HasChanged |= (_customer == null || _customer.ID != id);
                        _customer = _customers.FirstOrDefault(c => c.ID == id);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the ID, a comma and the contact name, then address, postcode and mobile on
        /// separate lines, skipping empty parts, and always ends with a dashed line. For ID 7, name
        /// "Ann" and no other fields it gives "7, Ann", then the dashes.
        /// </summary>
        public static string GetName(CustomerDetail customer)
        {
            string name = "UnKnown";
            if (customer != null)
            {
                name = string.Format("{0}", customer.ID);
                if (!string.IsNullOrEmpty(customer.ContactName))
                    name += ", " + customer.ContactName;

                if (!string.IsNullOrEmpty(customer.Address))
                    name += "\r\n" + customer.Address;

                if (!string.IsNullOrEmpty(customer.PostCode))
                    name += "\r\n" + customer.PostCode;

                if (!string.IsNullOrEmpty(customer.Mobile))
                    name += "\r\n" + customer.Mobile;
            }
            return name += "\r\n----------------------------------------";
        }
        public string CarMake
        {
            get { return _vehicle.CarMake; }
        }
        public string CarModel
        {
            get { return _vehicle.CarModel; }
        }
        public string RegNumber
        {
            get { return GetRegNumber(_vehicle.RegNumber); }
            set
            {
                // Both sides are normalised, so typing "ab 12 cd" over "AB12CD" is no change and
                // leaves HasChanged alone.
                if (RegNumber == GetRegNumber(value)) return;
                _vehicle.RegNumber = GetRegNumber(value);
                HasChanged = true;
            }
        }
        private string GetRegNumber(string reg)
        {
            // Upper-cases, trims and removes every space, so "ab 12 cd " becomes "AB12CD"; null
            // becomes an empty string.
            return reg?.ToUpper().Trim().ToUpper().Replace(" ", "") ?? string.Empty;
        }
        /// <summary>
        /// Stores the registration and the chosen owner; an owner that was not found leaves the
        /// vehicle's owner as it was.
        /// </summary>
        public void UpadateVehicle()
        {
            if (_customer != null)
            {
                _vehicle.CustomerID = _customer.ID;
                _vehicle.CustomerRef = _customer.CustomerRef;
            }
            DatabaseInterface.DatabaseFactory.Model<VehicleDetails>().SetItem(_vehicle);
            // Cleared only after SetItem returns, so a throwing save leaves the row marked as
            // changed.
            HasChanged = false;
        }
        public void ShowCustomerDetails()
        {
            if (_customer == null)
            {
                MessageBox.Show("Customer details not found", "Customer details", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var dlg = new Views.CustomerDetailsDlg(_customer)
            {
                Owner = App.MainForm
            };
            dlg.ShowDialog();
        }
        public void ShowVehicleDetails()
        {
            // The dialog uses the stored CustomerID, which still holds the old owner until
            // UpadateVehicle has run.
            var dlg = new Views.VehicleDetailDlg(_vehicle.CustomerID, VehicleID)
            {
                Owner = App.MainForm
            };
            dlg.ShowDialog();
        }
    }
}
