/*
 * Runs a stock search dialog. Stock and supplier data are read when the model is created, and the
 * full list is shown sorted by group on load. Any change to the three search texts refilters the
 * list by case-insensitive prefix. The chosen item fills the detail fields and ID, and the idle
 * handler sets DialogResult from whether an item is selected. Callers set ID before showing the
 * dialog to preselect an item and read SelectedStockItem and SelectedSupplier afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using System.Collections.Generic;
using System.Windows;

namespace QuaraRex.StockViews
{
    public class SearchStockViewModel : WindowViewModel
    {
        /// <summary>
        /// Fetched when the model is constructed; every search filters these sequences.
        /// </summary>
        private IEnumerable<StockItem> _stockDetails = DatabaseFactory.Model<StockList>().GetItems();
        private IEnumerable<SupplierDetail> _supplierDetails = DatabaseFactory.Model<SupplierDetails>().GetItems();

        public SearchStockViewModel()
        {
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // DialogResult follows the selection on each idle pass, and the close command is
            // re-queried.
            DialogResult = SelectedStockItem != null;
            CloseCommand.RaiseCanExecute();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            StockList = new ObservableCollection<StockItem>(_stockDetails.OrderBy(x => x.GroupName));
            // Preselects the item whose ID the caller set; -1 or an unknown ID leaves no
            // selection.
            SelectedStockItem = StockList.FirstOrDefault(x => x.ID == ID);
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            switch (info)
            {
                // All three search texts share one filter, so changing any one re-applies all
                // three.
                case nameof(SearchPartNumber):
                case nameof(SearchGroupName):
                case nameof(SearchDescription):
                    StockList = new ObservableCollection<StockItem>(_stockDetails
                        .Where(x =>
                        {
                            // An empty search text passes. A non-empty one passes only if the
                            // field is at least as long and starts with it, ignoring case. For
                            // example, "ab" matches "ABC-1" but not "A".
                            var description = string.IsNullOrEmpty(SearchDescription);
                            var group = string.IsNullOrEmpty(SearchGroupName);
                            var part = string.IsNullOrEmpty(SearchPartNumber);
                            if (!part && (x.PartNumber.Length >= SearchPartNumber?.Length))
                            {
                                    part = x.PartNumber.Substring(0, SearchPartNumber.Length).ToUpper() == SearchPartNumber.ToUpper();
                           }
                            if (!description && (x.Description.Length >= SearchDescription?.Length))
                            {
                                description = x.Description.Substring(0, SearchDescription.Length).ToUpper() == SearchDescription.ToUpper();
                            }
                            if (!group && (x.GroupName.Length >= SearchGroupName?.Length))
                            {
                                    group = x.GroupName.Substring(0, SearchGroupName.Length).ToUpper() == SearchGroupName.ToUpper();
                            }
                            // An item is kept only if all three tests pass.
                            return part && group && description;
                        }).OrderBy(x => x.GroupName));
                    
                    // A single remaining match is selected automatically. Otherwise the current ID
                    // stays selected if it is still listed, else the selection becomes null.
                    SelectedStockItem = StockList.Count == 1
                        ? StockList.First()
                        : StockList.FirstOrDefault(x => x.ID == ID);
                    break;
                case nameof(SelectedStockItem):
                    // UpdateView ignores null, so clearing the selection keeps the last details
                    // shown.
                    UpdateView(SelectedStockItem);
                    break;
            }
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }

        public void UpdateView(StockItem value)
        {
            if (value == null) return;
            // ID is updated so a later refilter keeps this item selected when it still matches.
            ID = value.ID;
            GroupName = value.GroupName;
            PartNumber = value.PartNumber;
            Description = value.Description;

            SelectedSupplier = _supplierDetails.FirstOrDefault(x => x.ID == value.SupplierID);
            // Falls back to the supplier ID as text when no supplier has that ID.
            Supplier = SelectedSupplier?.SupplierName ?? value.SupplierID.ToString();
            Location = value.Location;
            Price = value.UnitRetailPrice;
        }

        public ObservableCollection<StockItem> StockList
        {
            get { return GetValue<ObservableCollection<StockItem>>(); }
            set { SetValue(value); }
        }

        public StockItem SelectedStockItem
        {
            get { return GetValue<StockItem>(); }
            set { SetValue(value); }
        }

        public int SelectedStockIndex
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public SupplierDetail SelectedSupplier
        {
            get { return GetValue<SupplierDetail>(); }
            set { SetValue(value); }
        }

        public string SearchPartNumber
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string SearchDescription
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string SearchGroupName
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }


        /// <summary>
        /// A plain property: ProductsView sets it before showing the dialog, and the filter reads
        /// it to keep the selection.
        /// </summary>
        public int ID { get; set; }

        public string PartNumber
        {
            get { return Getstring();}
            set { SetValue(value); }
        }

        public string Description
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public string GroupName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Supplier
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Location
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public double Price
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }
    }

    public partial class SearchStockView : Window
    {
        public SearchStockView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is not a SearchStockViewModel.
        /// </summary>
        public SearchStockViewModel DataModel => DataContext as SearchStockViewModel;
    }
}
