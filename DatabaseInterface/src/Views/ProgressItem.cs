/*
 * Copies one DataTable into a same-named table in a destination database and tracks how many rows
 * are done. The full constructor drops any existing destination table and recreates it from the
 * source schema, keyed on ID. StartAsync then walks the rows on a worker thread. For each row it
 * inserts when no destination row has that ID and updates otherwise. When all rows are written it
 * refreshes the destination view and sets IsDone.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using  DatabaseInterface.UIControls;
using TallaRio;

namespace DatabaseInterface.Views
{
    public class ProgressItem : ViewModel
    {
        public ProgressItem(string name)
        {
            // The trimmed value is used as the destination table name in all the SQL below.
            this.Name = name.Trim();
        }

        public ProgressItem(DatabaseCtrlModel destination, DataTableName table) :
            this(table.TableName)
        {
            _destination = destination;
            _sourceTable = table.Table;
            Minimum = 0;
            // Completed climbs from Minimum 0 to this row count, one step per row.
            Maximum = table.Table.Rows.Count;
            CreateTable();
        }

        public void CreateTable()
        {
            if (DB.TableExits(Name)) DB.DeleteTable(Name);

            // Renames the source table so the create script targets the trimmed name.
            _sourceTable.TableName = Name;
            var sql = DB.CreateTableScript(_sourceTable, "ID");
            DB.ExecuteSQL(sql);
        }

        public async Task StartAsync()
        {
            await Task.Run(() =>
            {
                Start();
            });
        }

        private void Start()
        {
            IsDone = false;
            Completed = 0;

            foreach (DataRow row in _sourceTable.Rows)
            {
                for (int i = 0; i < row.ItemArray.Length; i++)
                {
                    if (row.ItemArray[i] is DateTime)
                    {
                        var time = (DateTime)row.ItemArray[i];
                        // Dates before year 1900 are replaced with the current time before the row
                        // is written; for example, a value in year 1 becomes now.
                        if ( time.Year < 1900)
                        {
                            row[i] = DateTime.Now;
                        }
                    }
                }

                // Incremented before the write, so Completed reaches Maximum while the last row is
                // still being written.
                Completed++;
                SetItem(row);
            }

            _destination.UpdateView(Name);
            IsDone = true;
        }

        public void SetItem(DataRow row)
        {
            string sql = "";
            // Renames the row's own table so the SQL helpers build statements for the destination
            // name.
            row.Table.TableName = Name;

            // A lookup by ID that returns no rows means insert; otherwise the existing row is
            // updated.
            if (DB.ExecuteQuery("SELECT * FROM " + Name + "\r\n WHERE ID = @ID", row).Rows.Count == 0)
            {
                sql = DB.InsertSql(row, "ID") ;
                DB.ExecuteSQL(sql, row);
            }
            else
            {
                sql = DB.UPDATESql(row, "ID");
                DB.ExecuteSQL(sql, row);
            }
        }

        private IDatabaseContext DB => _destination.TableModel.DB;

        public string Name
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public int Completed
        {
            get { return GetInt(); }
            set { SetValue(value); }
        }
        public bool IsDone
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public int Minimum
        {
            get { return GetInt(); }
            set { SetValue(value); }
        }

        public int Maximum
        {
            get { return GetInt(); }
            set { SetValue(value); }
        }


        private DatabaseCtrlModel _destination;
        private DataTable _sourceTable;
    }
}
