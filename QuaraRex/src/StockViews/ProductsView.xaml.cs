/*
 * Runs a stock-product editing window. The selected supplier decides which stock rows are listed.
 * Edits reported for the selected row through PropertyCollection.SelectionChanged are held as
 * pending changes, keyed by product ID, until Apply or Close writes them to the stock list. Window
 * load builds the supplier list and subscribes to the event, and window close unsubscribes.
 * NotifyPropertyChanged rebuilds the product list when the supplier changes and refreshes the
 * product detail model when the product changes. The add, remove and search commands open dialogs
 * or write to the stock list, then reselect a row through UpdateView.
 */
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuaraRex.StockViews.Controls;
using QuaraRex.Views;

namespace QuaraRex.StockViews
{
    public class ProductsViewModel : WindowViewModel
    {
        /// <summary>
        /// Shared stock model: Apply, Add and Remove write through SetItem and DeleteItem, and
        /// UpdateView reads its Data to build the product list.
        /// </summary>
        private StockList _stockList = DatabaseFactory.Model<StockList>();
        /// <summary>
        /// Pending edits keyed by product ID, holding the last reported copy. An entry is dropped
        /// when a later report matches the selected product again, when that product is removed, or
        /// after Apply writes it.
        /// </summary>
        private Dictionary<int, StockItem> _changedDic = new Dictionary<int, StockItem>();

        public ProductsViewModel()
        {
            AddCommand = new Command(AddCommandExecute);
            RemoveCommand = new Command(RemoveCommandExecute, RemoveCommandCanExecute);
            SearchCommand = new Command(SearchCommandExecute);
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            ProductContext = new ProductCtrlModel();
            // Suppliers are sorted by name and the first is selected. The SelectedSupplier case in
            // NotifyPropertyChanged rebuilds the product list with index -1, which selects the
            // first row.
            SupplierList = new ObservableCollection<SupplierDetail>(DatabaseFactory.Model<SupplierDetails>().Data.OrderBy(x => x.SupplierName));
            SelectedSupplier = SupplierList.FirstOrDefault();
            // Subscribed here and unsubscribed in OnWindowClosed, so the handler is attached only
            // while the window is open.
            PropertyCollection.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            base.OnWindowClosed(sender, e);
            PropertyCollection.SelectionChanged -= OnSelectionChanged;
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // ApplyData is recomputed on every idle pass from the pending edits, and
            // ApplyCanExecute and CloseExecute both read it.
            ApplyData = _changedDic.Count > 0;
            // RemoveCommandCanExecute depends on SelectedProduct, so its enabled state is
            // re-queried here.
            RemoveCommand.RaiseCanExecute();
        }

        private void OnSelectionChanged(object sender, PropertyEventArgs e)
        {
            var args = e as SelectedEventArg<StockItem>;
            // Other parts raise the same event with other types.
            if (args == null) return;
            var product = args.Item;
            // Only reports about the currently selected product are tracked; reports for any other
            // ID are ignored.
            if (product.ID != SelectedProduct?.ID) return;

            // If every compared field equals the selected product's value, the edit counts as
            // undone, and any pending entry for that ID is discarded.
            if (product.GroupName == SelectedProduct.GroupName &&
                product.Location == SelectedProduct.Location &&
                product.SupplierID == SelectedProduct.SupplierID &&
                product.SupplierName == SelectedProduct.SupplierName &&
                product.PartNumber == SelectedProduct.PartNumber &&
                product.LabourItem == SelectedProduct.LabourItem &&
                product.Description == SelectedProduct.Description &&
                product.MinimumStock == SelectedProduct.MinimumStock &&
                product.MaximumStock == SelectedProduct.MaximumStock &&
                product.ReorderStock == SelectedProduct.ReorderStock &&
                product.QTYinStock == SelectedProduct.QTYinStock &&
                product.QTYDemand == SelectedProduct.QTYDemand &&
                product.UnitTradePrice == SelectedProduct.UnitTradePrice &&
                product.MarkUp == SelectedProduct.MarkUp &&
                product.UnitRetailPrice == SelectedProduct.UnitRetailPrice)
            {
                if (_changedDic.ContainsKey(product.ID)) _changedDic.Remove(product.ID);
                return;
            }

            // Otherwise the entry is added or overwritten, so the dictionary keeps the latest
            // reported copy.
            if (!_changedDic.ContainsKey(product.ID))
                _changedDic.Add(product.ID, product);
            _changedDic[args.Item.ID] = product;
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            switch (info)
            {
                case nameof(SelectedSupplier):
                    UpdateView(-1);
                    break;
                case nameof(SelectedProduct):
                    var product = SelectedProduct;
                    if (product != null)
                    {
                        // Shows the pending edited copy when one exists, so unapplied edits
                        // reappear when the row is selected again.
                        product = _changedDic.ContainsKey(product.ID) ? _changedDic[product.ID] : product;
                        ProductName = product.PartNumber + "- " + product.Description;
                    }
                    else ProductName = "??";

                    // Reached with null too, when no product is selected.
                    ProductContext.UpdateView(product);
                    break;
            }
        }

        protected override void ApplyExecute(object parameter)
        {
            if (ApplyData)
            {
                IgnorePropertyChange = true;
                // Row position saved before writing, so the rebuilt list reselects the same
                // position.
                var index = SelectedProductIndex;

                foreach (var item in _changedDic.Keys)
                {
                    _stockList.SetItem(_changedDic[item]);
                }
                _changedDic.Clear();

                IgnorePropertyChange = false;

                UpdateView(index);
            }

            // The base apply runs whether or not anything was written.
            base.ApplyExecute(parameter);
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }

        public override void CloseExecute(object parameter)
        {
            // If ApplyData is set, pending edits are written before the base close runs.
            if (ApplyData)
                ApplyExecute(parameter);
            base.CloseExecute(parameter);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }

        public Command AddCommand { get; set; }
        private void AddCommandExecute(object parameter)
        {
            var dlg = new AddProductsView { Owner = Win };
            // The dialog is preset with the current supplier and the selected product's group, or
            // null when no product is selected.
            dlg.DataModel.SelectedSupplier = SelectedSupplier;
            dlg.DataModel.SelectedGroupName = SelectedProduct?.GroupName;
            if (dlg.ShowDialog() == true)
            {
                // A stock search reloads the rows, so the supplier and the product are taken from
                // this view's own lists by ID.
                SelectedSupplier = SupplierList.FirstOrDefault(x => x.ID == dlg.DataModel.SelectedSupplier.ID);

                // Looks for an existing row with the same group and part number whose supplier
                // matches by ID or by name. The result is -1 when no row matches.
                var id = ProductList.FirstOrDefault(
                    x => ((x.SupplierID == SelectedSupplier.ID || x.SupplierName == SelectedSupplier.SupplierName) &&
                          (x.GroupName == dlg.DataModel.GroupName && x.PartNumber == dlg.DataModel.PartNumber))
                    )?.ID ?? -1;

                if (id == -1)
                {
                    // No match: a new item with only supplier, group and part number is stored.
                    // The ID returned by SetItem is used, and the list is rebuilt with that item
                    // selected.
                    id = _stockList.SetItem(new StockItem
                    {
                        SupplierID = SelectedSupplier.ID,
                        SupplierName = SelectedSupplier
                            .SupplierName,
                        GroupName = dlg.DataModel.GroupName,
                        PartNumber = dlg.DataModel.PartNumber,
                    });
                    UpdateView(_stockList.GetItem(id));
                    DialogResult = true;
                }

                // Selects by ID in the current list, for both an existing and a newly created row.
                SelectedProduct = ProductList.FirstOrDefault(x => x.ID == id);
            }
        }

        public Command RemoveCommand { get; set; }
        public bool RemoveCommandCanExecute(object parameter)
        {
            return SelectedProduct != null;
        }

        private void RemoveCommandExecute(object parameter)
        {
            if (MessageBox.Show(Win, "Do you want to remove \r\n'" + SelectedSupplier.SupplierName + "->" + ProductName + "'", "Remove Supplier", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A deleted product's pending edit is discarded, so a later Apply cannot write it
                // back.
                if (_changedDic.ContainsKey(SelectedProduct.ID))
                    _changedDic.Remove(SelectedProduct.ID);

                var index = SelectedProductIndex;
                _stockList.DeleteItem(SelectedProduct.ID);
                // Selects the row above the removed one. For example, removing index 3 passes 2,
                // and removing index 0 passes -1, which UpdateView turns into index 0.
                UpdateView(index - 1);
                DialogResult = true;
            }
        }

        public Command SearchCommand { get; set; }

        private void SearchCommandExecute(object parameter)
        {
            var dlg = new SearchStockView();
            dlg.Owner = Win;
            // The dialog preselects the current product by ID; -1 means none.
            dlg.DataModel.ID = SelectedProduct?.ID ?? -1;
            dlg.ShowDialog();

            // Read however the dialog was closed. The supplier is matched by ID in this view's
            // list, and it becomes null when the dialog has no supplier.
            SelectedSupplier = SupplierList.FirstOrDefault(x => x.ID == dlg.DataModel.SelectedSupplier?.ID);
            SelectedProduct = dlg.DataModel.SelectedStockItem;
        }

        public override void UpdateView<T>(T item)
        {
            // With no supplier (none stored yet) there is no product list.
            if (SelectedSupplier == null) return;
            // Products are first matched by supplier name.
            var items = _stockList.Data.Where(x => x.SupplierName == SelectedSupplier.SupplierName);
            // With no name match, every row stored under this supplier's ID gets the supplier name
            // written and saved, behind a progress window. The list is then queried again by name.
            if (items.Count() < 1)
            {
                items = _stockList.Data.Where(x => x.SupplierID == SelectedSupplier.ID);
                var dlg = MessageWindow.ShowProgressBarView("Wait ", items.Count());
                // ToArray takes the rows before the loop, so the lazy query over Data is not
                // enumerated while SetItem writes.
                foreach (var product in items.ToArray())
                {
                    dlg.IncrementProgressBar();
                    product.SupplierName = SelectedSupplier.SupplierName;
                    _stockList.SetItem(product);
                }
                items = _stockList.Data.Where(x => x.SupplierName == SelectedSupplier.SupplierName);
                dlg.Close();
                dlg = null;
            }
            ProductList = new ObservableCollection<StockItem>(items);

            var newIndex = -1;
            // item may be a row index or a StockItem. Any other type, or a StockItem that is not
            // in the list, leaves -1.
            if (item is int)
            {
                newIndex = Convert.ToInt32(item);
            }
            else if (item is StockItem)
            {
                var stockItem = item as StockItem;
                newIndex = ProductList.IndexOf(ProductList.FirstOrDefault(x => x.ID == stockItem.ID));
            }

            // An in-range index is used as is, one that is too large selects the last row, and a
            // negative one selects 0. Example with 5 rows: 7 gives 4 and -1 gives 0; with 0 rows,
            // index 0 gives -1.
            if (newIndex > -1 && ProductList.Count > newIndex)
            {
                SelectedProductIndex = newIndex;
            }
            else
            {
                if (ProductList.Count <= newIndex)
                    SelectedProductIndex = ProductList.Count - 1;
                else
                    SelectedProductIndex = 0;
            }
        }

        public ProductCtrlModel ProductContext
        {
            get { return GetValue<ProductCtrlModel>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<SupplierDetail> SupplierList
        {
            get { return GetValue<ObservableCollection<SupplierDetail>>(); }
            set { SetValue(value); }
        }

        public SupplierDetail SelectedSupplier
        {
            get { return GetValue<SupplierDetail>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<StockItem> ProductList
        {
            get { return GetValue<ObservableCollection<StockItem>>(); }
            set { SetValue(value); }
        }

        public StockItem SelectedProduct
        {
            get { return GetValue<StockItem>(); }
            set { SetValue(value); }
        }


        public int SelectedProductIndex
        {
            get { return GetInt(); }
            set { SetValue(value); }
        }

        public string ProductName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string SupplierName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
    }

    public partial class ProductsView : Window
    {
        public ProductsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is not a ProductsViewModel.
        /// </summary>
        public ProductsViewModel DataModel => DataContext as ProductsViewModel;
    }
}
