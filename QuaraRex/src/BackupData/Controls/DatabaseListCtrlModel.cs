/*
 * Lists the names of a set of DataTables as a bindable collection and, once a name is selected,
 * exposes that table's default view as DataTableRows. Each property is kept in the ViewModel base
 * store under its own name through GetValue/SetValue. A selection arrives through the
 * SelectedDatabase setter or through UpdateView<T> with a string item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace QuaraRex.BackupData.Controls
{
    using TallaRio;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Windows;

    public class DatabaseListCtrlModel : ViewModel
    {
        public DatabaseListCtrlModel()
        {
        }
        /// <summary>
        /// Maps each table name to its DataTable; only the dictionary constructor assigns it.
        /// </summary>
        readonly Dictionary<string, DataTable> _database;

        public DatabaseListCtrlModel(string databasePath, string password)
        {
        }

        public DatabaseListCtrlModel(Dictionary<string, DataTable> database)
        {
            _database = database;
            // The keys become the list entries, in the dictionary's enumeration order.
            DatabaseList = new ObservableCollection<string>(_database.Keys);
            // Stores only the number and does not change SelectedDatabase or DataTableRows.
            SelectedDatabaseIndex = 0;
        }

        public override void UpdateView()
        {
        }

        public override void UpdateView<T>(T item)
        {
            // With no list built, nothing is refreshed or selected.
            if (DatabaseList == null)
            {
                return;
            }
            UpdateView();
            // Only string items select a table; other types just trigger the refresh.
            if (item is String)
            {
                SelectedDatabase = item.ToString();
            }
        }

        public ObservableCollection<string> DatabaseList
        {
            get { return GetValue<ObservableCollection<string>>("DatabaseList"); }
            set { SetValue("DatabaseList", value); }
        }

        public string SelectedDatabase
        {
            get { return Getstring("SelectedDatabase"); }
            set
            {
                // Null, empty or unknown names are ignored, so the previous selection and rows
                // stay in place.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                if (!_database.ContainsKey(value))
                {
                    return;
                }
                SetValue("SelectedDatabase", value);
                DataTableRows = _database[value].DefaultView;
            }
        }

        public int SelectedDatabaseIndex
        {
            get { return GetInt("SelectedDatabaseIndex"); }
            set { SetValue("SelectedDatabaseIndex", value); }
        }

        public object DataTableRows
        {
            get { return GetValue<object>("DataTableRows"); }
            set { SetValue("DataTableRows", value); }
        }
    }
}
