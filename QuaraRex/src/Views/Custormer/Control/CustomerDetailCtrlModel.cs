/*
 * Holds the editable fields of one customer for a detail form, loads them from a customer record
 * or a customer reference, and writes them back to the customer store. UpdateView must run first,
 * because it fetches the store and keeps the loaded record in _customerItem. HasChanged compares
 * the fields against that record, and Apply replaces it with the saved copy. NewCustomer packs the
 * current field values into a fresh record, which Apply saves after giving a new customer a
 * reference.
 */
namespace QuaraRex.Views.Custormer.Control
{
    using TallaRio;
    using QuaraRex.Model;
    using System.Windows;
    using System.Linq;
    using NNPrinter;

    public class CustomerDetailCtrlModel : ViewModel
    {
        /// <summary>
        /// The record the fields were loaded from or last saved as. It stays null until UpdateView
        /// finishes, and while it is null HasChanged returns false.
        /// </summary>
        private CustomerDetail _customerItem;
        /// <summary>
        /// The customer store is assigned only in UpdateView, so Apply depends on UpdateView having
        /// run first.
        /// </summary>
        private CustomerDetails _customerDB;

        public CustomerDetailCtrlModel()
            : base()
        {
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "Firstname":
                case "Surname":
                    {
                        // Only a customer without a reference, such as a blank new one, gets its
                        // contact name rebuilt. A Firstname of "Ann" with an empty Surname gives
                        // "Ann", because Trim drops the lone space.
                        if (string.IsNullOrEmpty(_customerItem?.CustomerRef ))
                        {
                            ContactName = (Firstname + " " + Surname).Trim();
                        }
                    }
                    break;
            }
        }

        public void Apply()
        {
            CustomerDetail customer = NewCustomer;

            // A blank reference gets a fresh one from the store, and it is written both to the
            // form field and to the record being saved.
            if(string.IsNullOrEmpty(customer.CustomerRef)) 
                CustomerRef = customer.CustomerRef = _customerDB.NewCustomerRef();

            ID = _customerDB.SetItem(customer);
            DatabaseInterface.DatabaseFactory.Model<CustomerDetails>().GetItemAsync();

            // Reloading the stored record by the ID that SetItem returned means later HasChanged
            // calls compare against what was saved, not against the record first loaded.
            _customerItem = _customerDB.GetItem(ID);
        }

        public override void UpdateView<T>(T item)
        {
            _customerDB = DatabaseInterface.DatabaseFactory.Model<CustomerDetails>();
            // With the record cleared, the Firstname and Surname assignments below rebuild
            // ContactName as they would for a new customer. ContactName is assigned after them, so
            // the stored contact name is the one that remains.
            _customerItem = null;

            // The item may be a customer record or a string taken as a customer reference. Any
            // other type, or a reference with no match, falls through to a blank record.
            var customer = item as CustomerDetail;
            if (item is string)
                customer = _customerDB.GetItems().FirstOrDefault(x => x.CustomerRef == item.ToString());

            if (customer == null) customer = new CustomerDetail();

            ID = customer.ID;
            CustomerRef = customer.CustomerRef;
            Firstname = customer.FirstName;
            Surname = customer.Surname;
            Address = customer.Address;
            PostCode = customer.PostCode;
            Telephone = customer.Telephone;
            Fax = customer.Fax;
            WorkPhone = customer.WorkPhone;
            Mobile = customer.Mobile;
            ContactName = customer.ContactName;
            E_Mail = customer.E_Mail;

            SendEmail = customer.SendEMail;
            SendSMS = customer.SendSMS;
            SendLetter = customer.SendLetter;
            
            _customerItem = customer;
        }

        public bool HasChanged()
        {
            // Nothing counts as changed until a record is loaded and the six required fields are
            // filled in. Telephone, Fax, WorkPhone and E_Mail may stay empty.
            if (_customerItem == null ||
                   string.IsNullOrEmpty(Firstname) ||
                   string.IsNullOrEmpty(Surname) ||
                   string.IsNullOrEmpty(Address) ||
                   string.IsNullOrEmpty(PostCode) ||
                   string.IsNullOrEmpty(Mobile) ||
                   string.IsNullOrEmpty(ContactName))
                return false;

            return ID != _customerItem.ID ||
                   CustomerRef != _customerItem.CustomerRef ||
                   Firstname != _customerItem.FirstName ||
                   Surname != _customerItem.Surname ||
                   Address != _customerItem.Address ||
                   PostCode != _customerItem.PostCode ||
                   Telephone != _customerItem.Telephone ||
                   Fax != _customerItem.Fax ||
                   WorkPhone != _customerItem.WorkPhone ||
                   Mobile != _customerItem.Mobile ||
                   ContactName != _customerItem.ContactName ||
                   E_Mail != _customerItem.E_Mail ||
                   SendEmail != _customerItem.SendEMail ||
                   SendSMS != _customerItem.SendSMS ||
                   SendLetter != _customerItem.SendLetter;
        }

        public CustomerDetail NewCustomer
        {
            get
            {
                // Each read builds a new record from the current field values, so it reflects
                // every edit made up to that moment.
                return new CustomerDetail()
                {
                    ID = ID,
                    CustomerRef = CustomerRef,
                    FirstName = Firstname,
                    Surname = Surname,
                    Address = Address,
                    PostCode = PostCode,
                    Telephone = Telephone,
                    Fax = Fax,
                    WorkPhone = WorkPhone,
                    Mobile = Mobile,
                    ContactName = ContactName,
                    E_Mail = E_Mail,
                    SendEMail = SendEmail,
                    SendSMS = SendSMS,
                    SendLetter = SendLetter
                };
            }
        }

        /// <summary>
        /// Fixed at true, whether or not a customer is loaded.
        /// </summary>
        public bool IsReadOnlyCustomRef
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The record ID is kept private. It is copied from the loaded record or from SetItem's
        /// return value and carried into NewCustomer.
        /// </summary>
        int ID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string CustomerRef { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Firstname { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Surname { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Address { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Telephone { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Fax { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WorkPhone { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Mobile { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ContactName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string E_Mail { get { return GetValue<string>(); } set { SetValue(value); } }

        public bool SendSMS { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SendEmail { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SendLetter { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
