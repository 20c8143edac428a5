/*
 * Builds and backs the on-screen customer invoice. It loads an invoice, or a new one for a work
 * order, into change-notifying properties, then turns each page layout item into a positioned WPF
 * control listed in Elements. UpdateView must run before AddControls, because labels and text
 * boxes take their text from the properties at build time. Only the Advice, invoice number and
 * payment method boxes stay bound afterwards. Once _invoice is set, NotifyPropertyChanged copies
 * each listed property change into that record, and SaveInvoice writes it to the database,
 * assigning an invoice number when it has none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DatabaseInterface;
using QuaraRex.Document.LayoutControls;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.Document
{
	class CreateInvoiceModel : ViewModel
    {
        /// <summary>
        /// Holds the item table. The Sub total, VAT and Total fields read their figures from it, so
        /// it must be set before AddControl runs.
        /// </summary>
        private DataGridCtrl _dataGrid;
        private Image        _logo;
        /// <summary>
        /// Invoice table access, set in UpdateView. SaveInvoice uses it for new numbers and for
        /// writing, so UpdateView has to run before any save.
        /// </summary>
        private CustomerInvoice _invoiceDB;
        /// <summary>
        /// The record being edited. On the first UpdateView call it stays null until that method's
        /// first block of assignments is done, and while it is null NotifyPropertyChanged copies
        /// nothing into it.
        /// </summary>
        private CustomerInvoiceItem _invoice;
        /// <summary>
        /// These lists are reloaded on each UpdateView call and are used there for lookups by
        /// customer reference, vehicle reference and work number.
        /// </summary>
        private IEnumerable<CustomerDetail> _customerDetails;
        private IEnumerable<VehicleDetail> _vehicleDetails;
        private IEnumerable<CustomerInvoiceItem> _invoiceDetails;

        #region Public Properties
        /// <summary>
        /// A plain auto-property starting at -1, not stored through SetValue like the others;
        /// UpdateView copies it from the loaded invoice.
        /// </summary>
        public int ID {
            get; set;
        } = -1;
        /// <summary>
        /// The three PaidBy flags act as a choice of payment method. Setting one to true sets the
        /// record's method and PaymentMethodString, while setting one to false changes nothing.
        /// </summary>
        public bool InvoicePaidByCash
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        public bool InvoicePaidByCard
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        public bool InvoicePaidByCheque
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// The image built for the last Image or ImageCtrl layout item, or null when the layout has
        /// none.
        /// </summary>
        public Image Logo {
            get { return _logo; } 
        }
        /// <summary>
        /// Each built control with its page position, in layout order. A TextBoxCtrl item
        /// contributes two entries: its caption label and its value box.
        /// </summary>
        public IEnumerable<DocumentElement> Elements {
            get { return _documentElements; }
        }
        #endregion

        #region Invoice Properties
        public string InvoiceNumber {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public DateTime InvoiceDateTime {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// The method of the loaded invoice. The PaidBy flags change the record's method directly
        /// and leave this property as it was.
        /// </summary>
        public PaymentMethodEnum PaymentMethod {
            get { return GetValue<PaymentMethodEnum>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// Text shown in the payment method box: the method's name, or null when the method is
        /// None.
        /// </summary>
        public string PaymentMethodString {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public bool InvoicePaid {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        public int VehicleID {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }
        public int CustomerID {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }
        public DateTime WorkDateTime {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }
        public string WorkNumber {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Advice {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string ContactName {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Address {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string PostCode {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Telephone {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string WorkPhone {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Mobile {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string CarMake {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string CarModel {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string RegNumber {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string VINnumber {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string EngineNumber {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Mileage {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        #endregion

        /// <summary>
        /// Filled only by AddControl, which appends in the order the layout items are processed.
        /// </summary>
        List<DocumentElement> _documentElements = new List<DocumentElement>();

        #region Constructor
        /// <summary>
        /// Loads nothing and builds no controls, so Elements stays empty and _invoice stays null.
        /// </summary>
        public CreateInvoiceModel()
        {
        }

        /// <summary>
        /// Builds the layout around an empty grid without loading an invoice, so the text boxes
        /// show the unset property values and the totals come from the empty grid.
        /// </summary>
        public CreateInvoiceModel(PageLayoutItem[] items)
        {
            AddControls(items, new DataGridCtrl());
        }

        /// <summary>
        /// workList must hold at least one entry. Its first item picks or creates the invoice, and
        /// this runs before AddControls so the text boxes are filled from the loaded values; the
        /// whole list is passed to the grid.
        /// </summary>
        public CreateInvoiceModel(PageLayoutItem[] items, WorkDetail[] workList)
        {
            UpdateView(workList[0]);
            AddControls(items, new DataGridCtrl("", workList));
        }
        #endregion

        #region Override methods
        /// <summary>
        /// After the base notification, each listed property name copies the new value into the
        /// matching field of the record. Names not listed, such as PaymentMethodString, only raise
        /// the notification.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            if (_invoice == null)
                return;

            switch (info)
            {
                case "ID":                  _invoice.ID = ID;                 break;
                case "InvoiceNumber":       _invoice.InvoiceNumber = InvoiceNumber; break;
                case "InvoiceDateTime":     _invoice.InvoiceDateTime = InvoiceDateTime; break;
                case "PaymentMethod":       _invoice.PaymentMethod = PaymentMethod; break;
                // Only a flag set to true changes the method, so the last flag turned on decides
                // it, whatever order the others are cleared in.
                case "InvoicePaidByCash":
                    if (InvoicePaidByCash) {
                        _invoice.PaymentMethod = PaymentMethodEnum.Cash;
                        PaymentMethodString = "Cash"; 
                    }
                    break;
                case "InvoicePaidByCard":
                    if (InvoicePaidByCard) {
                        _invoice.PaymentMethod = PaymentMethodEnum.Card;
                        PaymentMethodString = "Card";
                    }
                    break;
                case "InvoicePaidByCheque":
                    if (InvoicePaidByCheque) {
                        _invoice.PaymentMethod = PaymentMethodEnum.Cheque;
                        PaymentMethodString = "Cheque";
                    }
                    break;
                case "InvoicePaid":         _invoice.InvoicePaid = InvoicePaid;                 break;
                case "VehicleID":           _invoice.VehicleID = VehicleID;                     break;
                case "CustomerID":          _invoice.CustomerID = CustomerID;                   break;
                case "WorkDateTime":        _invoice.WorkDateTime = WorkDateTime;               break;
                case "WorkNumber":          _invoice.WorkNumber = WorkNumber;                   break;
                case "Advice":              _invoice.Advice = Advice;                           break;
                case "ContactName":         _invoice.ContactName = ContactName;                 break;
                case "Address":             _invoice.Address = Address;                         break;
                case "PostCode":            _invoice.PostCode = PostCode;                       break;
                case "Telephone":           _invoice.Telephone = Telephone;                     break;
                case "WorkPhone":           _invoice.WorkPhone = WorkPhone;                     break;
                case "Mobile":              _invoice.Mobile = Mobile;                           break;
                case "CarMake":             _invoice.CarMake = CarMake;                         break;
                case "CarModel":            _invoice.CarModel = CarModel;                       break;
                case "RegNumber":           _invoice.RegNumber = RegNumber;                     break;
                case "VINnumber":           _invoice.VINnumber = VINnumber;                     break;
                case "EngineNumber":        _invoice.EngineNumber = EngineNumber;               break;
                case "Mileage":             _invoice.Mileage = Mileage;                         break;


            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes the edited record to the invoice table and keeps the ID that comes back. A record
        /// with an ID below 1, or with no number, first gets a fresh number. Assigning it through
        /// the InvoiceNumber property refreshes the bound box and, through NotifyPropertyChanged,
        /// also stores it in _invoice.
        /// </summary>
        public void SaveInvoice()
        {
            if (_invoice.ID < 1 || string.IsNullOrEmpty(_invoice.InvoiceNumber)) {
                InvoiceNumber = _invoiceDB.NewInvoiceNumber();
            }
            // The invoice date is reset to now on every save. It is written straight to the
            // record, so the InvoiceDateTime property keeps the loaded value.
            _invoice.InvoiceDateTime = DateTime.Now;
            // If SetItem returns an ID of 1 or more, a later save of the same record keeps its
            // existing number.
            _invoice.ID = _invoiceDB.SetItem(_invoice);
            DatabaseFactory.Model<CustomerInvoice>().GetItemAsync();
        }

        /// <summary>
        /// A CustomerInvoiceItem is shown as given. For a WorkDetail, the stored invoice with the
        /// same work number is used, or a new one is made for that work. Customer and vehicle
        /// records found by the work's references then override the invoice's own contact and
        /// vehicle fields.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            _invoiceDB = DatabaseFactory.Model<CustomerInvoice>();
            _customerDetails = DatabaseFactory.Model<CustomerDetails>().GetItems();
            _vehicleDetails = DatabaseFactory.Model<VehicleDetails>().GetItems();
            _invoiceDetails = DatabaseFactory.Model<CustomerInvoice>().GetItems();

            CustomerInvoiceItem invoice = item as CustomerInvoiceItem;
            WorkDetail work = item as WorkDetail;

            // Matching on work number means reopening the same work order shows its saved invoice,
            // with its number and payment state.
            if (work != null)
                invoice = _invoiceDetails.FirstOrDefault(x => x.WorkNumber == work.WorkNumber);

            // A new invoice carries only today's date and the work's number and date; every other
            // field starts empty.
            if (invoice == null) {
                invoice = new CustomerInvoiceItem
                {
                    InvoiceDateTime = DateTime.Now,
                    WorkNumber = work.WorkNumber,
                    WorkDateTime = work.WorkDateTime
                };
            }

            // On the first call _invoice is still null here, so these assignments only fill the
            // properties and are not copied into a record.
            ID = invoice.ID;
            InvoiceNumber = invoice.InvoiceNumber;
            InvoiceDateTime = invoice.InvoiceDateTime;
            PaymentMethod = invoice.PaymentMethod;
            // The stored method ticks its flag and names itself in the payment method field.
            InvoicePaidByCash = PaymentMethod == PaymentMethodEnum.Cash;
            InvoicePaidByCard = PaymentMethod == PaymentMethodEnum.Card;
            InvoicePaidByCheque = PaymentMethod == PaymentMethodEnum.Cheque;
            PaymentMethodString = PaymentMethod == PaymentMethodEnum.None ? null : PaymentMethod.ToString();
            InvoicePaid = invoice.InvoicePaid;
            WorkDateTime = invoice.WorkDateTime;
            WorkNumber = invoice.WorkNumber;
            Advice = invoice.Advice;

            // From here on, property changes are copied into this invoice, so the customer and
            // vehicle values set below are written into the record and saved with it.
            _invoice = invoice;

            // The lookup can only match when a work item was given; a CustomerInvoiceItem passed
            // directly keeps its own contact fields. Example: a work CustomerRef that matches a
            // customer with ID 12 sets CustomerID to 12 and replaces the six contact fields with
            // that customer's.
            var customer = _customerDetails.FirstOrDefault(x => work != null && x.CustomerRef == work.CustomerRef);

            CustomerID = (customer == null        ? invoice.CustomerID    : customer.ID);
            ContactName = (customer == null       ? invoice.ContactName   : customer.ContactName);
            Address = (customer == null           ? invoice.Address       : customer.Address);
            PostCode = (customer == null          ? invoice.PostCode      : customer.PostCode);
            Telephone = (customer == null         ? invoice.Telephone     : customer.Telephone);
            WorkPhone = (customer == null         ? invoice.WorkPhone     : customer.WorkPhone);
            Mobile = (customer == null            ? invoice.Mobile        : customer.Mobile);

            // Vehicle fields follow the same rule, keyed on the work's VehicleRef.
            var vehicle = _vehicleDetails.FirstOrDefault(x => work != null && x.VehicleRef == work.VehicleRef);

            VehicleID = (vehicle == null        ? invoice.VehicleID     : vehicle.ID);
            CarMake = (vehicle == null          ? invoice.CarMake       : vehicle.CarMake);
            CarModel = (vehicle == null         ? invoice.CarModel      : vehicle.CarModel);
            RegNumber = (vehicle == null        ? invoice.RegNumber     : vehicle.RegNumber);
            VINnumber = (vehicle == null        ? invoice.VINnumber     : vehicle.VINnumber);
            EngineNumber = (vehicle == null     ? invoice.EngineNumber  : vehicle.EngineNumber);
            Mileage = (vehicle == null          ? invoice.Mileage       : vehicle.Mileage);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The grid is stored first because AddControl sizes it and AddTextData reads its totals.
        /// </summary>
        void AddControls(PageLayoutItem[] items, DataGridCtrl data)
        {
            _dataGrid = data;
            foreach (PageLayoutItem item in items) {
                AddControl(item);
            }
        }

        /// <summary>
        /// Image items make the logo, and Table column or DataGridCtrl items place the grid. Every
        /// other type becomes a label showing the item's description, and a TextBoxCtrl item also
        /// gets a value box beside that label.
        /// </summary>
        void AddControl(PageLayoutItem item)
        {
            Control ctrl = null;

            switch (item.CtrlType) {
                case "Image":
                // The image is added directly and gets no font or tag. A second image item
                // replaces _logo, though both stay in Elements.
                case "ImageCtrl": {
                    _logo = new Image();
                    _logo.Width = item.SizeWidth;
                    _logo.Height = item.SizeHeight;
                    if (item.ImgSource != null) _logo.Source = item.ImgSource;
                    _documentElements.Add(new DocumentElement(item, _logo));
                    break;
                }
                case "Table column":
                // The grid passed to AddControls is reused here and sized from the item.
                case "DataGridCtrl": {
                    _dataGrid.Width = item.SizeWidth;
                    _dataGrid.Height = item.SizeHeight;
                    ctrl = _dataGrid;
                    break;
                }
                // For a TextBoxCtrl the label is the caption, a fixed 100 wide and right-aligned;
                // otherwise it takes the item's full width and is left-aligned.
                default:
                    ctrl = new Label {
                        HorizontalContentAlignment = item.CtrlType == "TextBoxCtrl" ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        Width = item.CtrlType == "TextBoxCtrl" ? 100 : item.SizeWidth,
                        Height = item.SizeHeight,
                        BorderThickness = new Thickness(0),
                        Content = item.Description
                    };
                break;
            }

            if (ctrl != null) { 
                SetFontStyle(ctrl, item.FontStyle);
                ctrl.Tag = item.Name;
                _documentElements.Add(new DocumentElement(item, ctrl));

                // Places the value box beside its caption. Example: an item at LocLeft 50 with
                // SizeWidth 300 gets a caption from 50 to 150 and a box at 155 that is 194 wide,
                // ending at 349, inside the item's right edge at 350.
                if (item.CtrlType == "TextBoxCtrl") {
                    var txt = new TextBox {
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        Width = item.SizeWidth - 106,
                        Height = item.SizeHeight - 1,
                        Background = Brushes.WhiteSmoke,
                        MaxLength = 100,
                        IsReadOnly = true,
                        BorderThickness = new Thickness(0),
                        TextWrapping = TextWrapping.Wrap
                    };

                    // Advice is the only box that can be editable, and only when the invoice is
                    // unpaid at build time. Its two-way binding pushes each keystroke into Advice
                    // and from there into _invoice.
                    if ("Advice" == item.ColReference) {
                        txt.IsReadOnly = InvoicePaid;

                        Binding binAdvice = new Binding();
                            binAdvice.Path = new PropertyPath(nameof(Advice));
                            binAdvice.Mode = BindingMode.TwoWay;
                            binAdvice.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            binAdvice.Source = this;
                        txt.DataContext = this;
                        txt.SetBinding(TextBox.TextProperty, binAdvice);
                    }

                    if (item.ColReference == "Invoice number") {
                        // Bound, so the number SaveInvoice gives a new invoice is shown and printed.
                        txt.SetBinding(TextBox.TextProperty, new Binding(nameof(InvoiceNumber)) { Source = this, Mode = BindingMode.TwoWay });
                    }

                    // Read-only but bound, so choosing a PaidBy flag updates this box's text
                    // through PaymentMethodString.
                    if (item.ColReference == "Payment method") {
                        txt.IsReadOnly = true;

                        Binding binPaymentMethod = new Binding();
                            binPaymentMethod.Path = new PropertyPath(nameof(PaymentMethodString));
                            binPaymentMethod.Mode = BindingMode.TwoWay;
                            binPaymentMethod.Source = this;
                        txt.DataContext = this;
                        txt.SetBinding(TextBox.TextProperty, binPaymentMethod);
                    }

                    // This runs after the binding is attached. For the three bound fields, the value
                    // it assigns is the property's current value; for all other fields, it fills
                    // in static text taken from the properties at build time.
                    txt.Text = AddTextData(item, txt);
                    // Caption and value box share the item's font style.
                    SetFontStyle(txt, item.FontStyle);

                    _documentElements.Add(new DocumentElement(item, txt) {
                        Left = item.LocLeft + 105
                    });
                }
            }
        }

        /// <summary>
        /// Maps the item's column reference to the text for its box; an unknown reference gives an
        /// empty string. Name and Contact both show ContactName.
        /// </summary>
        string AddTextData(PageLayoutItem item, TextBox txt)
        {
            switch (item.ColReference) {
                case "Name":                    return ContactName;
                case "Address":                 return Address;
                case "Post code":               return PostCode;
                case "Contact":                 return ContactName;
                case "Home Tel":                return Telephone;
                case "Work Tel":                return WorkPhone;
                case "Mobile Tel":              return Mobile;
                case "Car Make":                return CarMake;
                case "Car model":               return CarModel;
                case "Reg number":              return RegNumber;
                case "VIN number":              return VINnumber;
                case "Engine number":           return EngineNumber;
                case "Mileage":                 return Mileage;
                case "Invoice number":          return InvoiceNumber;
                // Uses the current culture's short date format.
                case "Invoice date":            return InvoiceDateTime.ToShortDateString();
                case "Payment method":          return PaymentMethodString;
                case "Advice":                  return Advice; 
                case "Paid":                    return InvoicePaid ? "Paid" : "Due";
                // Totals come from the grid, rounded to two places and formatted in the current
                // culture, so 41.6667 shows as 41.67.
                case "Sub total":               return Math.Round(_dataGrid.TotalGrossPrice, 2).ToString();
                case "VAT":                     return Math.Round(_dataGrid.TotalVat, 2).ToString();
                case "Total":                   return Math.Round(_dataGrid.TotalNetPrice, 2).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Applies a comma-separated style of at least five parts (family, size, weight, slant and
        /// colour), for example "Arial,12,Bold,Italic,#FF102030". A null, empty or shorter string
        /// leaves the control's font unchanged, and an unknown weight or slant falls back to
        /// Normal.
        /// </summary>
        void SetFontStyle(Control ctrl, string fontStyle)
        {
            if (string.IsNullOrEmpty(fontStyle))
                return;

            var styleList = fontStyle.Split(',');

            if (styleList.Length < 5)
                return;

            ctrl.FontFamily = new FontFamily(styleList[0]);
            // Parsed with the current culture; Double.Parse throws on text that is not a number.
            ctrl.FontSize = Double.Parse(styleList[1]);

            switch (styleList[2].Trim()) {
                case "Bold": ctrl.FontWeight = FontWeights.Bold;
                    break;
                case "ExtraBold": ctrl.FontWeight = FontWeights.ExtraBold;
                    break;
                case "Normal": ctrl.FontWeight = FontWeights.Normal;
                    break;
                case "Light": ctrl.FontWeight = FontWeights.Light;
                    break;
                default: ctrl.FontWeight = FontWeights.Normal;
                    break;
            }

            switch (styleList[3].Trim()) {
                case "Italic": ctrl.FontStyle = FontStyles.Italic;
                    break;
                case "Normal": ctrl.FontStyle = FontStyles.Normal;
                    break;
                case "Oblique": ctrl.FontStyle = FontStyles.Oblique;
                    break;
                default: ctrl.FontStyle = FontStyles.Normal;
                    break;
            }

            // The colour is read as hex once any '#' is removed, and the top byte is alpha.
            // FF102030 gives alpha 255, red 0x10, green 0x20 and blue 0x30.
            int rgb = int.Parse(styleList[4].Replace("#", ""), NumberStyles.HexNumber);

            var a = (rgb & 0xff000000) >> 24;
            var r = (rgb & 0x00ff0000) >> 16;
            var g = (rgb & 0x0000ff00) >> 8;
            var b = (rgb & 0x000000ff);

            ctrl.Foreground = new SolidColorBrush(Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
        }
        #endregion
    }

    /// <summary>
    /// Pairs a built control with its top and left position on the page, both taken from the layout
    /// item. Left is settable so a value box can be moved to the right of its caption.
    /// </summary>
    public class DocumentElement
    {
        public DocumentElement(PageLayoutItem item, UIElement element)
        {
            Element = element;
            Top = item.LocTop;
            Left = item.LocLeft;
        }

        public UIElement Element { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
    }
}
