/*
 * Hosts the invoice document in a window whose data context is taken from the document view and
 * loaded as a Customer Invoice. Close and Print save the invoice first, so a new invoice has its
 * number before it is kept or printed; Cancel and the preview do not save. Print and preview both
 * write the flow document into an in-memory XPS package, and then RefreshInvoice resets the
 * viewer's zoom.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using QuaraRex.Model;
using QuaraRex;
using QuaraRex.Document.Printer;

namespace QuaraRex.Document
{
    /// <summary>
    /// Interaction logic for CreateInvoiceWin.xaml
    /// </summary>
    public partial class CreateInvoiceWin : Window
    {
        #region Constructor
        public CreateInvoiceWin()
        {
            InitializeComponent();

            // DataModel casts this shared context, so it is null when the view does not hold a
            // DocumentPreviewModel.
            DataContext = _document.DataContext;
        }

        public CreateInvoiceWin(string workNumber) : this()
        {
            DataModel.UpdateDocument("Customer Invoice", workNumber);
        }

        public CreateInvoiceWin(WorkDetail[] workList) : this()
        {
            DataModel.UpdateDocument("Customer Invoice", workList);
        }

        public DocumentPreviewModel DataModel 
        {
            get { return DataContext as DocumentPreviewModel; }
        }

        #endregion



        #region Private methods

        /// <summary>
        /// Saving on close keeps edits such as Advice and the payment method.
        /// </summary>
        void OnCloseClick(object sender, RoutedEventArgs e)
        {
            DataModel.SaveInvoice();
            Close();
        }

        void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void OnPrintInvoiceClick(object sender, RoutedEventArgs e)
        {
            // Saving before pagination puts a newly assigned invoice number in the printed copy.
            DataModel.SaveInvoice();

            var doc = ((IDocumentPaginatorSource)_document._flowDoc).DocumentPaginator;

            using (Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite)) {
                Uri uri = new Uri("pack://temp.xps");
                // The fixed URI is removed first because PackageStore.AddPackage throws when that
                // URI is already registered, which it would be on a second print or preview.
                PackageStore.RemovePackage(uri);
                PackageStore.AddPackage(uri, package);

                using (XpsDocument xps = new XpsDocument(package, CompressionOption.NotCompressed, uri.ToString())) {
                    System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xps);
                    writer.Write(doc);
                    FixedDocument fd = xps.GetFixedDocumentSequence().References[0].GetDocument(true);
                                                                                                                
                    PrintDialog pd = new PrintDialog();
                    try {
                        pd.PageRangeSelection = PageRangeSelection.AllPages;
                        pd.UserPageRangeEnabled = true;
                        pd.PrintTicket.PageOrientation = DataModel.PageIndex.PageLayout == PageLayoutType.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
                        bool? doprint = pd.ShowDialog();

                        if (doprint == true) {
                            // Nothing prints if the dialog is cancelled, and a
                            // PrintDialogException is swallowed so the window stays open.
                            pd.PrintDocument(doc, "Invoice");
                        }
                    }
                    catch (PrintDialogException) {
                    }
                }
            }
            RefreshInvoice();
        }

        /// <summary>
        /// Shows the XPS copy in a modal window owned by the main window; any failure while
        /// building or showing it is ignored.
        /// </summary>
        void OnbtnPrintPreviewClick(object sender, RoutedEventArgs e)
        {
            var doc = ((IDocumentPaginatorSource)_document._flowDoc).DocumentPaginator;

            try {
                using (Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite)) {
                    Uri uri = new Uri("pack://temp.xps");
                    PackageStore.RemovePackage(uri);
                    PackageStore.AddPackage(uri, package);

                    using (XpsDocument xps = new XpsDocument(package, CompressionOption.NotCompressed, uri.ToString())) {
                        System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xps);
                        writer.Write(doc);
                        var fd = xps.GetFixedDocumentSequence().References[0].GetDocument(true);

                        var preview = new PrintPreviewWin(DataModel.DocumentWidth, DataModel.DocumentHeight, 70) {
                            Document = fd,
                            Owner = Application.Current.MainWindow
                        };

                        preview.ShowDialog();
                    }
                }

                doc = null;
            }
            catch {
            }
            RefreshInvoice();
        }

        /// <summary>
        /// Setting the zoom to 1 and back makes the viewer lay the document out again after it was
        /// paginated for output.
        /// </summary>
        private void RefreshInvoice()
        {
            double scale = _document._docViwer.Zoom;
            _document._docViwer.Zoom = 1;
            _document._docViwer.Zoom = scale;
        }



        #endregion
    }
}
