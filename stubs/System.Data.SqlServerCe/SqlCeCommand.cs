// Stand-in for SQL Server Compact's SqlCeCommand, SqlCeParameter and SqlCeDataAdapter
// (System.Data.SqlServerCe): runs the SQL Server Compact text on SQLite, numbering IDENTITY keys,
// answering INFORMATION_SCHEMA and giving each column the type it was declared with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class SqlCeCommand : IDisposable
    {
        /// <summary>
        /// Only an int IDENTITY(1,1) PRIMARY KEY column becomes an SQLite AUTOINCREMENT key. SQL
        /// Server Compact also accepts other seeds and steps, but this stub leaves those
        /// declarations unchanged.
        /// </summary>
        private static readonly Regex Identity = new Regex(@"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        private static readonly Regex Tables = new Regex(@"\bINFORMATION_SCHEMA\.TABLES\b", RegexOptions.IgnoreCase);
        private static readonly Regex Columns = new Regex(@"\bINFORMATION_SCHEMA\.COLUMNS\b", RegexOptions.IgnoreCase);
        private const string TablesView = "(SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master"
            + " WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!')";
        private const string ColumnsView = "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION,"
            + " c.type AS DATA_TYPE FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table')";

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public List<SqlCeParameter> Parameters { get; } = new List<SqlCeParameter>();

        public int ExecuteNonQuery()
        {
            using (var command = Create())
                return command.ExecuteNonQuery();
        }

        internal SqliteCommand Create()
        {
            if (Connection?.Sqlite == null)
                throw new InvalidOperationException("ExecuteNonQuery requires an open and available Connection.");
            var command = Connection.Sqlite.CreateCommand();
            var sql = Identity.Replace(CommandText, "INTEGER PRIMARY KEY AUTOINCREMENT");
            command.CommandText = Columns.Replace(Tables.Replace(sql, TablesView), ColumnsView);
            foreach (var parameter in Parameters)
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// This does nothing, because each SQLite command is made and disposed inside the call that
        /// runs it. SQL Server Compact's command releases what it holds when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        private readonly SqlCeCommand _command;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            _command = selectCommand;
        }

        /// <summary>
        /// Adds the rows to the table, each column typed as declared in its CREATE TABLE.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            using (var command = _command.Create())
            using (var reader = command.ExecuteReader())
            {
                var types = new Type[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    types[i] = DeclaredType(reader.GetDataTypeName(i));
                    if (!dataTable.Columns.Contains(reader.GetName(i)))
                        dataTable.Columns.Add(reader.GetName(i), types[i]);
                }
                int count = 0;
                while (reader.Read())
                {
                    var row = dataTable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var value = reader.GetValue(i);
                        row[reader.GetName(i)] = value is DBNull || types[i] == typeof(object)
                            ? value : Convert.ChangeType(value, types[i], CultureInfo.InvariantCulture);
                    }
                    dataTable.Rows.Add(row);
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Column types come from the declared type name with its size part removed, so
        /// "nvarchar(50)" gives string. Any name not listed gives object, and the value is then
        /// kept as SQLite returns it.
        /// </summary>
        private static Type DeclaredType(string name)
        {
            switch (Regex.Replace(name ?? "", @"\s*\(.*", "").ToLowerInvariant())
            {
                case "int":
                case "integer": return typeof(int);
                case "bigint": return typeof(long);
                case "bit": return typeof(bool);
                case "float": return typeof(double);
                case "datetime": return typeof(DateTime);
                case "image": return typeof(byte[]);
                case "nvarchar":
                case "nchar":
                case "ntext": return typeof(string);
                default: return typeof(object);
            }
        }

        public void Dispose()
        {
        }
    }
}
