namespace DatabaseInterface.UIControls
{
    using System.Collections.Generic;
    using System.Linq;
    using TallaRio;
    using DatabaseInterface.SQLDatabase;

    /// <summary>
    /// The tables of one database, to tick for a copy, and the rows of the selected one
    /// </summary>
    public class DatabaseCtrlModel : ViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="login">a database that cannot be opened lists no tables</param>
        public DatabaseCtrlModel(ILoginDetail login)
        {
            TableModel = SqlCompactDatabase.GetDataTable(login);
            UpdateView();
        }

        public override void UpdateView()
        {
            TableList = TableModel == null ? new List<DataTableName>() : new DataTableCollection(TableModel);
        }

        /// <summary>
        /// Lists the tables again and selects the given one
        /// </summary>
        public void UpdateView(string tableName)
        {
            UpdateView();
            SelectedTable = TableList.FirstOrDefault(x => x.TableName == tableName);
        }

        public DataTableModel TableModel { get; }

        public List<DataTableName> TableList
        {
            get { return GetValue<List<DataTableName>>(); }
            set { SetValue(value); }
        }
        public DataTableName SelectedTable
        {
            get { return GetValue<DataTableName>(); }
            set { SetValue(value); }
        }
    }
}
