/*
 * Backs a dialog that collects a new product's part number, group and supplier. When it is built,
 * it loads the suppliers sorted by name and the existing group names from the database models.
 * Closing is allowed only once all three values are set, and it marks the dialog as confirmed.
 * Each idle tick re-queries both commands so the buttons follow the user's edits.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using QuaraRex.Model;
using TallaRio;
using System.Linq;
using DatabaseInterface;

namespace QuaraRex.StockViews
{
    public class AddProductsViewModel : WindowViewModel
    {
        public AddProductsViewModel() : base()
        {
            SupplierList = new ObservableCollection<SupplierDetail>(DatabaseFactory.Model<SupplierDetails>().Data.OrderBy(x => x.SupplierName));
            // Group names are sorted and each is listed once, so rows in groups B, A, B give the
            // list A, B.
            GroupNameList = new ObservableCollection<string>(
                DatabaseFactory.Model<StockList>().Data.OrderBy(x => x.GroupName).Select(x => x.GroupName).Distinct());
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            // Re-evaluates the apply and close commands on every idle tick, because field edits do
            // not trigger a re-query themselves.
            ApplyCommand.RaiseCanExecute();
            CloseCommand.RaiseCanExecute();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            // An empty string counts as missing here, but a value of only spaces passes.
            return !string.IsNullOrEmpty(PartNumber) && !string.IsNullOrEmpty(GroupName) && SelectedSupplier != null;
        }

        public override void CloseExecute(object parameter)
        {
            // Set before the base close so the caller sees the dialog as confirmed.
            DialogResult = true;
            base.CloseExecute(parameter);
        }
        
        public ObservableCollection<SupplierDetail> SupplierList
        {
            get { return GetValue<ObservableCollection<SupplierDetail>>(); }
            set { SetValue(value); }
        }
        public SupplierDetail SelectedSupplier
        {
            get { return GetValue<SupplierDetail>(); }
            // Assigning null keeps the current supplier, so a cleared list selection does not drop
            // the chosen one.
            set { SetValue(value ?? SelectedSupplier); }
        }
        public ObservableCollection<string> GroupNameList
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// The group is typed or chosen in one field, so a chosen name is the group name.
        /// </summary>
        public string SelectedGroupName
        {
            get { return GroupName; }
            set { GroupName = value; }
        }
        public string GroupName
        {
            get { return Getstring(); }
            set { SetValue(value); } 
        }
        public string PartNumber
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
    }
}
