/*
 * Copies a set of named data tables into a destination database list and shows one progress row
 * per table. UpdateView must first receive the table dictionary, which builds the progress rows
 * against the current Destination. Once the window loads, each row runs on its own background
 * task, counts its rows and passes its table name to Destination when it finishes. The cancel
 * command is enabled only when no row is still running, and closing the window saves a dated copy
 * of the file at DestinationPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuaraRex.ViewModels;
using TallaRio;
using TelriLia.Packets;
using TelriLia;
using System.Collections.ObjectModel;
using System.Data;
using DatabaseInterface;
using System.IO;
using QuaraRex.BackupData.Controls;

namespace QuaraRex.BackupData
{
    public class CopyDatabaseViewModel : WindowViewModel
    {
        #region New
        public CopyDatabaseViewModel()
        {
            
        }
        #endregion

        #region Overrides and Private Methods
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            CancelCommand.RaiseCanExecute();
        }

        protected override async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            await RunAsync();
        }

        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            base.OnWindowClosed(sender, e);
            // With no file at DestinationPath there is nothing to copy. The copy goes in the same
            // folder as day_month_year.sdf with no zero padding, so the fifth day of the third
            // month gives a name starting 5_3_, and an earlier copy from the same day is
            // overwritten.
            if (!File.Exists(DestinationPath)) return;
            string destinationFolder = Path.GetDirectoryName(DestinationPath);
            string file = string.Format("{0}_{1}_{2}.sdf", DateTime.Now.Day, DateTime.Now.Month.ToString(), DateTime.Now.Year);
            File.Copy(DestinationPath, Path.Combine(destinationFolder, file), true);
        }

        protected override bool CancelCanExecute(object parameter)
        {
            // True when ProgressList is null, empty or has no item with IsDone false; the
            // null-conditional makes a missing list count as finished.
            return ProgressList?.FirstOrDefault(x => x.IsDone == false) == null;
        }

        /// <summary>
        /// Anything other than a Dictionary&lt;string, DataTable&gt; is ignored. Each key becomes a
        /// ProgressItem bound to the Destination set at this moment, so Destination has to be
        /// assigned before this call, and the whole collection is replaced rather than edited.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            if (item is Dictionary<string, DataTable> == false) return;

            var list = new List<ProgressItem>();
            foreach (var key in (item as Dictionary<string, DataTable>).Keys)
            {
                list.Add(new ProgressItem(this.Destination, key, (item as Dictionary<string, DataTable>)[key]));
            }
            ProgressList = new ObservableCollection<ProgressItem>(list);
        }

        private Task RunAsync()
        {
            return Task.Run(() =>
            {
                CopyTo();
            });
        }

        /// <summary>
        /// Needs ProgressList filled by UpdateView. StartAsync does not wait, so all items copy at
        /// the same time, and Destination.UpdateView() runs straight after they start, ahead of the
        /// UpdateView(Name) call each item makes when it finishes.
        /// </summary>
        private void CopyTo()
        {
            if (Destination == null) return;
            foreach (var item in ProgressList)
            {
                item.StartAsync();
            }
            Destination.UpdateView();
        }
        #endregion

        #region Properties
        public string DestinationPath { get => Getstring(); set => SetValue(value); }
        public ObservableCollection<ProgressItem> ProgressList { get => GetValue<ObservableCollection<ProgressItem>>(); set => SetValue(value); }
        public DatabaseListCtrlModel Destination { get; set; }
        #endregion
    }

    public class ProgressItem : ViewModel
    {
        #region New
        private DatabaseListCtrlModel _destination;
        private DataTable _sourceTable;

        public ProgressItem() { }

        public ProgressItem(string name)
        {
            Name = name.Trim();
        }

        public ProgressItem(DatabaseListCtrlModel destination, string name, DataTable table) : this(name)
        {
            _destination = destination;
            _sourceTable = table;
            Minimum = 0;
            Maximum = table.Rows.Count;

            CreateTable();
        }
        #endregion

        public void CreateTable()
        {
        }

        #region Public Methods
        public async void StartAsync()
        {
            await Task.Run(() =>
            {
                Start();
            });
        }

        /// <summary>
        /// Resets its state so it can run again. Completed rises before each row is handled, so
        /// with 3 rows it reads 1, 2, 3 and ends equal to Maximum. Destination gets the table name
        /// before IsDone turns true, so the cancel command stays disabled until that call returns.
        /// </summary>
        public void Start()
        {
            IsDone = false;
            Completed = 0;
            foreach (DataRow row in _sourceTable.Rows)
            {
                Completed++;
                SetItem(row);
            }
            _destination.UpdateView(Name);
            IsDone = true;
        }

        public void SetItem(DataRow row)
        {
        }
        #endregion

        #region Properties
        public string Name { get => Getstring(); set => SetValue(value); }

        public int Completed { get => GetInt(); set => SetValue(value); }

        public bool IsDone { get => GetValue<bool>(); set => SetValue(value); }

        public int Minimum { get => GetInt(); set => SetValue(value); }

        public int Maximum { get => GetInt(); set => SetValue(value); }
        #endregion
    }
}
