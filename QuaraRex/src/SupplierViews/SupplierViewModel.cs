/*
 * Drives the supplier maintenance window, made up of a sorted supplier list, a detail control
 * (SupplierContext) for the selected supplier, and add and remove commands. Edits broadcast by the
 * detail control arrive in OnSelectionChanged and are held per supplier ID in _changedDic until
 * Apply writes them all with SetItem. An edit that returns to the stored values drops its entry.
 * Idle ticks derive ApplyData from whether any entry is pending, and Close applies pending edits
 * first. The data models and the event subscription are set up on window load, so the other
 * members depend on that having run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using QuaraRex.Model;
using TallaRio;
using QuaraRex.SupplierViews.Controls;
using System.Linq;
using DatabaseInterface;

namespace QuaraRex.SupplierViews
{
    public class SupplierViewModel : WindowViewModel
    {
        SupplierDetails _supplierDetails = null;
        StockList _stockList = null;
        /// <summary>
        /// Pending edits keyed by supplier ID. Each value is the copy broadcast by the detail
        /// control.
        /// </summary>
        Dictionary<int, SupplierDetail> _changedDic = new Dictionary<int, SupplierDetail>();
        /// <summary>
        /// Whether any stock item refers to the selected supplier, which blocks removal.
        /// </summary>
        bool _hasStockItem = false;

        #region Constructor ...
        public SupplierViewModel() : base()
        {
            AddCommand = new Command(AddCommandExecute);
            RemoveCommand = new Command(RemoveCommandExecute, RemoveCommandCanExecute);
        }
        #endregion

        #region Methods ...
        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            _supplierDetails = DatabaseFactory.Model<SupplierDetails>();
            _stockList = DatabaseFactory.Model<StockList>();
            SupplierContext = new SupplierCtrlModel();
            // The cast fixes T as SupplierDetail. A null item matches neither branch of
            // UpdateView, so the first supplier is selected.
            UpdateView((SupplierDetail)null);
            PropertyCollection.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // Apply is enabled whenever at least one supplier has unsaved edits.
            ApplyData = _changedDic.Count > 0;
            RemoveCommand.RaiseCanExecute();
        }

        void OnSelectionChanged(object sender, PropertyEventArgs e)
        {
            SupplierDetail supplier = (e as SelectedEventArg<SupplierDetail>)?.Item;
            // Other parts raise the same event with other types; an edit with no supplier
            // selected has nothing to change.
            if (supplier == null || SelectedSupplier == null) return;
            // SelectedSupplier is the list item, which edits never touch, so it holds the stored
            // values. If every field matches again, the edit has been undone and its pending entry
            // is dropped.
            if(supplier.SupplierName == SelectedSupplier.SupplierName &&
            supplier.AccountNumber == SelectedSupplier.AccountNumber && 
            supplier.ContactName1 == SelectedSupplier.ContactName1 && 
            supplier.ContactName2 == SelectedSupplier.ContactName2 &&
            supplier.Address == SelectedSupplier.Address && 
            supplier.PostCode == SelectedSupplier.PostCode &&
            supplier.Telephone == SelectedSupplier.Telephone && 
            supplier.Fax == SelectedSupplier.Fax && 
            supplier.WorkPhone == SelectedSupplier.WorkPhone && 
            supplier.Mobile == SelectedSupplier.Mobile && 
            supplier.E_Mail == SelectedSupplier.E_Mail)
            {
                if (_changedDic.ContainsKey(supplier.ID))
                {
                    _changedDic.Remove(supplier.ID);
                }
                return;
            }
            if(!_changedDic.ContainsKey(supplier.ID))
            {
                _changedDic.Add(supplier.ID, supplier);
            }
            // The latest broadcast copy replaces any earlier one for the same ID.
            _changedDic[supplier.ID] = supplier;
        }

        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            base.OnWindowClosed(sender, e);
            PropertyCollection.SelectionChanged -= OnSelectionChanged;
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            // Set during Apply so that rebuilding the list does not reload the detail control.
            if (IgnorePropertyChange) return;

            switch (info)
            {
                case "SelectedSupplier":
                    if (SelectedSupplier != null)
                    {
                        // Shows the pending copy when there is one. For example, after editing A,
                        // selecting B and going back to A, the unsaved edits to A appear again.
                        SupplierDetail supplier = _changedDic.ContainsKey(SelectedSupplier.ID) ? _changedDic[SelectedSupplier.ID] : SelectedSupplier;
                        SupplierContext.UpdateView(supplier);
                        SupplierName = SupplierContext.SupplierName;
                        // Recomputed on every selection so RemoveCommandCanExecute follows the
                        // current supplier.
                        _hasStockItem = _stockList.Data.Any(x => x.SupplierID == SelectedSupplier.ID);
                    }
                    break;
            }
        }

        protected override void ApplyExecute(object parameter)
        {
            if(ApplyData)
            {
                IgnorePropertyChange = true;
                // Saves the position because UpdateView rebuilds the list after saving. The same
                // row, or the nearest valid one, is then reselected.
                int index = SelectedSupplierIndex;
                foreach (int key in _changedDic.Keys)
                {
                    _supplierDetails.SetItem(_changedDic[key]);
                }
                // Cleared only after every pending supplier has been written.
                _changedDic.Clear();
                IgnorePropertyChange = false;
                // Runs after IgnorePropertyChange is cleared, so the new selection reloads the
                // detail control from the saved data.
                UpdateView(index);
            }
            base.ApplyExecute(parameter);
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }

        public override void CloseExecute(object parameter)
        {
            if (ApplyData)
            {
                // Pending edits are written before closing rather than discarded.
                ApplyExecute(parameter);
            }
            base.CloseExecute(parameter);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }
        #endregion

        #region Properties ...
        public Command AddCommand { get; set; }
        void AddCommandExecute(object parameter)
        {
            AddSupplierView dlg = new AddSupplierView();
            dlg.Owner = Win;
            if(dlg.ShowDialog() ?? false)
            {
                // Names are compared trimmed and case-insensitively, so " blue tools " matches an
                // existing "BLUE TOOLS" and reuses its ID instead of adding a new supplier.
                int supplierID = SupplierList.FirstOrDefault(x => x.SupplierName.Trim().ToUpper() == dlg.DataModel.SupplierName.Trim().ToUpper())?.ID ?? -1;
                if(supplierID == -1)
                {
                    // The new record holds only the name. SetItem returns the ID used to select it
                    // below.
                    supplierID = _supplierDetails.SetItem(new SupplierDetail() { SupplierName = dlg.DataModel.SupplierName });
                    DialogResult = true;
                }
                
                // Selection goes through the SupplierDetail branch of UpdateView, which finds the
                // row by name.
                UpdateView(_supplierDetails.GetItem(supplierID));
            }
        }

        public Command RemoveCommand { get; set; }
        public bool RemoveCommandCanExecute(object parameter)
        {
            // A supplier can be removed only when one is selected and no stock item refers to it.
            return SelectedSupplier != null && !_hasStockItem;
        }
        void RemoveCommandExecute(object parameter)
        {
            if (MessageBox.Show(Win, "Do you want to remove \r\n'" + SelectedSupplier.SupplierName + "'", "Remove Supplier", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Remove it from the changed list
                if(_changedDic.ContainsKey(SelectedSupplier.ID))
                {
                    // Dropping its pending edits keeps Apply from writing back the deleted
                    // supplier.
                    _changedDic.Remove(SelectedSupplier.ID);
                }

                // The position is kept for reselection. Deleting the last of 5 suppliers at index
                // 4 leaves 4, so UpdateView selects index 3.
                int index = SelectedSupplierIndex;

                _supplierDetails.DeleteItem(SelectedSupplier.ID);

                UpdateView(index);

                DialogResult = true;
            }
        }
        #endregion

        #region Override Methods ...
        /// <summary>
        /// Rebuilds the sorted list on every call. T may be an int index or a SupplierDetail to
        /// select, and any other item selects the first row.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            SupplierList = new ObservableCollection<SupplierDetail>(_supplierDetails.Data.OrderBy(x => x.SupplierName));
            int index = -1;
            if (item is int)
            {
                index = (int)(object)item;
            }
            else if (item is SupplierDetail)
            {
                SupplierDetail supplier = item as SupplierDetail;
                // Looks up the row by name, not ID. If no name matches, IndexOf(null) gives -1 and
                // the first row is selected.
                index = SupplierList.IndexOf(SupplierList.FirstOrDefault(x => x.SupplierName == supplier.SupplierName));
            }
            // Valid indexes are used as given. An index past the end selects the last row, and -1
            // selects row 0, so an empty list ends up with index 0.
            if(index > -1 && SupplierList.Count > index)
            {
                SelectedSupplierIndex = index;
            }
            else if(SupplierList.Count <= index)
            {
                SelectedSupplierIndex = SupplierList.Count - 1;
            }
            else
            {
                SelectedSupplierIndex = 0;
            }
        }
        #endregion

        #region Dependency Properties ...
        public SupplierCtrlModel SupplierContext
        {
            get { return GetValue<SupplierCtrlModel>(); }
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
        public int SelectedSupplierIndex
        {
            get { return GetInt(); }
            set { SetValue(value); }
        }
        public string SupplierName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        #endregion
    }
}
