/*
 * Builds a read-only stock browser. All stock items are grouped by group name into root nodes,
 * each holding its items sorted by part number, and selecting a node hands its items to a
 * callback. StockItemViewModel loads this tree on a background task when it is constructed and
 * fills its part-number and description lists from the chosen node. Its two selection properties
 * mirror each other, so picking either shows the item's group, supplier, location and retail
 * price.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.StockViews
{
    public class StockCollection : List<StockControlRootNode>
    {
        public StockCollection(IEnumerable<StockItem> items, Action<StockControlRootNode> updateView)
        {
            // Each distinct group name becomes one node, including a null group name.
            var groups = items.GroupBy(x => x.GroupName).Select(y => new { Key = y.Key, Items = y.ToList() });
            foreach (var item in groups)
            {
                Add(new StockControlRootNode(updateView, item.Key, item.Items));
            }
            // The first group is pushed to the callback at once, so the lists are filled before
            // any selection. Nothing is pushed when there are no items.
            if (Count > 0) updateView.Invoke(this.First());
        }
    }

    public class StockControlRootNode : ViewModel
    {
        private Action<StockControlRootNode> _updateView;
        /// <summary>
        /// The callback is stored and is invoked only when IsSelected is set to true.
        /// </summary>
        public StockControlRootNode(Action<StockControlRootNode> updateView,string key, IEnumerable<StockItem> items)
        {
            GroupName = key;
            Items = new ObservableCollection<StockItem>(items.OrderBy(x => x.PartNumber));
            _updateView = updateView;
        }

        public string GroupName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool IsSelected
        {
            get { return GetValue<bool>(); }
            set
            {
                SetValue(value);
                // Selecting a node pushes its items into the owning view; deselecting one pushes
                // nothing.
                if (value) _updateView?.Invoke(this);
            }
        }

        public ObservableCollection<StockItem> Items { get; }
    }

    public class StockItemViewModel : WindowViewModel
    {
        public StockItemViewModel()
        {
            SearchCommand = new Command(SearchCommandExecute);
            // Started without waiting, so StockList and GroupName are set later, when the
            // background task finishes.
            UpdateViewAsync();
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return true;
        }

        public Command SearchCommand { get; set; }

        public void SearchCommandExecute(object parameter)
        {
            // Opens the search dialog modally; its result is not read here.
            SearchStockView dlg = new SearchStockView();
            dlg.Owner = Win;
            dlg.ShowDialog();
        }

        public void UpdateView(StockControlRootNode node)
        {
            // Two separate collections of the same node items, one behind each of the two pickers.
            Descriptions = new ObservableCollection<StockItem>(node.Items);
            PartNumbers = new ObservableCollection<StockItem>(node.Items);
        }


        public void UpdateView(StockItem value)
        {
            // A group change replaces the lists, so the bound selection passes null.
            if (value == null) return;
            GroupName = value.GroupName;
            // The supplier name is looked up by ID, with the ID as text when no supplier matches.
            Supplier = DatabaseFactory.Model<SupplierDetails>().Data.FirstOrDefault(x => x.ID == value.SupplierID)
                ?.SupplierName ?? value.SupplierID.ToString();
            Location = value.Location;
            Price = value.UnitRetailPrice;
        }

        public async void UpdateViewAsync()
        {
            await Task.Run(() =>
            {
                var items = DatabaseFactory.Model<StockList>().Data;
                // Building StockCollection calls UpdateView on the first group, so Descriptions
                // and PartNumbers are also set from inside this task.
                StockList = new ObservableCollection<StockControlRootNode>(new StockCollection(items, UpdateView));
                GroupName = StockList.FirstOrDefault()?.GroupName;
            });
        }

        public ObservableCollection<StockControlRootNode> StockList
        {
            get { return GetValue<ObservableCollection<StockControlRootNode>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<StockItem> PartNumbers
        {
            get { return GetValue<ObservableCollection<StockItem>>(); }
            set { SetValue(value); }
        }

        public StockItem PartNumber
        {
            get { return GetValue<StockItem>(); }
            set
            {
                SetValue(value);
                // Stores the same item under Description directly instead of through its setter,
                // which would call back into this one.
                SetValue(value, nameof(Description));
                UpdateView(value);
            }
        }

        public ObservableCollection<StockItem> Descriptions
        {
            get { return GetValue<ObservableCollection<StockItem>>(); }
            set { SetValue(value); }
        }

        public StockItem Description
        {
            get { return GetValue<StockItem>(); }
            set
            {
                SetValue(value);
                // Mirrors PartNumber the same way, so both pickers show the same item.
                SetValue(value, nameof(PartNumber));
                UpdateView(value);
            }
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
}
