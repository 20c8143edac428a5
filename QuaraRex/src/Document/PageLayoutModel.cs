/*
 * Stores page layouts in two database tables, one holding a row per page with its orientation and
 * one holding a row per element on a page, and creates and seeds both when it is constructed
 * against a database that lacks them. The preview reads rows by page name through GetIndexPage and
 * GetItems. SetLayoutIndexItem and SetItem insert or update a row by ID and return its ID, and
 * DeleteItem removes an element. All instances share one static database handle.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DatabaseInterface;

namespace QuaraRex.Document
{
    public class PageLayoutModel
    {
        public const string CustomerInvoice = "Customer Invoice";
        public const string PurchaseReturn = "Purchase Invoice Return";
        public PageLayoutModel()
        {
            // Each construction checks both tables; creating and seeding happen only for a table
            // that is missing.
            CreatePageLayoutIndexTable();
            CreatePageLayoutListTable();
        }

        public PageLayoutIndex GetIndexPage(string pageName)
        {
            var page = new PageLayoutIndex();
            var rows = _db.DB.ExecuteSQL<PageLayoutIndex>(
                $@"SELECT * FROM {TableNameIndex}
 WHERE PageName = '{pageName?.Replace("'", "''")}'");
            // With no matching row the caller gets a new PageLayoutIndex holding default values
            // rather than null; with several, it gets the first one returned.
            if (rows.ToArray().Length != 0)
                page = rows.First();
            return page;
        }

        public const string TableNameIndex = "PageLayoutIndex";
        public int SetLayoutIndexItem(PageLayoutIndex value)
        {
            var id = value.ID;
            var state = "";

            // An ID with no row, such as 0 on a new object since the identity column counts from
            // 1, leads to an insert; otherwise the row is updated in place and its ID is returned
            // unchanged.
            if (_db.DB.ExecuteSQL($@"SELECT * FROM {TableNameIndex}
 WHERE ID = {value.ID}").Rows.Count == 0)
            {
                state = $@"INSERT INTO {TableNameIndex} " +
                         "(PageName, PageLayout)" +
                         "Values(" +
                         $"@PageName, @PageLayout" +
                         " )";
                _db.DB.ExecuteSQL(state, value);
                // The insert does not write the object's ID, so the new ID is read back as the
                // largest ID in the table.
                id = Convert.ToInt32(_db.DB.ExecuteSQL("SELECT MAX(ID) as ID FROM PageLayoutIndex").Rows[0]["ID"],
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                state = $"UPDATE {TableNameIndex} SET " +
                          $"\r\n PageName = @PageName" +
                        $", PageLayout = @PageLayout " +
                          $"\r\n WHERE ID = {value.ID}";
                _db.DB.ExecuteSQL(state, value);
            }
            return id;
        }

        public const string TableNameLayout = "PageLayoutList";
        /// <summary>
        /// Follows the same insert-or-update pattern as SetLayoutIndexItem, over all eleven element
        /// columns of PageLayoutList.
        /// </summary>
        public int SetItem(PageLayoutItem value)
        {
            var id = value.ID;
            var state = "";

            if (_db.DB.ExecuteSQL($@"SELECT * FROM {TableNameLayout}
 WHERE ID = {value.ID}").Rows.Count == 0)
            {
                state = $@"INSERT INTO {TableNameLayout} " +
                         "(PageName, CtrlType, Name, ColReference, Img, Description" +
                         ", LocLeft, LocTop, SizeWidth, SizeHeight, FontStyle )" +
                         "Values(" +
                         $"@PageName, @CtrlType, @Name, @ColReference, @Img, @Description" +
                         ", @LocLeft, @LocTop, @SizeWidth, @SizeHeight, @FontStyle" +
                         " )";
                _db.DB.ExecuteSQL(state, value);
                id = Convert.ToInt32(_db.DB.ExecuteSQL("SELECT MAX(ID) as ID FROM PageLayoutList").Rows[0]["ID"],
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                state = $"UPDATE {TableNameLayout} SET " +
                          $"\r\n PageName = @PageName" +
                        $", CtrlType = @CtrlType" +
                        $", Name = @Name" +
                        $", ColReference = @ColReference " +
                        $", Img = @Img " +
                        $", Description = @Description " +
                        $", LocLeft = @LocLeft " +
                        $", LocTop = @LocTop " +
                        $", SizeWidth = @SizeWidth " +
                        $", SizeHeight = @SizeHeight " +
                        $", FontStyle = @FontStyle " +
                          $"\r\n WHERE ID = {value.ID}";
                _db.DB.ExecuteSQL(state, value);
            }
            return id;
        }

        public IEnumerable<PageLayoutItem> GetItems(string pageName)
        {
            // Returns every element row whose PageName matches, with the name quoted as in
            // GetIndexPage; an unknown page gives no items.
            return _db.DB.ExecuteSQL<PageLayoutItem>(
                        $@"SELECT * FROM {TableNameLayout}
 WHERE PageName = '{pageName?.Replace("'", "''")}'");

        }

        public void DeleteItem(int id)
        {
            // The int ID is appended to the SQL as digits; an ID with no row deletes nothing.
            _db.DB.ExecuteSQL($@"DELETE FROM PageLayoutList
 WHERE ID = " + id);
        }
        #region EntityBaseCreator
        /// <summary>
        /// Static, so every PageLayoutModel uses the same default database, fetched once when the
        /// class is first used.
        /// </summary>
        private static DataTableModel _db = DatabaseLinks.Content.GetDefaultDatabase();

        /// <summary>
        /// Creates the PageLayoutIndex table in the database if it is not exists.
        /// </summary>
        private void CreatePageLayoutIndexTable()
        {
            if (_db.DB.TableExits(TableNameIndex))
                return; //table exits

            string state = $@" CREATE TABLE " + TableNameIndex +
                              $" (" +
                              $" ID int IDENTITY(1,1) PRIMARY KEY " +
                              $", PageName nvarchar(255) " +
                              $", PageLayout int " +
                              $")";

            _db.DB.ExecuteSQL(state);
            // Both seeded pages start in portrait; their IDs are 0, so each one is inserted.
            SetLayoutIndexItem(new PageLayoutIndex { PageName = CustomerInvoice, PageLayout = PageLayoutType.Portrait });
            SetLayoutIndexItem(new PageLayoutIndex { PageName = PurchaseReturn, PageLayout = PageLayoutType.Portrait });
        }

        /// <summary>
        /// Creates the PageLayoutList table in the database if it is not exists.
        /// </summary>
        private void CreatePageLayoutListTable()
        {
            // The element table starts with the layouts the program ships (the customer invoice).
            if (_db.DB.TableExits(TableNameLayout))
                return; //table exits

            string state = $@" CREATE TABLE " + TableNameLayout +
                              $" (" +
                              $" ID int IDENTITY(1,1) PRIMARY KEY " +
                              $", PageName nvarchar(255) " +
                              $", CtrlType nvarchar(255) " +
                              $", Name nvarchar(255) " +
                              $", ColReference nvarchar(255) " +
                              $", Img Image " +
                              $", Description nvarchar(255) " +
                              $", LocLeft float " +
                              $", LocTop float " +
                              $", SizeWidth float " +
                              $", SizeHeight float " +
                              $", FontStyle nvarchar(255) " +
                              $")";

            _db.DB.ExecuteSQL(state);
            // The seed rows come from this assembly's resource stream named PageLayoutList.tsv,
            // read by AddLayoutItems.
            AddLayoutItems(typeof(PageLayoutModel).Assembly.GetManifestResourceStream(TableNameLayout + ".tsv"));
        }

        /// <summary>
        /// Writes a PageLayoutList row for every line of tab-separated text whose first line names
        /// the columns.
        /// </summary>
        private void AddLayoutItems(Stream stream)
        {
            var table = new DataTable(TableNameLayout);
            using (var reader = new StreamReader(stream))
            {
                // The header line supplies the column names, which must match PageLayoutList's
                // columns because they are copied into the INSERT.
                foreach (var column in reader.ReadLine().Split('\t'))
                    table.Columns.Add(column);

                string line;
                // Reading stops at the end of the stream or at the first blank line, and any later
                // lines are ignored; a line with more tab-separated fields than header columns is
                // rejected by DataTable.
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    table.Rows.Add(line.Split('\t'));
            }

            var columns = table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
            // A header of PageName and Name builds INSERT INTO PageLayoutList (PageName, Name)
            // Values(@PageName, @Name), and each row is passed with it to supply those parameters.
            var state = $"INSERT INTO {TableNameLayout} ({string.Join(", ", columns)}) Values(@{string.Join(", @", columns)})";
            foreach (DataRow row in table.Rows)
                _db.DB.ExecuteSQL(state, row);
        }

        #endregion
    }
}
