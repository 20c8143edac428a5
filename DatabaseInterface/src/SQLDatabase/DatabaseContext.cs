/*
 * Turns .NET types and ADO.NET tables into SQL text and maps query results back onto objects,
 * leaving execution, table checks and type naming to a database-specific subclass. The generic
 * builders read only properties that carry at least one custom attribute, while the DataRow and
 * DataTable overloads read every column of the row's table. INSERT and UPDATE text names each
 * value as a parameter written @Column, so the caller binds values under those same names before
 * running it. Query results come back through the abstract ExecuteSQL(string) and are copied into
 * new T instances by matching column names to property names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using System.Collections.Concurrent;
using System.Text;
using System.Reflection;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using DatabaseInterface.Default;

namespace DatabaseInterface.SQLDatabase
{
    abstract class DatabaseContext : IDatabaseContext
    {
        public abstract string ErrorMessage { get; }
        public abstract bool Exist { get; }
        public abstract IEnumerable<string> TableList { get; }

        public abstract void CreateDatabase();
        public abstract DataTable ExecuteSQL(string sql);
        public abstract void ExecuteSQL(string sql, object value);
        public abstract DataTable ExecuteQuery(string sql, DataRow row);
        public abstract IEnumerable<DataRow> GetColumnNames(string tableName);
        public abstract bool TableExits(string TableName);
        protected abstract string GetSQLTypeAsString(Type dataType);

        public DatabaseContext(string dataSource)
        {
            DataSource = dataSource;
        }
        /// <summary>
        /// Chains to the single-argument constructor and also stores the login; the other
        /// constructor leaves Location null.
        /// </summary>
        public DatabaseContext(DefaultLogin location, string dataSource):this(dataSource)
        {
            Location = location;
            DataSource = dataSource;

        }
        #region properties
        public string DataSource { get; }
        public ILoginDetail Location { get; }

        public virtual string ConnectionString { get; set; }

        /// <summary>
        /// The interface view yields null whenever the stored login is not a DefaultLogin, for
        /// example a NewLoginDetail.
        /// </summary>
        DefaultLogin IDatabaseContext.Location => Location as DefaultLogin;

        #endregion

        #region methods

        /// <summary>
        /// Assumes the key column is named ID; the integer goes straight into the statement text,
        /// so table Users and id 5 give DELETE FROM [Users] WHERE ID = 5.
        /// </summary>
        public virtual void DeleteRow(string tableName, int id)
        {
            ExecuteSQL(string.Format("DELETE FROM [{0}] WHERE ID = {1} ", tableName, id));
        }

        public virtual void DeleteTable(string tableName)
        {
            ExecuteSQL("DROP TABLE [" + tableName + "] ");

        }



        /// <summary>
        /// Disposing the DataTable here is fine because ConvertToList builds a complete List before
        /// returning rather than a lazy sequence.
        /// </summary>
        public IEnumerable<T> ExecuteSQL<T>(string sql)
        {
            using (var Result = ExecuteSQL(sql))
                return ConvertToList<T>(Result);
        }

        /// <summary>
        /// Creates one T per row through its parameterless constructor, which
        /// Activator.CreateInstance requires, and fills writable properties whose name equals a
        /// column name exactly; unmatched properties keep their initial values.
        /// </summary>
        static IEnumerable<T> ConvertToList<T>(DataTable dt)
        {
            var columnNames = dt.Columns.Cast<DataColumn>().ToList();
            var list = new List<T>();
            var type = typeof(T);
            var properties = type.GetProperties();
            foreach (DataRow dataRow in dt.Rows)
            {
                T obj = (T)Activator.CreateInstance(type);
                // A FormatException on one property is swallowed, so that property keeps its prior
                // value and the row is still added; any other exception ends the whole conversion.
                foreach (var property in properties)
                    try
                    {
                        if (columnNames.Find(c => c.ColumnName == property.Name) != null && property.CanWrite)
                            switch (property.PropertyType.Name.Trim())
                            {
                                case "Int32":
                                    // Database NULL becomes 0 here, 0 for Double and false for
                                    // Boolean, so a null cell can't be told apart from a stored
                                    // zero or false.
                                    if (dataRow[property.Name].GetType().Name == "DBNull")
                                        property.SetValue(obj, 0, null);
                                    else
                                        property.SetValue(obj, Convert.ToInt32(dataRow[property.Name], CultureInfo.InvariantCulture.NumberFormat), null);
                                    break;
                                case "Double":
                                    if (dataRow[property.Name].GetType().Name == "DBNull")
                                        property.SetValue(obj, 0, null);
                                    else
                                        property.SetValue(obj, Convert.ToDouble(dataRow[property.Name], CultureInfo.InvariantCulture.NumberFormat), null);
                                    break;
                                case "Boolean":
                                    if (dataRow[property.Name].GetType().Name == "DBNull")
                                        property.SetValue(obj, false, null);
                                    else
                                        property.SetValue(obj, Convert.ToBoolean(dataRow[property.Name], CultureInfo.InvariantCulture.NumberFormat), null);
                                    break;
                                // DBNull.ToString() is an empty string, so NULL text cells arrive
                                // as empty strings.
                                case "String":
                                    property.SetValue(obj, dataRow[property.Name].ToString(), null);
                                    break;
                                // Any generic List property lands here and is given a List<string>
                                // built from pipe-separated text; empty pieces are dropped before
                                // trimming, so "a| b||c" gives a, b and c, while "a| |c" keeps a
                                // blank middle entry.
                                case "List`1":
                                    List<String> lstString = new List<String>();
                                    foreach (var item in dataRow[property.Name].ToString().Split('|').Where(x => !String.IsNullOrEmpty(x)))
                                        lstString.Add(item.Trim());
                                    property.SetValue(obj, lstString, null);
                                    break;
                                // NULL binary becomes an empty array rather than null.
                                case "Byte[]":
                                    if (dataRow[property.Name].GetType().Name == "DBNull")
                                        property.SetValue(obj, new byte[0], null);
                                    else
                                        property.SetValue(obj, dataRow[property.Name], null);
                                    break;
                                // Enums are parsed case-insensitively from the cell's text, so a
                                // stored name or a numeric string both work; other types take the
                                // raw cell value, which must already match the property type.
                                default:
                                    if (property.PropertyType.IsEnum)
                                        property.SetValue(obj, Enum.Parse(property.PropertyType, dataRow[property.Name].ToString(), true), null);
                                    else
                                        property.SetValue(obj, dataRow[property.Name], null);
                                    break;
                            }
                    }
                    catch (FormatException)
                    {

                    }
                list.Add(obj);
            }
            return list;
        }




        /// <summary>
        /// Adds each attributed property of T that is missing from the table as a new column typed
        /// by GetSQLTypeAsString; existing columns are never altered or dropped, and the method
        /// returns true whenever it completes.
        /// </summary>
        public bool CheckIfColumnExits<T>(string TableName)
        {
            // Only the result's columns are read; identity keys created by CreateTableScript start
            // at 1, so this filter normally returns the column layout with no rows.
            var dt = ExecuteSQL("SELECT * FROM " + TableName + " WHERE ID = 0");
            var propteries = typeof(T).GetProperties().Where(x => x.CustomAttributes.Count() > 0);
            foreach (var item in propteries)
            {
                if (!dt.Columns.Contains(item.Name))
                    ExecuteSQL("ALTER TABLE " + TableName + " ADD " + item.Name + " " + GetSQLTypeAsString(item.PropertyType));
            }
            return true;

        }

        public virtual string InsertSql<T>(string table, string primaryKey)
        {
            var infos = typeof(T).GetProperties().Where(x => x.CustomAttributes.Count() > 0).ToArray();
            var sqlStr = new StringBuilder();
            var tmpStr = "INSERT INTO [" + table + "] " + Environment.NewLine;
            sqlStr.Append(tmpStr);
            var columns = new StringBuilder();
            columns.Append("(");
            var values = new StringBuilder();
            values.Append("Values(");
            foreach (PropertyInfo item in infos)
            {
                if (item.Name == primaryKey)
                    continue;
                tmpStr = item.Name ?? "";
                // The last non-key property gets no trailing comma; Last is only reached once a
                // non-key property exists, so it cannot throw here.
                if (item != infos.Last(x => x.Name != primaryKey))
                    tmpStr = tmpStr + ", " + Environment.NewLine;
                columns.Append(tmpStr);
                // The same token, separator included, feeds both lists, which is why the value
                // list carries the same comma and line break as the column list.
                values.Append("@" + tmpStr);
            }
            columns.Append(")");
            values.Append(")");
            sqlStr.Append(columns);
            sqlStr.Append(Environment.NewLine);
            sqlStr.Append(values);
            return sqlStr.ToString();
        }

        /// <summary>
        /// Same layout as the generic overload, but the columns come from the row's table. The
        /// comma is decided by comparing against the last column other than the key.
        /// </summary>
        public string InsertSql(DataRow row, string primaryKey)
        {
            var sqlStr = new StringBuilder();
            var tmpStr = "INSERT INTO " + row.Table.TableName + " " + Environment.NewLine;
            sqlStr.Append(tmpStr);
            var columns = new StringBuilder();
            columns.Append(" ( ");
            var values = new StringBuilder();
            values.Append("VALUES(");
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.ColumnName == primaryKey)
                    continue;
                tmpStr = column.ColumnName ?? "";
                if (column != row.Table.Columns.Cast<DataColumn>().Last(x => x.ColumnName != primaryKey))
                    tmpStr = tmpStr + ", " + Environment.NewLine;
                columns.Append(tmpStr);
                values.Append("@" + tmpStr);
            }
            columns.Append(")");
            values.Append(")");
            sqlStr.Append(columns);
            sqlStr.Append(Environment.NewLine);
            sqlStr.Append(values);
            return sqlStr.ToString();
        }

        public virtual string UPDATESql<T>(string table, string[] primaryKey)
        {
            var infos = typeof(T).GetProperties().Where(x => x.CustomAttributes.Count() > 0).ToArray();
            var sqlStr = new StringBuilder();
            var tmpStr = "UPDATE [" + table + "] SET " + Environment.NewLine;
            sqlStr.Append(tmpStr);
            var primaryString = new StringBuilder();
            var setString = new StringBuilder();
            foreach (PropertyInfo item in infos)
            {
                tmpStr = " " + item.Name + " = @" + item.Name;
                if (item != infos.LastOrDefault(x => !primaryKey.Contains(x.Name)))
                    tmpStr = tmpStr + ", " + Environment.NewLine;
                // Key fragments went through the same comma step, so commas are stripped before
                // they become WHERE or AND conditions; the SET part is appended first and the
                // conditions after it, whatever order the properties come in.
                if (primaryKey.Contains(item.Name))
                {
                    if (primaryString.Length < 1)
                        primaryString.Append((Environment.NewLine + " WHERE" + tmpStr).Replace(",", ""));
                    else
                        primaryString.Append(("   AND" + tmpStr).Replace(",", ""));
                }
                else
                    setString.Append(tmpStr);
            }
            sqlStr.Append(setString);
            sqlStr.Append(primaryString);
            return sqlStr.ToString();
        }

        /// <summary>
        /// Single-key version over all columns of the row's table; unlike the generic overload, the
        /// table name is not bracketed.
        /// </summary>
        public string UPDATESql(DataRow row, string primaryKey)
        {
            var sqlStr = new StringBuilder();
            var tmpStr = "UPDATE " + row.Table.TableName + " SET " + Environment.NewLine;
            sqlStr.Append(tmpStr);
            var primaryString = new StringBuilder();
            var setString = new StringBuilder();
            foreach (DataColumn column in row.Table.Columns)
            {
                tmpStr = " " + column.ColumnName + " = @" + column.ColumnName;
                if (column != row.Table.Columns.Cast<DataColumn>().LastOrDefault(x => x.ColumnName != primaryKey))
                    tmpStr = tmpStr + ", " + Environment.NewLine;
                if (column.ColumnName == primaryKey)
                {
                    if (primaryString.Length < 1)
                        primaryString.Append((Environment.NewLine + " WHERE" + tmpStr).Replace(",", ""));
                    else
                        primaryString.Append(("   AND" + tmpStr).Replace(",", ""));
                }
                else
                    setString.Append(tmpStr);
            }
            sqlStr.Append(setString);
            sqlStr.Append(primaryString);
            return sqlStr.ToString();

        }
        
        /// <summary>
        /// Passes every property; the protected overload keeps only attributed ones, so an
        /// unattributed key property gets no column at all.
        /// </summary>
        public string CreateTableScript<T>(string table, string primaryKey)
        {
            return CreateTableScript(table, typeof(T).GetProperties(), primaryKey);
        }

        protected virtual string CreateTableScript(string table, PropertyInfo[] infos, string primaryKey)
        {
            infos = infos.Where(x => x.CustomAttributes.Count() > 0).ToArray();
            var sqlStr = new StringBuilder();
            var tmpStr = "CREATE TABLE [" + table + "] " + Environment.NewLine + "(";
            sqlStr.Append(tmpStr);
            sqlStr.Append(Environment.NewLine);
            foreach (var info in infos)
            {
                // The key column is always int IDENTITY(1,1) whatever the property's type, and
                // every other column is NOT NULL.
                if (info.Name == primaryKey)
                    tmpStr = "  [" + primaryKey + "] int IDENTITY(1,1) PRIMARY KEY";
                else
                    tmpStr = "  [" + info.Name + "] " + GetSQLTypeAsString(info.PropertyType) + " NOT NULL";
                // Every entry but the last gets a trailing comma before its line break.
                if (info != infos.Last())
                    tmpStr += " ,";
                tmpStr += System.Environment.NewLine;
                sqlStr.Append(tmpStr);
            }

            sqlStr.Append(")");
            return sqlStr.ToString();
        }





        /// <summary>
        /// Returns an empty string when the table already exists, so callers must treat empty as
        /// nothing to run. Columns follow the table's order with a leading comma on all but the
        /// first; nullability follows AllowDBNull, and the key column becomes an identity primary
        /// key.
        /// </summary>
        public virtual string CreateTableScript(DataTable Table, string primaryKey)
        {
            if (TableExits(Table.TableName))
                return string.Empty;

            var sqlStr = new StringBuilder();
            sqlStr.AppendFormat("CREATE TABLE [{0}] ({1}   ", Table.TableName, Environment.NewLine);

            bool firstcol = true;
            foreach (System.Data.DataColumn column in Table.Columns.OfType<DataColumn>())
            {
                if (firstcol)
                    firstcol = false;
                else
                    sqlStr.Append("   ,");

                // BASIC COLUMN INFO:
                if( column.ColumnName == primaryKey)
                  sqlStr.AppendFormat("[{0}] int IDENTITY(1,1) PRIMARY KEY  {1}", primaryKey, Environment.NewLine);
                else
                    sqlStr.AppendFormat("[{0}] {1} {2} {3}"
                     , column.ColumnName, GetSQLTypeAsString(column.DataType)
                     , column.AllowDBNull == true ? "" : "NOT NULL"
                     , Environment.NewLine);

            }
            sqlStr.AppendFormat(")");

            return sqlStr.ToString();
        }
        #endregion

    }
}
