/*
 * Backs the backup window. UpdateView turns each connection of a DefaultLoginModel into a tab
 * listing its tables, and the first tab becomes the source. Copy is allowed only when there is a
 * source, a different destination whose database opened, and at least one ticked source table. The
 * idle handler re-queries this so the button follows each tick and choice. Copy opens the copy
 * dialog, owned by this window, with both tabs.
 */
using TallaRio;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DatabaseInterface.Default;

namespace DatabaseInterface.Views
{
    /// <summary>
    /// Database backup: the stored connections, a source whose ticked tables are copied into a
    /// destination
    /// </summary>
    public class SelectDatabaseViewModel : WindowViewModel
    {
        public SelectDatabaseViewModel()
        {
            CopyCommand = new Command(CopyCommandExecute, CopyCommandCanExecute);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            CopyCommand.RaiseCanExecute();
        }

        public Command CopyCommand { get; set; }

        private bool CopyCommandCanExecute(object parameter)
        {
            // The destination's TableModel is null when its database could not be opened, since
            // GetDataTable returns null then.
            return FromItem != null && ToItem != null && FromItem != ToItem
                && ToItem.DatabaseContext.TableModel != null
                && FromItem.DatabaseContext.TableList.Any(x => x.IsChecked);
        }

        private void CopyCommandExecute(object parameter)
        {
            var view = new CopyDataTableView();
            view.Owner = Win;
            view.DataModel.FromItem = FromItem;
            view.DataModel.ToItem = ToItem;
            view.ShowDialog();
        }

        /// <summary>
        /// The connections of the given settings
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            var model = item as DefaultLoginModel;
            // Any other item leaves the tabs as they are.
            if (model == null) return;

            TabList = new ObservableCollection<TabViewModel>(model.GetItems().Select(x => new TabViewModel(x)));
            FromItem = TabList.FirstOrDefault();
        }

        public ObservableCollection<TabViewModel> TabList
        {
            get { return GetValue<ObservableCollection<TabViewModel>>(); }
            set { SetValue(value); }
        }

        public TabViewModel FromItem
        {
            get { return GetValue<TabViewModel>(); }
            set { SetValue(value); }
        }

        public TabViewModel ToItem
        {
            get { return GetValue<TabViewModel>(); }
            set { SetValue(value); }
        }
    }
}
