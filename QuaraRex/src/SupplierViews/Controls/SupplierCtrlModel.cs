/*
 * Holds an editable copy of one supplier for a detail control. Each reported change to a named
 * field property is mirrored into a private SupplierDetail, which is then broadcast through
 * PropertyCollection.FireSelectionChanged so listeners receive the edited record. UpdateView loads
 * a supplier into the fields with IgnorePropertyChange set, so loading does not broadcast. It
 * starts a fresh private copy each time, so edits never write into the object passed in.
 */
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.SupplierViews.Controls
{
    public class SupplierCtrlModel : ViewModel
    {
        /// <summary>
        /// The working copy that is broadcast. It is replaced on every UpdateView call.
        /// </summary>
        SupplierDetail _supplier = new SupplierDetail();
        public SupplierCtrlModel() : base()
        { }
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            // Property names are matched as strings. Any other property returns before
            // broadcasting.
            switch (info)
            {
                case "SupplierName":
                    _supplier.SupplierName = SupplierName;
                    break;
                case "AccountNumber":
                    _supplier.AccountNumber = AccountNumber;
                    break;
                case "ContactName1":
                    _supplier.ContactName1 = ContactName1;
                    break;
                case "ContactName2":
                    _supplier.ContactName2 = ContactName2;
                    break;
                case "Address":
                    _supplier.Address = Address;
                    break;
                case "PostCode":
                    _supplier.PostCode = PostCode;
                    break;
                case "Telephone":
                    _supplier.Telephone = Telephone;
                    break;
                case "Fax":
                    _supplier.Fax = Fax;
                    break;
                case "WorkPhone":
                    _supplier.WorkPhone = WorkPhone;
                    break;
                case "Mobile":
                    _supplier.Mobile = Mobile;
                    break;
                case "E_Mail":
                    _supplier.E_Mail = E_Mail;
                    break;
                default:
                    return;
            }
            // True while UpdateView is loading fields, so the copy is filled silently.
            if (!IgnorePropertyChange)
            {
                // The same instance is sent on every edit, so a listener that stores it sees later
                // edits to that supplier through the stored reference.
                PropertyCollection.FireSelectionChanged(_supplier);
            }
        }

        public override void UpdateView<T>(T item)
        {
            SupplierDetail supplier = item as SupplierDetail;
            // The copy is replaced before the null check, so a null or non-supplier item still
            // discards the previous copy while leaving the field properties unchanged.
            _supplier = new SupplierDetail();
            if (supplier == null) return;
            // Each field assignment below still goes through NotifyPropertyChanged and updates the
            // new copy, but the broadcast is suppressed until the flag is cleared at the end.
            IgnorePropertyChange = true;
            // ID has no case in the switch, so it is written straight to the copy and never
            // broadcast on its own.
            ID = supplier.ID;
            SupplierName = supplier.SupplierName;
            AccountNumber = supplier.AccountNumber;
            ContactName1 = supplier.ContactName1;
            ContactName2 = supplier.ContactName2;
            Address = supplier.Address;
            PostCode = supplier.PostCode;
            Telephone = supplier.Telephone;
            Fax = supplier.Fax;
            WorkPhone = supplier.WorkPhone;
            Mobile = supplier.Mobile;
            E_Mail = supplier.E_Mail;
            IgnorePropertyChange = false;
        }

        public int ID
        {
            get { return _supplier.ID; }
            // The private setter means only UpdateView assigns the ID.
            private set { _supplier.ID = value; }
    }
        public string SupplierName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string AccountNumber
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string ContactName1
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string ContactName2
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string Address
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string PostCode
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string Telephone
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string Fax
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string WorkPhone
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string Mobile
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string E_Mail
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
    }
}
