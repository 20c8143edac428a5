/*
 * Builds one CustomerItem per customer in a group and indexes every vehicle of those customers by
 * registration, so the screen can show, for each registration, which customers hold it. Each
 * CustomerItem takes its vehicles from the VehicleDetails model when it is built and reports
 * changes to its Remove, EnableRemove and MergeInTo flags through the shared Update callback. A
 * merge runs through CustomerItem.AddVehicle, which hands each CustomerVehicleItem to
 * ResetWorkDetails; that method rewrites the vehicle, its work records and its invoices to the new
 * owner and stores each one.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraRex.Model;
using DatabaseInterface;
using TallaRio;
using System;

namespace QuaraRex.ViewModels
{
    /// <summary>
    /// Customers in one duplicate group, plus an index of their vehicles by registration.
    /// </summary>
    public class CustomerList : List<CustomerItem>
    {
        #region Variables

        /// <summary>
        /// Keyed by registration; each list holds one entry per customer that has a vehicle with
        /// that registration. It is filled only in the constructor.
        /// </summary>
        public Dictionary<string, List<CustomerVehicleItem>> VehicleList { get; }
        #endregion Variables

        /// <summary>
        /// A customer that appears twice in customerList gets two items, and its vehicles are
        /// listed twice under each of their registrations.
        /// </summary>
        public CustomerList(IEnumerable<CustomerDetail> customerList, Action<CustomerItem> update)
        {
            this.VehicleList = new Dictionary<string, List<CustomerVehicleItem>>();

            foreach (var customer in customerList)
            {
                // Update is assigned after the CustomerItem constructor has run, so nothing set
                // inside that constructor reaches the callback.
                this.Add(new CustomerItem(customer) { Update = update});

                // Last() is the item just added; the entries built here wrap the same
                // VehicleDetail objects held in that item's VehicleDetails.
                foreach (var vd in this.Last().VehicleDetails)
                {
                    // Several customers can share one registration, so each key holds a list; a
                    // vehicle with no registration is listed under "", as its check box shows it.
                    if (!this.VehicleList.ContainsKey(vd.RegNumber ?? ""))
                        this.VehicleList.Add(vd.RegNumber ?? "", new List<CustomerVehicleItem>());

                    // Each entry loads the vehicle's work records as soon as it is created.
                    this.VehicleList[vd.RegNumber ?? ""].Add(new CustomerVehicleItem(customer, vd));
                }
            }
        }

        public bool CanCombineCustomers()
        {
            // Counts items that are either the merge target or ticked for removal, but not both;
            // merging needs at least two.
            var count = this.Count(x => (x.MergeInTo && !x.Remove) || (!x.MergeInTo && x.Remove));
            // A target and one ticked customer give a count of 2, so merging is allowed; a target
            // on its own gives 1, so it is not.
            return count > 1;
        }
    }

    /// <summary>
    /// One row of the duplicate screen, made of a customer record, its vehicles and the panel that
    /// shows them.
    /// </summary>
    public class CustomerItem : ViewModel
    {
        #region Variables
        /// <summary>
        /// Left null when the parameterless constructor is used; the flag setters then raise no
        /// callback.
        /// </summary>
        public Action<CustomerItem> Update;
        #endregion Variables

        public CustomerItem()
        {
        }

        public CustomerItem(CustomerDetail customer)
        {
            this.Customer = customer;
            // Every item starts as a possible merge target.
            this.EnableMergeInTo = true;

            var regNumbers = "";
            this.Panel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            // The panel begins with the customer reference followed by " : ", and a check box is
            // appended for each vehicle.
            this.Panel.Children.Add(new System.Windows.Controls.TextBlock { Text = this.Customer.CustomerRef + " : " });

            // Taken once, so moving the vehicles in a merge does not change the list being walked.
            this.VehicleDetails = DatabaseFactory.Model<VehicleDetails>().Data.Where(x => x.CustomerID == customer.ID).ToArray();
            foreach(var v in this.VehicleDetails)
            {
                // Each registration is followed by ", ", so "AB1, CD2, " for two vehicles.
                regNumbers += v.RegNumber + ", ";
                this.Panel.Children.Add(new System.Windows.Controls.CheckBox { Content = v.RegNumber == null ? "" : v.RegNumber, Margin = new System.Windows.Thickness(3, 0, 0, 0) });
            }
            // Ends with a trailing ", ", and is empty when the customer has no vehicles.
            this.RegNumber = regNumbers;
        }

        #region Bindings

        public IEnumerable<VehicleDetail> VehicleDetails { get; }
        public System.Windows.Controls.StackPanel Panel { get; }
        public CustomerDetail Customer { get; }

        public bool Remove
        {
            get { return this.GetValue<bool>(); }
            set
            {
                this.SetValue(value);
                this.Update?.Invoke(this);
            }
        }

        public bool EnableRemove
        {
            get { return this.GetValue<bool>(); }

            set
            {
                this.SetValue(value);
                this.Update?.Invoke(this);
            }
        }

        /// <summary>
        /// The callback runs only after both MergeInTo and EnableMergeInTo have been set, so it
        /// sees the two values as a matching pair.
        /// </summary>
        public bool MergeInTo
        {
            get { return this.GetValue<bool>(); }
            set
            {
                this.SetValue(value);
                // Setting MergeInTo always sets EnableMergeInTo to the opposite value.
                this.SetValue("EnableMergeInTo", !value);
                this.Update?.Invoke(this);
            }
        }

        /// <summary>
        /// Unlike the other flags, setting this one alone does not call Update.
        /// </summary>
        public bool EnableMergeInTo
        {
            get { return this.GetValue<bool>(); }
            set
            {
                this.SetValue(value);
            }
        }

        /// <summary>
        /// These read straight from Customer, so they show any later change made to that record.
        /// </summary>
        public int ID
        {
            get { return this.Customer.ID; }
        }

        public string CustomerRef
        {
            get { return this.Customer.CustomerRef; }
        }

        public string FirstName
        {
            get { return this.Customer.FirstName; }
        }

        public string Surname
        {
            get { return this.Customer.Surname; }
        }

        public string Telephone
        {
            get { return this.Customer.Telephone; }
        }

        public string Fax
        {
            get { return this.Customer.Fax; }
        }

        public string WorkPhone
        {
            get { return this.Customer.WorkPhone; }
        }

        public string Mobile
        {
            get { return this.Customer.Mobile; }
        }

        public string ContactName
        {
            get { return this.Customer.ContactName; }
        }

        public string RegNumber { get; }

        #endregion Bindings

        /// <summary>
        /// Moves each vehicle, with its work, to this customer.
        /// </summary>
        public void AddVehicle(IEnumerable<CustomerVehicleItem> items)
        {
            // ToArray collects every matching entry before any of them is moved; each move then
            // changes that entry's owner.
            foreach (var item in items.ToArray())
            {
                item.ResetWorkDetails(this.Customer, item.Vehicle);
            }
        }

        /// <summary>
        /// Removes only the customer record; its vehicles, work and invoices are left untouched
        /// here.
        /// </summary>
        public void DeleteCustomer()
        {
            DatabaseFactory.Model<CustomerDetails>().DeleteItem(this.ID);
        }

        /// <summary>
        /// id is a vehicle ID, not a customer ID.
        /// </summary>
        public void DeleteVehicle(int id)
        {
            DatabaseFactory.Model<VehicleDetails>().DeleteItem(id);
        }
    }

    public class CustomerVehicleItem : ViewModel
    {
        /// <summary>
        /// Replaced by ResetWorkDetails, so after a move CustomerId and CustomerName report the new
        /// owner.
        /// </summary>
        private CustomerDetail _customerItem;

        public CustomerVehicleItem()
        {
        }
        public CustomerVehicleItem(CustomerDetail customer, VehicleDetail vehicle)
        {
            this._customerItem = customer;
            this.Vehicle = vehicle;

            this.UpdateWorkDetails();
        }

        #region Bindings
        public int CustomerId { get { return this._customerItem.ID; } }

        public int VehicleId { get { return this.Vehicle.ID; } }

        public IEnumerable<WorkDetail> WorkDetails { get; private set; }

        public string WorkNumbers { get; private set; }

        public string CustomerName { get { return this._customerItem.ContactName; } }
        
        public string RegNumber { get { return this.Vehicle.RegNumber; } }

        public string MOTDate { get { return this.Vehicle.MOTdate; } }

        public VehicleDetail Vehicle { get; }

        #endregion Bindings

        private void UpdateWorkDetails()
        {
            // Work numbers are joined with a trailing ", ", and stay null when the vehicle has no
            // work records.
            this.WorkDetails = DatabaseFactory.Model<WorkDetails>().Data.Where(x => x.VehicleID == this.VehicleId);
            // WorkDetails is a deferred query keyed on the vehicle ID, so it still finds the same
            // records after the vehicle changes owner.
            foreach (var w in this.WorkDetails)
            {
                // Work numbers 12 and 15 give "12, 15, ".
                this.WorkNumbers += w.WorkNumber + ", ";
            }
        }

        /// <summary>
        /// Gives the vehicle, its work and its invoices to refCustomer and stores them.
        /// </summary>
        public void ResetWorkDetails(CustomerDetail refCustomer, VehicleDetail vehicle)
        {
            // The vehicle is stored first, then each work record, then each invoice found by
            // vehicle ID; invoices receive only the new customer ID.
            vehicle.CustomerID = refCustomer.ID;
            vehicle.CustomerRef = refCustomer.CustomerRef;
            DatabaseFactory.Model<VehicleDetails>().SetItem(vehicle);

            foreach (var work in this.WorkDetails.ToArray())
            {
                work.CustomerID = refCustomer.ID;
                work.CustomerRef = refCustomer.CustomerRef;
                work.CustomerName = refCustomer.ContactName;
                DatabaseFactory.Model<WorkDetails>().SetItem(work);
            }

            foreach (var invoice in DatabaseFactory.Model<CustomerInvoice>().Data.Where(x => x.VehicleID == vehicle.ID).ToArray())
            {
                invoice.CustomerID = refCustomer.ID;
                DatabaseFactory.Model<CustomerInvoice>().SetItem(invoice);
            }

            // WorkNumbers is not rebuilt, and it still lists the work moved with the vehicle.
            this._customerItem = refCustomer;
        }
    }
}
