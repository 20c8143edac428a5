/*
 * Edits one customer record in a window. UpdateView copies a CustomerDetail into bindable
 * properties, and NotifyPropertyChanged writes each edited property back into that same detail
 * object. Edits set _hasChanged, and on each idle tick OnIdle checks the required fields and
 * allows applying only for a changed, valid record. SaveCustomerDetails stores the detail, giving
 * a new customer a reference and taking the stored ID. That ID drives which vehicles are loaded
 * from the vehicle table and whether the remove button shows, and the vehicle dialog can reload
 * that list or switch the view to another owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DatabaseInterface;
using QuaraRex.CustomDataGrid;
using QuaraRex.Helper;
using QuaraRex.Model;
using QuaraRex.Views;
using TallaRio;

namespace QuaraRex.ViewModels
{
    public class CustomerDetailsViewModel : WindowViewModel
    {
        /// <summary>
        /// The detail object being edited; the field properties below are copied from it and
        /// written back into it, and SaveCustomerDetails stores it as it stands.
        /// </summary>
        private CustomerDetail _custonerItem;
        /// <summary>
        /// Set by the first edit of a customer field and cleared only by UpdateView and
        /// SaveCustomerDetails.
        /// </summary>
        private bool _hasChanged;

        public CustomerDetailsViewModel()
        {
            this.DetailsValidCommand = new DelegateCommand(this.ExecuteDetailsValid, this.CanExecuteDetailsValid);
            this.FindCustomerCommand = new DelegateCommand(this.ExecuteFindCustomer);

            // Builds the grid columns and loads the vehicle list. ID has not been set from a
            // customer yet, so a list loaded here holds no vehicles unless ID is already above 0.
            this.UpdateColumns();
        }

        public CustomerDetailsViewModel(CustomerDetail cust)
            : this()
        {
            // Because of : this(), the commands and columns exist before the fields are filled and
            // the vehicles for this customer are loaded.
            this.UpdateView(cust);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            // Firstname, Surname, the telephone numbers other than Mobile, and E_Mail may stay
            // empty; the other five strings must all be non-empty.
            this.IsCustomerDetailsValid = !string.IsNullOrEmpty(this.CustomerRef) && !string.IsNullOrEmpty(this.Address) && !string.IsNullOrEmpty(this.PostCode) && !string.IsNullOrEmpty(this.Mobile) && !string.IsNullOrEmpty(this.ContactName);
            this.ApplyValues = this._hasChanged && this.IsCustomerDetailsValid;
            // The remove button shows only for a stored customer (ID 1 or more) with no vehicles.
            // For example, ID 7 with two vehicles hides it, and so does ID 0 with none.
            this.ShowRemoveBTN = this.VehicleList.Count > 0 || this.ID < 1 ? Visibility.Hidden : Visibility.Visible;
            // Cleared here so that the next notification after this tick can again reach the
            // _hasChanged check in NotifyPropertyChanged.
            this.HasPropertyChanged = false;
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            if (info != null)
            {
                switch (info)
                {
                    // The three values that OnIdle sets return early, so OnIdle's own updates
                    // neither mark the record as changed nor set HasPropertyChanged.
                    case "ApplyValues":
                        return;

                    case "IsCustomerDetailsValid":
                        return;

                    case "ShowRemoveBTN":
                        return;

                    case "Firstname":
                        this._custonerItem.FirstName = this.Firstname;
                        break;

                    case "Surname":
                        this._custonerItem.Surname = this.Surname;
                        break;

                    case "Address":
                        this._custonerItem.Address = this.Address;
                        break;

                    case "PostCode":
                        this._custonerItem.PostCode = this.PostCode;
                        break;

                    case "Telephone":
                        this._custonerItem.Telephone = this.Telephone;
                        break;

                    case "Fax":
                        this._custonerItem.Fax = this.Fax;
                        break;

                    case "WorkPhone":
                        this._custonerItem.WorkPhone = this.WorkPhone;
                        break;

                    case "Mobile":
                        this._custonerItem.Mobile = this.Mobile;
                        break;

                    case "ContactName":
                        this._custonerItem.ContactName = this.ContactName;
                        break;

                    case "E_Mail":
                        this._custonerItem.E_Mail = this.E_Mail;
                        break;

                    // The view property SendEmail maps onto the detail's SendEMail.
                    case "SendEmail":
                        this._custonerItem.SendEMail = this.SendEmail;
                        break;

                    case "SendSMS":
                        this._custonerItem.SendSMS = this.SendSMS;
                        break;

                    case "SendLetter":
                        this._custonerItem.SendLetter = this.SendLetter;
                        break;
                }
            }

            // Once any notification has set HasPropertyChanged, later ones return here until
            // OnIdle clears it, so only the first one since the last idle tick can set
            // _hasChanged.
            if (this.HasPropertyChanged)
            {
                return;
            }

            if (!this._hasChanged)
            {
                // Only the thirteen fields mirrored above count as edits; CustomerRef, ID and the
                // list properties never set the flag.
                this._hasChanged = "Firstname" == info || "Surname" == info || "Address" == info || "PostCode" == info || "Telephone" == info || "Fax" == info || "WorkPhone" == info || "Mobile" == info || "ContactName" == info || "E_Mail" == info || "SendEmail" == info || "SendSMS" == info || "SendLetter" == info;
            }

            this.HasPropertyChanged = true;
        }

        #region Delegate Commands

        public ICommand DetailsValidCommand { get; set; }

        public void ExecuteDetailsValid(object obj)
        {
        }

        public bool CanExecuteDetailsValid(object obj)
        {
            // Enables the command only when OnIdle last found the record both changed and valid.
            return this.ApplyValues;
        }

        public ICommand FindCustomerCommand { get; set; }

        public void ExecuteFindCustomer(object obj)
        {
            // Opens the customer list as a modal dialog over the main window; its result is not
            // used here.
            var view = new CustormerListViewWin { Owner = App.MainForm };
            view.ShowDialog();
        }

        #endregion

        public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }

        public ObservableCollection<object> VehicleList { get; private set; }

        public bool HasLoadedRecords
        {
            get { return this.GetValue<bool>(); }
            set { this.SetValue(value); }
        }

        public bool IsCustomerDetailsValid
        {
            get { return this.GetValue<bool>(); }
            set { this.SetValue(value); }
        }

        public bool ApplyValues
        {
            get
            {
                return this.GetValue<bool>();
            }

            set
            {
                this.SetValue(value);
            }
        }

        public Visibility ShowRemoveBTN
        {
            get { return this.GetValue<Visibility>(); }
            set { this.SetValue(value); }
        }

        private void UpdateView(CustomerDetail cust)
        {
            // A null argument starts a new, empty customer, and cust is pointed at that object so
            // the copies below read from it.
            this._custonerItem = cust ?? new CustomerDetail();
            cust = this._custonerItem;
            this.ID = cust.ID;
            this.CustomerRef = cust.CustomerRef;
            this.Firstname = cust.FirstName;
            this.Surname = cust.Surname;
            this.Address = cust.Address;
            this.PostCode = cust.PostCode;
            this.Telephone = cust.Telephone;
            this.Fax = cust.Fax;
            this.WorkPhone = cust.WorkPhone;
            this.Mobile = cust.Mobile;
            this.ContactName = cust.ContactName;
            this.E_Mail = cust.E_Mail;
            this.SendEmail = cust.SendEMail;
            this.SendSMS = cust.SendSMS;
            this.SendLetter = cust.SendLetter;

            this.UpdateVehicleList();

            // Cleared after the copies, so that loading a customer is not taken as an edit.
            this._hasChanged = false;
        }

        public bool IsReadOnlyCustomRef
        {
            get
            {
                // Always true; the reference is not typed in here but assigned by
                // SaveCustomerDetails.
                return true;
            }
        }

        public void OpenVehicleDialog(object obj)
        {
            var selVehicle = obj as VehicleDetail;
            // Anything that is not a VehicleDetail opens the dialog for a new vehicle of this
            // customer; a vehicle opens it for that vehicle's ID.
            var view = selVehicle == null ? new VehicleDetailDlg(this.ID) : new VehicleDetailDlg(this.ID, selVehicle.ID);
            view.Owner = App.MainForm;
            var result = view.ShowDialog();
            if (result == true)
            {
                // After the dialog closes with OK, the vehicle list is reloaded for the current
                // ID.
                UpdateColumns();
                // If the dialog chose another stored owner, the view switches to that customer.
                // For example, with ID 5 and a selected owner of 8, customer 8 is loaded and its
                // vehicles are listed.
                if (view.ViewModel.SelectedOwner.ID > 0 && this.ID != view.ViewModel.SelectedOwner.ID)
                {
                    this.UpdateView(view.ViewModel.SelectedOwner);
                }
            }
        }

        /// <summary>
        /// A new customer gets a reference before it is stored; the stored ID is kept, so later
        /// saves update the same record.
        /// </summary>
        public void SaveCustomerDetails()
        {
            var customerDB = DatabaseFactory.Model<CustomerDetails>();
            if (string.IsNullOrEmpty(this._custonerItem.CustomerRef))
            {
                this._custonerItem.CustomerRef = customerDB.NewCustomerRef();
            }

            this.ID = customerDB.SetItem(this._custonerItem);
            // Copies the reference back so that a newly generated one appears in the view.
            this.CustomerRef = this._custonerItem.CustomerRef;
            this._hasChanged = false;
        }

        public void Delete()
        {
            // Removes the stored record by the current ID; the view's fields and vehicle list are
            // left as they are.
            DatabaseFactory.Model<CustomerDetails>().DeleteItem(this.ID);
        }

        private void UpdateColumns()
        {
            // HasLoadedRecords is false while the list reloads, and UpdateVehicleList sets it back
            // to true.
            this.HasLoadedRecords = false;
            this.NotifyPropertyChanged("HasLoadedRecords");

            // The columns are created once and kept on later reloads.
            if (this.ColumnCollection == null)
            {
                this.ColumnCollection = new ObservableCollection<DataGridColumn>
                {
                    NNDataGridColumn.TextColumn("Reg number", "RegNumber", 100, true, true),
                    NNDataGridColumn.TextColumn("Car make", "CarMake", 100, true, true),
                    NNDataGridColumn.TextColumn("Car model", "CarModel", 100, true, true)
                };
            }

            UpdateVehicleList();

            this.NotifyPropertyChanged("ColumnCollection");
        }

        private void UpdateVehicleList()
        {
            // A customer not yet stored (ID below 1) has no vehicles.
            this.VehicleList = new ObservableCollection<object>(DatabaseFactory.Model<VehicleDetails>().Data.Where(x => this.ID > 0 && x.CustomerID == this.ID));
            // The list is replaced by a new collection rather than refilled, so the change must be
            // announced for bindings to pick it up.
            this.NotifyPropertyChanged("VehicleList");
            this.HasLoadedRecords = true;
        }

        /// <summary>
        /// Private; set from the loaded or saved customer. A value below 1 means the customer is
        /// not stored yet.
        /// </summary>
        private int ID
        {
            get { return this.GetValue<int>(); }
            set { this.SetValue(value); }
        }

        /// <summary>
        /// Not mirrored into the detail object by NotifyPropertyChanged; saving uses the detail's
        /// own reference.
        /// </summary>
        public string CustomerRef
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Firstname
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Surname
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Address
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string PostCode
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Telephone
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Fax
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string WorkPhone
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string Mobile
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string ContactName
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public string E_Mail
        {
            get { return this.GetValue<string>(); }
            set { this.SetValue(value); }
        }

        public bool SendSMS
        {
            get { return this.GetValue<bool>(); }
            set { this.SetValue(value); }
        }

        public bool SendEmail
        {
            get { return this.GetValue<bool>(); }
            set { this.SetValue(value); }
        }

        public bool SendLetter
        {
            get { return this.GetValue<bool>(); }
            set { this.SetValue(value); }
        }
    }
}
