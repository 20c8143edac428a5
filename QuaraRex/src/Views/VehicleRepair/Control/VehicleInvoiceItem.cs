/*
 * View model for one editable invoice line, loaded from a WorkDetail and written back into that
 * same object by NewWorkDetail. The quantity is kept three ways (StrQTY as text, DQTY as a number,
 * QTY as a whole number), and NotifyPropertyChanged chains them. Parsing StrQTY sets DQTY, DQTY
 * sets QTY by truncation, and a change to QTY, UnitPrice or VAT recomputes Total and calls
 * RefreshView. Price and VAT are held as text and parsed in the current culture when needed, and
 * the owner supplies the RemoveRow and RefreshView callbacks.
 */
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.StockViews;
using TallaRio;
using System;
using System.Globalization;
using System.Windows;

namespace QuaraRex.Views.VehicleRepair.Control
{
    public class VehicleInvoiceItem : ViewModel
    {
        public Command PartNumberCommand { get; set; }
        /// <summary>
        /// Fills the line from the chosen stock item and raises a quantity under 1 to 1. Writing
        /// StrQTY from QTY then makes the whole-number quantity the one that is shown and parsed.
        /// </summary>
        public void PartNumberCommandExecute(object param)
        {
            SearchStockView searchStockView = new SearchStockView();
            searchStockView.Owner = Application.Current.MainWindow;
            if (searchStockView.ShowDialog() == true)
            {
                PartNumber = searchStockView.DataModel.SelectedStockItem.PartNumber;
                Description = searchStockView.DataModel.SelectedStockItem.Description;
                // The price goes in with the current culture's formatting, as the constructor
                // loads it.
                UnitPrice = searchStockView.DataModel.SelectedStockItem.UnitRetailPrice.ToString();
                if (QTY < 1)
                {
                    QTY = 1;
                }
                StrQTY = QTY.ToString();
            }
        }
        public Command RemoveRowCommand { get; set; }
        public void RemoveRowCommandExecute(object param)
        {
            // Asks for confirmation first; the row does not remove itself but only signals its
            // owner through RemoveRow.
            if (MessageBox.Show("Do you want to delete invoice item ?", "Delete Invoice Item", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                RemoveRow?.Invoke(this);
            }
        }

        /// <summary>
        /// Set by the owner. RemoveRow is invoked after the user confirms deletion, and RefreshView
        /// after Total is recomputed.
        /// </summary>
        public Action<VehicleInvoiceItem> RemoveRow;
        public Action<VehicleInvoiceItem> RefreshView;
        public VehicleInvoiceItem(WorkDetail workItem)
        {
            PartNumber = workItem.PartNumber;
            Description = workItem.Description;
            QTY = workItem.Qty;
            // A stored DQty of 0 falls back to the whole-number Qty, so Qty 3 with DQty 0 loads as
            // 3.
            DQTY = workItem.DQty == 0 ? QTY : workItem.DQty;
            StrQTY = DQTY.ToString();
            // "N" formatting in the current culture adds group separators, so 1234.5 becomes
            // "1,234.50" in English; UnitPriceDouble parses it again in the same culture.
            UnitPrice = workItem.UnitPrice.ToString("N");
            SupplierInvoice = workItem.SupplierInvoice;
            VAT = workItem.VAT.ToString("N");
            // The stored total is shown rounded to two places, not recomputed here.
            Total = Math.Round(workItem.Total , 2);
            WorkItem = workItem;

            PartNumberCommand = new Command(PartNumberCommandExecute);

            RemoveRowCommand = new Command(RemoveRowCommandExecute);
        }
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            // Setters that run in the constructor before WorkItem is assigned return here, so
            // loading a line keeps its stored total instead of recomputing it.
            if (WorkItem == null)
            {
                return;
            }
            switch (info)
            {
                case "UnitPrice":
                case "VAT":
                case "QTY":
                    {
                        // Price times DQTY is rounded to two places, then VAT is added as a
                        // percentage: unit price 10, DQTY 3 and VAT 20 give 30 + 6 = 36. A VAT of
                        // 0 or unparsable text adds nothing.
                        double total = Math.Round(UnitPriceDouble() * DQTY, 2);
                        if (VatDouble() > 0)
                        {
                            total = total + (total * VatDouble() / 100);
                        }
                        Total = total;
                        RefreshView?.Invoke(this);
                        break;
                    }
                case "DQTY":
                    {
                        // The cast truncates, so 2.7 becomes 2, while the total itself is computed
                        // from DQTY.
                        QTY = (int)DQTY;
                        break;
                    }
                case "StrQTY":
                    {
                        double dQty;
                        // Text that does not parse, such as an empty field, leaves DQTY as it was.
                        if (double.TryParse(StrQTY, out dQty))
                        {
                            DQTY = dQty;
                        }
                        break;
                    }
                default: break;
            }
        }

        #region Properties
        public string PartNumber { get { return Getstring("PartNumber"); } set { SetValue("PartNumber", value); } }
        public string Description { get { return Getstring("Description"); } set { SetValue("Description", value); } }
        public int QTY { get { return GetValue<int>("QTY"); } set { SetValue("QTY", value); } }
        public double DQTY { get { return GetValue<double>("DQTY"); } set { SetValue("DQTY", value); } }
        public string StrQTY { get { return Getstring("StrQTY"); } set { SetValue("StrQTY", value); } }
        public string UnitPrice { get { return Getstring("UnitPrice"); } set { SetValue("UnitPrice", value); } }
        public string VAT { get { return Getstring("VAT"); } set { SetValue("VAT", value); } }
        public double Total { get { return GetValue<double>("Total"); } set { SetValue("Total", value); } }
        public string SupplierInvoice { get { return Getstring("SupplierInvoice"); } set { SetValue("SupplierInvoice", value); } }
        public WorkDetail WorkItem { get; set; }
        #endregion properties

        #region methods

        /// <summary>
        /// Compares against the loaded WorkDetail, using the parsed price and VAT rounded to two
        /// places; it relies on WorkItem, which the constructor sets.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return PartNumber != WorkItem.PartNumber
                    || Description != WorkItem.Description
                    || QTY != WorkItem.Qty
                    || DQTY != WorkItem.DQty
                    || UnitPriceDouble() != WorkItem.UnitPrice
                    || VatDouble() != WorkItem.VAT
                    || Total != WorkItem.Total;
            }
        }
        /// <summary>
        /// Unparsable text counts as 0 rather than failing, and a parsed value is rounded to two
        /// places.
        /// </summary>
        public double UnitPriceDouble()
        {
            double unitPrice;
            if (double.TryParse(UnitPrice, out unitPrice))
            {
                return Math.Round(unitPrice, 2);
            }
            return 0;
        }
        public double VatDouble()
        {
            double vat;
            if (double.TryParse(VAT, out vat))
            {
                return Math.Round(vat, 2);
            }
            return 0;
        }

        /// <summary>
        /// Updates and returns the row's own WorkItem rather than a new object. Header fields come
        /// from the given work item, and line values from this row's properties.
        /// </summary>
        public WorkDetail NewWorkDetail(WorkDetail workItem)
        {
            WorkItem.CustomerName = workItem.CustomerName;
            WorkItem.CarRegNumber = workItem.CarRegNumber;
            WorkItem.WorkNumber = workItem.WorkNumber;
            WorkItem.WorkDateTime = workItem.WorkDateTime;
            WorkItem.MOTCompletedBy = workItem.MOTCompletedBy;
            WorkItem.Mechanic = workItem.Mechanic;
            WorkItem.PartNumber = PartNumber;
            WorkItem.Description = Description;
            WorkItem.Qty = QTY;
            WorkItem.DQty = DQTY;
            WorkItem.UnitPrice = UnitPriceDouble();
            WorkItem.VAT = VatDouble();
            WorkItem.Total = Total;
            return WorkItem;
        }
        #endregion methods
    }
}
