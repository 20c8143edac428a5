/*
 * Backs the document preview window: it loads a page layout and an invoice model, then exposes the
 * page size, the page's elements and the payment checkboxes as bindable properties. UpdateDocument
 * is the entry point: it picks the page size through SetPageLayout, builds a CreateInvoiceModel
 * from the layout items and any work rows, and UpdateView copies that model's state into the
 * properties. Checkbox changes flow the other way, through NotifyPropertyChanged into the same
 * model, which SaveInvoice then persists. UpdateView reads the model without a null check, so it
 * must only run after UpdateDocument has set it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using Binding = System.Windows.Data.Binding;
using Brushes = System.Windows.Media.Brushes;
using CheckBox = System.Windows.Controls.CheckBox;
using Point = System.Windows.Point;

namespace QuaraRex.Document
{
    /// <summary>
    /// Deﬁnition of DocumentPreview function
    /// </summary>
    public class DocumentPreviewModel : WindowViewModel
    {
        #region workModel
        /// <summary>
        /// One layout store per window; constructing it creates and seeds the two layout tables
        /// when they are missing.
        /// </summary>
        PageLayoutModel _pageLayout = new PageLayoutModel();
        /// <summary>
        /// The invoice being shown; null until an UpdateDocument overload runs, and replaced on
        /// each later call.
        /// </summary>
        private CreateInvoiceModel _documentStatus;
        #endregion
        #region Constructors and destructors
        public DocumentPreviewModel()
        {
            
        }
        #endregion

        #region Idle
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // The paid box can only be ticked once a payment method is chosen: any of the three
            // flags turns it on, and none turns it off.
            EnableInvoicePaid = InvoicePaidByCash || InvoicePaidByCard || InvoicePaidByCheque;
        }
        #endregion

        /// <summary>
        /// A window that has not loaded a document shows the empty "Customer Invoice" page; one
        /// loaded for work keeps it.
        /// </summary>
        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            if (_documentStatus == null)
                UpdateDocument("Customer Invoice");
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            // With no document loaded there is no model to mirror into, so even the CanvasPage
            // refresh below is skipped.
            if (_documentStatus == null)
                return;
            switch (info)
            {
              case  "InvoicePaid":
                    // Ticking paid makes the window closable and sets the not-paid flag to the
                    // opposite value, so the two stay opposites.
                    _documentStatus.InvoicePaid = InvoicePaid;
                    EnableClose = InvoicePaid;
                    InvoiceNotPaid = !InvoicePaid;
                    break;
              case  "InvoicePaidByCash":
                    _documentStatus.InvoicePaidByCash = InvoicePaidByCash;
                    break;
              case  "InvoicePaidByCard":
                    _documentStatus.InvoicePaidByCard = InvoicePaidByCard;
                    break;
              case  "InvoicePaidByCheque":
                    _documentStatus.InvoicePaidByCheque = InvoicePaidByCheque;
                    break;
            }
            // Any other property change re-announces CanvasPage so bindings over the page refresh;
            // the name check stops the nested call from announcing itself again without end.
            if (info != "CanvasPage")
                NotifyPropertyChanged("CanvasPage");
        }

        public ObservableCollection<DocumentElement> CanvasPage
        {
            get { return GetValue<ObservableCollection<DocumentElement>>(); }
            set { SetValue(value); }
        }

        public double DocumentWidth
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public double DocumentHeight
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        public bool EnableInvoicePaid
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool InvoicePaid
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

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

        public bool InvoiceNotPaid
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool EnableClose
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Set by SetPageLayout from the page's index row; holds a blank PageLayoutIndex when the
        /// page name has no row.
        /// </summary>
        public PageLayoutIndex PageIndex { get; private set; }


        public void UpdateDocument(string pageName, string workNumber)
        {
            // Keeps only the work rows whose WorkNumber equals the given one; an unknown number
            // gives an empty array, not null.
            UpdateDocument(pageName, DatabaseFactory.Model<WorkDetails>().Data.Where(x => x.WorkNumber == workNumber).ToArray());
        }

        public void UpdateDocument(string pageName, WorkDetail[] workList)
        {
            // The size is set before the model is built, and UpdateView runs last because it reads
            // the new model.
            SetPageLayout(pageName);

            _documentStatus = new CreateInvoiceModel(_pageLayout.GetItems(pageName).ToArray(), workList);
            UpdateView();
        }

        public void UpdateDocument(string pageName)
        {
            SetPageLayout(pageName);

            _documentStatus = new CreateInvoiceModel(_pageLayout.GetItems(pageName).ToArray());
            UpdateView();
        }

        public void SetPageLayout(string pageName)
        {
            PageIndex = _pageLayout.GetIndexPage(pageName);

            // Sizes come from the A4 layout in device-independent units, about 793.7 wide by
            // 1058.3 high (21cm by 28cm at 96 per inch); any other orientation swaps the two.
            if (PageIndex.PageLayout == PageLayoutType.Portrait)
            {
                DocumentWidth = Printer.PageLayout.A4.Size.Width;
                DocumentHeight = Printer.PageLayout.A4.Size.Height;
            }
            else
            {
                DocumentWidth = Printer.PageLayout.A4.Size.Height;
                DocumentHeight = Printer.PageLayout.A4.Size.Width;
            }
        }


        /// <summary>
        /// Only the stored method's flag is set to true here. The other method flags are cleared,
        /// so none stays ticked from an invoice loaded before.
        /// </summary>
        public override void UpdateView()
        {
            InvoicePaid = _documentStatus.InvoicePaid;
            InvoicePaidByCash = InvoicePaidByCard = InvoicePaidByCheque = false;
            switch (_documentStatus.PaymentMethod)
            {
                case PaymentMethodEnum.Cash:
                    InvoicePaidByCash = true;
                    break;
                case PaymentMethodEnum.Card:
                    InvoicePaidByCard = true;
                    break;
                case PaymentMethodEnum.Cheque:
                    InvoicePaidByCheque = true;
                    break;
            }
            // A freshly loaded invoice starts out not closable even if it is stored as paid; a
            // later change of InvoicePaid, handled in NotifyPropertyChanged, sets it again.
            EnableClose = false;
            // The new collection holds the model's elements, so adding or removing items here
            // leaves the model's own list untouched.
            CanvasPage = new ObservableCollection<DocumentElement>(_documentStatus.Elements);
        }

        /// <summary>
        /// Does nothing until a document has been loaded. Once the invoice is saved the window
        /// closes with true, however it is closed, so its caller reloads the job.
        /// </summary>
        public void SaveInvoice()
        {
            if (_documentStatus == null)
                return;
            // The model saves first and DialogResult is set after, so an exception while saving
            // leaves DialogResult unset.
            _documentStatus.SaveInvoice();
            DialogResult = true;
        }
      
    }
}
