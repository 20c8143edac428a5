/*
 * Backs a product editing control by mirroring bound text and flag properties into a private
 * StockItem. While IgnorePropertyChange is false, each change then publishes that item through
 * PropertyCollection.FireSelectionChanged. NotifyPropertyChanged is the hub: it parses numeric
 * text, with bad text becoming 0, copies the chosen supplier's ID and name, and recomputes the
 * retail price when the trade price or markup changes. UpdateView loads an existing StockItem by
 * clearing state with Reset and then setting every property under IgnorePropertyChange, so the
 * item is filled but not published until a later change. The supplier list is read once from the
 * database in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.StockViews.Controls
{
    public class ProductCtrlModel : ViewModel
    {
         #region Private Fields
        /// <summary>
        /// The item being edited. Reset replaces it with a new instance, so a reference published
        /// earlier is not the one that later edits change.
        /// </summary>
        private StockItem _product = new StockItem();
        #endregion

        #region Public Interface
        public ObservableCollection<SupplierDetail> SupplierList
        {
            get { return GetValue<ObservableCollection<SupplierDetail>>();  }
            set { SetValue(value); }
        }

        public SupplierDetail SelectedSupplier
        {
            get { return GetValue<SupplierDetail>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Suppliers are loaded once, ordered by name. Selecting the first one runs the
        /// SelectedSupplier case, so a new product starts with that supplier's ID and name, or
        /// keeps the defaults when the list is empty.
        /// </summary>
        public ProductCtrlModel()
        {
            SupplierList = new ObservableCollection<SupplierDetail>(DatabaseFactory.Model<SupplierDetails>().Data.OrderBy(x => x.SupplierName));
            SelectedSupplier = SupplierList.FirstOrDefault();
        }


        /// <summary>
        /// ID reads and writes _product directly instead of going through GetValue and SetValue, so
        /// setting it raises no change of its own.
        /// </summary>
        public int ID
        {
            get { return _product.ID; }
            private set { _product.ID = value; }
        }

        public string GroupName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Location
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Unlike SupplierName, this value has no case in NotifyPropertyChanged and is never copied
        /// into _product.
        /// </summary>
        public string Supplier
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public int SupplierID
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public string SupplierName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string PartNumber
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool LabourItem
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Stock counts and prices are held as text so the bound field can hold partial input;
        /// NotifyPropertyChanged parses them into the numeric fields of _product.
        /// </summary>
        public string MinimumStock
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string MaximumStock
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ReorderStock
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string QTYinStock
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string QTYDemand
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string UnitTradePrice
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string MarkUp
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// This is output only: CalculateRetailPrice writes it, and the switch has no case for it,
        /// so edits to it never reach _product.
        /// </summary>
        public string UnitRetailPrice
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        #endregion

        /// <summary>
        /// The base notification runs first, then the named property is mirrored into _product. The
        /// switch runs even while IgnorePropertyChange is set, which is what lets UpdateView and
        /// Reset fill _product.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                // The chosen supplier is written to the product.
                case "SelectedSupplier":
                    // An empty supplier list or an unmatched ID leaves SelectedSupplier null, and
                    // then the current SupplierID and SupplierName are kept.
                    if (SelectedSupplier == null) break;
                    SupplierID = SelectedSupplier.ID;
                    SupplierName = SelectedSupplier.SupplierName;
                    break;

                case "GroupName":
                    _product.GroupName = GroupName;
                    break;

                case "Location":
                    _product.Location = Location;
                    break;

                case "SupplierID":
                    _product.SupplierID = SupplierID;
                    break;

                case "SupplierName":
                    _product.SupplierName = SupplierName;
                    break;

                case "PartNumber":
                    _product.PartNumber = PartNumber;
                    break;

                case "LabourItem":
                    _product.LabourItem = LabourItem;
                    break;

                case "Description":
                    _product.Description = Description;
                    break;

                case "MinimumStock":
                    // Text that is empty or not a number (while it is typed) counts as 0.
                    _product.MinimumStock = int.TryParse(MinimumStock, out var minimumStock) ? minimumStock : 0;
                    break;

                case "MaximumStock":
                    _product.MaximumStock = int.TryParse(MaximumStock, out var maximumStock) ? maximumStock : 0;
                    break;

                case "ReorderStock":
                    _product.ReorderStock = int.TryParse(ReorderStock, out var reorderStock) ? reorderStock : 0;
                    break;

                case "QTYinStock":
                    _product.QTYinStock = int.TryParse(QTYinStock, out var qtyInStock) ? qtyInStock : 0;
                    break;

                case "QTYDemand":
                    _product.QTYDemand = int.TryParse(QTYDemand, out var qtyDemand) ? qtyDemand : 0;
                    break;

                // Either price input recalculates the retail price from both stored values, so the
                // order in which trade price and markup arrive does not matter.
                case "UnitTradePrice":
                    _product.UnitTradePrice = double.TryParse(UnitTradePrice, out var unitTradePrice) ? unitTradePrice : 0;
                    CalculateRetailPrice();
                    break;

                case "MarkUp":
                    _product.MarkUp = double.TryParse(MarkUp, out var markUp) ? markUp : 0;
                    CalculateRetailPrice();
                    break;
            }

            // The whole item is sent, not just the changed field; loads set the flag so that a
            // full reload is not published field by field.
            if (!IgnorePropertyChange)
                PropertyCollection.FireSelectionChanged(_product);
        }

        /// <summary>
        /// Reset runs before the type check, so a null item, or one that is not a StockItem, leaves
        /// the control in its cleared state.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            base.UpdateView(item);

            var value = item as StockItem;
            Reset();
            if (value == null) return;
            // The flag is set again because Reset clears it on exit.
            IgnorePropertyChange = true;
            ID = value.ID;
            GroupName = value.GroupName;
            Location = value.Location;
            // SupplierID and SupplierName are set before SelectedSupplier, so a matching list
            // entry overrides them and an unmatched ID leaves the item's own values.
            SupplierID = value.SupplierID;
            SupplierName = value.SupplierName;
            SelectedSupplier = SupplierList.FirstOrDefault(x => x.ID == value.SupplierID);
            PartNumber = value.PartNumber;
            LabourItem = value.LabourItem;
            Description = value.Description;
            MinimumStock = value.MinimumStock.ToString();
            MaximumStock = value.MaximumStock.ToString();
            ReorderStock = value.ReorderStock.ToString();
            QTYinStock = value.QTYinStock.ToString();
            QTYDemand = value.QTYDemand.ToString();
            // UnitTradePrice and MarkUp each trigger CalculateRetailPrice, so UnitRetailPrice is
            // recomputed here and never copied from the item.
            UnitTradePrice = value.UnitTradePrice.ToString();
            MarkUp = value.MarkUp.ToString();
            IgnorePropertyChange = false;
        }

        /// <summary>
        /// MarkUp is a percentage of the trade price: a trade price of 20 with a markup of 25 gives
        /// 25 / 100 × 20 = 5, so the retail price is 25 and the text shows "25.00".
        /// </summary>
        private void CalculateRetailPrice()
        {
            double markup = _product.MarkUp / 100 * _product.UnitTradePrice;
            _product.UnitRetailPrice = markup + _product.UnitTradePrice;
            UnitRetailPrice = String.Format("{0:0.00}", _product.UnitRetailPrice);
        }

        /// <summary>
        /// Clears the editor with publishing suppressed. The new StockItem is created before the
        /// setters run, so their defaults land in it; ID and SupplierID get -1 rather than 0.
        /// </summary>
        private void Reset()
        {
            IgnorePropertyChange = true;
            _product = new StockItem();
            ID = -1;
            GroupName = String.Empty;
            Location = String.Empty;
            SupplierID = -1;
            SupplierName = String.Empty;
            PartNumber = String.Empty;
            LabourItem = false;
            Description = String.Empty;
            MinimumStock = "0";
            MaximumStock = "0";
            ReorderStock = "0";
            QTYinStock = "0";
            QTYDemand = "0";
            UnitTradePrice = "0";
            MarkUp = "0";
            UnitRetailPrice = "0";
            IgnorePropertyChange = false;
    }
}
}
