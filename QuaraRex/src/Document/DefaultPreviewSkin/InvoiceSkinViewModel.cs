/*
 * Builds a printable invoice page for one repair job and tracks the invoice's paid state and
 * payment method so they can be stored. UpdateView<T> takes a WorkDetail or a work number and
 * loads the job's invoice, customer and vehicle into the private fields and header properties. It
 * then calls UpdateView(), which builds the line-item list, and UpdateView(VehicleInvoiceList),
 * which formats the totals. HasChanged, Save and GetCollection read the fields that UpdateView<T>
 * fills, so a job must be loaded before any of them is used.
 */
using DatabaseInterface;
using NNPrinter;
using CynoRel;
using QuaraRex.Model;
using QuaraRex.Views.VehicleRepair.Control;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuaraRex.Document.DefaultPreviewSkin
{
    /// <summary>
    /// Print-preview model for a repair invoice. It fills customer, vehicle, invoice and line-item
    /// fields from a work record and takes the logo from the "InvoiceSkinView" skin layout. It is the
    /// default "InvoiceSkin": Save stores the invoice with its paid state and payment method.
    /// </summary>
    public class InvoiceSkinViewModel : WindowViewModel, ISkinViewModel
    {
        /// <summary>
        /// The invoice being shown: either loaded from storage or newly created for a job that has
        /// none. Save writes it back.
        /// </summary>
        CustomerInvoiceItem _invoice;
        CustomerDetail _customerItem;
        VehicleDetail   _vehicleItem;
        VehicleInvoiceList _invoiceList;
        SkinLayout         _skinLayout;

        #region Constructor
        public InvoiceSkinViewModel()
        {
            // Placeholder page size; UpdateView<T> replaces it with the A4 layout.
            PageHeight = 1000;
            PageWidth = 900;

            DatabaseFactory.Model<SkinLayouts>();
            _skinLayout = DatabaseFactory.Model<SkinLayouts>().Data.FirstOrDefault(x => x.Name == "InvoiceSkinView");

            // If no layout is found, the lifted comparison is false and CompanyLogo stays unset.
            // If the layout has images but none is named "Editor_32x", the logo is an empty array.
            if (_skinLayout?.ImageItems.Count > 0)
            {
                CompanyLogo = _skinLayout.ImageItems.FirstOrDefault(x => x.Name == "Editor_32x")?.ImageBytes ?? new byte[0];
            }
        }
        #endregion

        #region Override Functions
        public override void UpdateView<T>(T item)
        {
            PageSize = PageLayout.A4s;
            // The page is 60 units narrower than the A4 layout's width.
            PageWidth = PageSize.Size.Width - 60;
            PageHeight = PageSize.Size.Height;

            WorkDetail workItem = item as WorkDetail;

            // A string argument is treated as a work number and looked up. Any other type that is
            // not a WorkDetail leaves workItem null.
            if (item is string)
            {
                // convert the string to work item

                workItem = DatabaseFactory.Model<WorkDetails>().Data.FirstOrDefault(x => x.WorkNumber == item.ToString());
            }

            // For an unknown job, the method returns early and the view keeps whatever it showed
            // before.
            if (workItem == null)
                return;

            _invoice = DatabaseFactory.Model<CustomerInvoice>().Data.FirstOrDefault(x
                => x.WorkNumber == workItem.WorkNumber) ?? new CustomerInvoiceItem
            {
                InvoiceNumber = DatabaseFactory.Model<CustomerInvoice>().NewInvoiceNumber(),
                WorkNumber = workItem.WorkNumber,
                WorkDateTime = workItem.WorkDateTime
            };

            // The header fields use only the first invoice that matches the work number; a job with
            // none gets a new one, stored by Save.
            InvoiceNumber = _invoice.InvoiceNumber;
            InvoiceDate = _invoice.InvoiceDateTime.ToLongDateString();
            // Maps the stored flag to the display strings "Paid" and "Due". HasChanged and Save
            // compare Paid against exactly these literals.
            Paid = _invoice.InvoicePaid ? "Paid" : "Due";
            PaymentMethod = _invoice.PaymentMethod;

            // Uses the first customer whose CustomerRef matches the job.
            _customerItem = DatabaseFactory.Model<CustomerDetails>().Data.FirstOrDefault(x => x.CustomerRef == workItem.CustomerRef);

            CustomerName = _customerItem.FirstName;
            Address = _customerItem.Address;
            HomeTel = _customerItem.Telephone;
            MobileTel = _customerItem.Mobile;

            _vehicleItem = DatabaseFactory.Model<VehicleDetails>().Data.FirstOrDefault(x => x.VehicleRef == workItem.VehicleRef);

            CarMake = _vehicleItem.CarMake;
            CarModel = _vehicleItem.CarModel;
            RegNumber = _vehicleItem.RegNumber;
            VINNumber = _vehicleItem.VINnumber;
            Mileage = _vehicleItem.Mileage;
            // WorkItem must be set before UpdateView(), which reads WorkItem.WorkNumber to build
            // the line items.
            WorkItem = workItem;

            UpdateView();
        }

        public override void UpdateView()
        {
            // The list is created again on every call. The compiler binds the assigned UpdateView
            // method group to whichever overload fits the list's UpdateView member.
            _invoiceList = new VehicleInvoiceList(WorkItem.WorkNumber, null)
            {
                UpdateView = UpdateView            
            };

            // The collection holds the items the list had when this line runs; it is not the list
            // itself.
            VehicleInvoiceCollection = new ObservableCollection<VehicleInvoiceItem>(_invoiceList);
            UpdateView(_invoiceList);
        }

        public void UpdateView(VehicleInvoiceList invoiceList)
        {
            // Totals are taken from the _invoiceList field and turned into text with ToString.
            UnitPrice = _invoiceList.TotalUnitPrice.ToString();
            VAT = _invoiceList.VATValue.ToString();
            Total = _invoiceList.Total.ToString();
        }
        #endregion

        #region ISkinViewModel
        /// <summary>
        /// An invoice not stored yet, or a changed paid state or payment method.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // With no job loaded, this is false. A new invoice has ID below 1, so it counts as
                // changed. A stored invoice that was paid, with Paid now set to "Due", also counts
                // as changed.
                return _invoice != null && (_invoice.ID < 1 || Paid != (_invoice.InvoicePaid ? "Paid" : "Due")
                    || PaymentMethod != _invoice.PaymentMethod);
            }
        }

        /// <summary>
        /// Stores the invoice row with the job's customer and vehicle, as they are now.
        /// </summary>
        public void Save()
        {
            // Any Paid text other than exactly "Paid" stores the invoice as unpaid.
            _invoice.InvoicePaid = Paid == "Paid";
            _invoice.PaymentMethod = PaymentMethod;
            _invoice.CustomerID = _customerItem.ID;
            _invoice.ContactName = _customerItem.ContactName;
            _invoice.Address = _customerItem.Address;
            _invoice.Telephone = _customerItem.Telephone;
            _invoice.Mobile = _customerItem.Mobile;
            _invoice.VehicleID = _vehicleItem.ID;
            _invoice.CarMake = _vehicleItem.CarMake;
            _invoice.CarModel = _vehicleItem.CarModel;
            _invoice.RegNumber = _vehicleItem.RegNumber;
            _invoice.VINnumber = _vehicleItem.VINnumber;
            _invoice.Mileage = _vehicleItem.Mileage;
            // Saving stores the ID that SetItem returns. After a successful save, the ID < 1 test
            // in HasChanged no longer marks the invoice as changed.
            _invoice.ID = DatabaseFactory.Model<CustomerInvoice>().SetItem(_invoice);
        }

        /// <summary>
        /// Takes the WorkItem of each line item and keeps only those of type T, so asking for an
        /// unrelated type returns an empty sequence.
        /// </summary>
        public IEnumerable<T> GetCollection<T>()
        {
            return _invoiceList.Select(x => x.WorkItem).OfType<T>();
        }
        #endregion

        #region Properties
        public ObservableCollection<VehicleInvoiceItem> VehicleInvoiceCollection
        {
            get { return GetValue<ObservableCollection<VehicleInvoiceItem>>("VehicleInvoiceCollection"); }
            set { SetValue("VehicleInvoiceCollection", value); }
        }

        public string CustomerName
        {
            get { return GetValue<string>("CustomerName"); }
            set { SetValue("CustomerName", value); }
        }

        public string Address
        {
            get { return GetValue<string>("Address"); }
            set { SetValue("Address", value); }
        }

        public string HomeTel
        {
            get { return GetValue<string>("HomeTel"); }
            set { SetValue("HomeTel", value); }
        }

        public string MobileTel
        {
            get { return GetValue<string>("MobileTel"); }
            set { SetValue("MobileTel", value); }
        }

        public string CarMake
        {
            get { return GetValue<string>("CarMake"); }
            set { SetValue("CarMake", value); }
        }

        public string CarModel
        {
            get { return GetValue<string>("CarModel"); }
            set { SetValue("CarModel", value); }
        }

        public string RegNumber
        {
            get { return GetValue<string>("RegNumber"); }
            set { SetValue("RegNumber", value); }
        }

        public string VINNumber
        {
            get { return GetValue<string>("VINNumber"); }
            set { SetValue("VINNumber", value); }
        }

        public string Mileage
        {
            get { return GetValue<string>("Mileage"); }
            set { SetValue("Mileage", value); }
        }


        public string InvoiceNumber
        {
            get { return GetValue<string>("InvoiceNumber"); }
            set { SetValue("InvoiceNumber", value); }
        }

        public string InvoiceDate
        {
            get { return GetValue<string>("InvoiceDate"); }
            set { SetValue("InvoiceDate", value); }
        }

        /// <summary>
        /// Holds "Paid" or "Due" as set by UpdateView&lt;T&gt;; other values are kept but are saved
        /// as unpaid.
        /// </summary>
        public string Paid
        {
            get { return GetValue<string>("Paid"); }
            set { SetValue("Paid", value); }
        }


        public string UnitPrice
        {
            get { return GetValue<string>("UnitPrice"); }
            set { SetValue("UnitPrice", value); }
        }

        public string VAT
        {
            get { return GetValue<string>("VAT"); }
            set { SetValue("VAT", value); }
        }

        public string Total
        {
            get { return GetValue<string>("Total"); }
            set { SetValue("Total", value); }
        }

        public PaymentMethodEnum PaymentMethod
        {
            get { return GetValue<PaymentMethodEnum>("PaymentMethod"); }
            set { SetValue("PaymentMethod", value); }
        }


        public PageLayout PageSize
        {
            get { return GetValue<PageLayout>("PageSize"); }
            set { SetValue("PageSize", value); }
        }

        public double PageWidth
        {
            get { return GetValue<double>("PageWidth"); }
            set { SetValue("PageWidth", value); }
        }

        public double PageHeight
        {
            get { return GetValue<double>("PageHeight"); }
            set { SetValue("PageHeight", value); }
        }

        public byte[] CompanyLogo
        {
            get { return GetValue<byte[]>("CompanyLogo"); }
            set { SetValue("CompanyLogo", value); }
        }

        /// <summary>
        /// Set only by UpdateView&lt;T&gt;, after a job has been resolved.
        /// </summary>
        public WorkDetail WorkItem
        { get; private set; }

        #endregion

    }
}
