/*
 * Runs MySQL statements and generates MySQL schema and DML text for a DatabaseContext. The
 * constructors turn login fields into ConnectionString, and every query method opens its own
 * MySqlConnection from it, runs one command and closes it, so no connection is held between calls.
 * Parameterised calls build MySqlParameter arrays by matching property or column names against
 * "@name" tokens in the SQL text. The script builders use reflection on properties that carry at
 * least one custom attribute, or on DataTable columns, to produce CREATE TABLE, INSERT and UPDATE
 * text whose "@name" placeholders line up with those parameter builders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using System.Text;
using DatabaseInterface.Default;

namespace DatabaseInterface.SQLDatabase
{
  internal class MySqlDB : DatabaseContext
  {
    private string _errorMessage =string.Empty;

    /// <summary>
    /// The dataSource value goes both to the base constructor and into the connection string as the
    /// database name.
    /// </summary>
    public MySqlDB(string server, string port, string password, string userID,string dataSource):base(dataSource)
    {
      Login(server, port, password, userID, dataSource);
    }
    public MySqlDB(DefaultLogin location, string server, string port, string password, string userID, string dataSource) :base(location, dataSource)
    {
      Login(server, port, password, userID, dataSource);
    }

    /// <summary>
    /// Builds the connection string that every later call uses; this must run before any query
    /// method.
    /// </summary>
    private void Login(string server, string port, string password, string userID, string database)
    {
      ConnectionString = $"persistsecurityinfo=True;" + $"server={server};" + $" port={port};" + $" password={password};" + $" user id={userID};" + $"database={database}";
    }

    /// <summary>
    /// A freshly constructed connection reports Closed, so for the callers here the loop ends at
    /// once and Open runs.
    /// </summary>
    private void Open(MySqlConnection cn)
    {
      while (cn.State != ConnectionState.Closed)
      {
      }
      if (cn.State == ConnectionState.Closed)
        cn.Open();
    }

    public override void CreateDatabase()
    {
      throw new NotSupportedException("Creating a MySQL database is not supported.");
    }

    /// <summary>
    /// The id is formatted into the statement as an integer, and the table name is inserted as
    /// given.
    /// </summary>
    public override void DeleteRow(string tableName, int id)
    {
      ExecuteSQL($"DELETE FROM {tableName} WHERE ID = {id} ");
    }

    public override void DeleteTable(string tableName)
    {
      // MySQL takes the name bare: the base class's [brackets] are SQL Server syntax.
      ExecuteSQL("DROP TABLE " + tableName);
    }

    /// <summary>
    /// Fills a DataTable through an adapter; a statement that returns no rows yields an empty table
    /// rather than null.
    /// </summary>
    public override DataTable ExecuteSQL(string sql)
    {
      DataTable dataTable = new DataTable();
      using (MySqlConnection conn = new MySqlConnection(ConnectionString))
      {
        Open(conn);
        using (MySqlCommand cmd = new MySqlCommand(sql, conn))
        using (MySqlDataAdapter dAdapter = new MySqlDataAdapter(cmd))
        {
          dAdapter.Fill(dataTable);
        }
        conn.Close();
      }
      return dataTable;
    }

    /// <summary>
    /// Shared by the metadata lookups and the DataRow query; the parameters are attached before the
    /// adapter executes the command.
    /// </summary>
    private DataTable ExecuteQuery(string sql, params MySqlParameter[] parameters)
    {
      DataTable dataTable = new DataTable();
      using (MySqlConnection conn = new MySqlConnection(ConnectionString))
      {
        Open(conn);
        using (MySqlCommand cmd = new MySqlCommand(sql, conn))
        {
          cmd.Parameters.AddRange(parameters);
          using (MySqlDataAdapter dAdapter = new MySqlDataAdapter(cmd))
          {
            dAdapter.Fill(dataTable);
          }
        }
        conn.Close();
      }
      return dataTable;
    }

    public override void ExecuteSQL(string sql, object value)
    {
      MySqlParameter[] dbParameters = value is DataRow ? CreateMySqlParameter(sql, value as DataRow) : CreateMySqlParameter(sql, value);

      if (dbParameters.Length < 1)
        return;

      using (MySqlConnection conn = new MySqlConnection(ConnectionString))
      {
        Open(conn);
        using (MySqlCommand cmd = new MySqlCommand(sql, conn))
        {
          cmd.Parameters.AddRange(dbParameters);
          cmd.ExecuteNonQuery();
        }
        conn.Close();
      }
    }

    public override DataTable ExecuteQuery(string sql, DataRow row)
    {
      return ExecuteQuery(sql, CreateMySqlParameter(sql, row));
    }

    /// <summary>
    /// Returns one INFORMATION_SCHEMA.COLUMNS row per column, limited to the database selected by
    /// the connection string through DATABASE().
    /// </summary>
    public override IEnumerable<DataRow> GetColumnNames(string tableName)
    {
      string SQL = "SELECT * " +
        "FROM INFORMATION_SCHEMA.COLUMNS " +
      "WHERE TABLE_NAME = @tableName AND TABLE_SCHEMA = DATABASE()";
      DataTable data = ExecuteQuery(SQL, new MySqlParameter("@tableName", tableName));
      return data?.Rows.Cast<DataRow>();
    }

    /// <summary>
    /// True when at least one table with that name exists in the current database.
    /// </summary>
    public override bool TableExits(string TableName)
    {
      string SQL =
      "SELECT TABLE_NAME " +
      "\r\n FROM INFORMATION_SCHEMA.TABLES " +
      "\r\n WHERE TABLE_NAME = @tableName AND TABLE_SCHEMA = DATABASE()";

      return ExecuteQuery(SQL, new MySqlParameter("@tableName", TableName)).Rows.Count > 0;
    }

    /// <summary>
    /// Matches on Type.Name, so a nullable type such as int? has the name "Nullable`1" and falls to
    /// the nvarchar(255) default.
    /// </summary>
    protected override string GetSQLTypeAsString(Type dataType)
    {
      switch (dataType.Name)
      {
        case "Byte[]":
          return "longblob";
        case "Boolean":
          return "Boolean";
        case "Char":
          return "char";
        case "SByte":
          return "tinyint";
        case "Int16":
          return "smallint";
        case "Int32":
          return "int";
        case "Int64":
          return "bigint";
        case "Byte":
          return "tinyint UNSIGNED";
        case "UInt16":
          return "smallint UNSIGNED";
        case "UInt32":
          return "int UNSIGNED";
        case "UInt64":
          return "bigint UNSIGNED";
        case "Single":
          return "float";
        case "Double":
          return "double";
        case "Decimal":
          return "decimal";
        case "DateTime":
          return "datetime";
        case "Guid":
          return "char(36)";
        case "Object":
          return "variant";
        case "String":
          return "nvarchar(255) ";
        default:
          return "nvarchar(255)";
      }
    }

    private MySqlParameter[] CreateMySqlParameter(string SQL, object value)
    {
      List<MySqlParameter> dbParameters = new List<MySqlParameter>();
      foreach (PropertyInfo info in value.GetType().GetProperties())
      {
        if (SQL.ToUpper().Contains("@" + info.Name.ToUpper()))
          dbParameters.Add(new MySqlParameter("@" + info.Name, info.GetValue(value, null)));
      }

      return dbParameters.ToArray();
    }

    private MySqlParameter[] CreateMySqlParameter(string SQL, DataRow row)
    {
      List<MySqlParameter> dbParameters = new List<MySqlParameter>();
      foreach (DataColumn column in row.Table.Columns)
      {
        if (SQL.ToUpper().Contains("@" + column.ColumnName.ToUpper()))
          dbParameters.Add(new MySqlParameter("@" + column.ColumnName, row[column.ColumnName]));
      }

      return dbParameters.ToArray();
    }

    protected override String CreateTableScript(string table, PropertyInfo[] infos, string primaryKey)
    {
      // Only properties with at least one custom attribute become columns; the same filter is used
      // by UPDATESql and InsertSql.
      infos = infos.Where(x => x.CustomAttributes.Count() > 0).ToArray();
      StringBuilder str = new StringBuilder();
      String sql = "CREATE TABLE " + table + " " + Environment.NewLine + "(";
      str.Append(sql);
      str.Append(Environment.NewLine);
      foreach (PropertyInfo info in infos)
      {
        if (info.Name == primaryKey)
        {
          // The key column is always written as int AUTO_INCREMENT, whatever the property's own
          // type.
          sql = "  " + primaryKey + " int NOT NULL AUTO_INCREMENT PRIMARY KEY";
        }
        else
        {
          sql = "  " + info.Name + " " + GetSQLTypeAsString(info.PropertyType) + " NOT NULL";
        }

        // The comma is set by comparing with the last filtered property, so for properties ID and
        // Name with key "ID" the output is "(  ID int ... PRIMARY KEY ,  Name nvarchar(255)  NOT
        // NULL )".
        if (info != infos.Last())
          sql += " ,";

        sql += Environment.NewLine;

        str.Append(sql);
      }

      str.Append(")");
      return str.ToString();
    }

    public override string CreateTableScript(DataTable Table, string primaryKey)
    {
      // Returns an empty string, not a script, when the table already exists.
      if (TableExits(Table.TableName))
        return string.Empty;

      StringBuilder str = new StringBuilder();

      str.AppendFormat("CREATE TABLE {0} ({1}   ", Table.TableName, Environment.NewLine);
      bool first = true;
      // A separator is written before every column except the first, so no trailing comma comes
      // before ")".
      foreach (var column in Table.Columns.OfType<DataColumn>())
      {
        if (first)
          first = false;
        else
          str.Append("   ,");

        // Here the key keeps its mapped type, such as int or bigint, and other columns get NOT
        // NULL only when AllowDBNull is false.
        if (column.ColumnName == primaryKey)
          str.AppendFormat("{0} {1} not null AUTO_INCREMENT PRIMARY KEY {2}", primaryKey, GetSQLTypeAsString(column.DataType), Environment.NewLine);
        else
          str.AppendFormat("{0} {1} {2} {3}", column.ColumnName, GetSQLTypeAsString(column.DataType).ToUpper(), column.AllowDBNull ? "" : " NOT NULL", Environment.NewLine);
      }
      str.AppendFormat(")");
      return str.ToString();
    }

    public override String UPDATESql<T>(string table, string[] primaryKey)
    {
      var info = typeof(T).GetProperties().Where(x => x.CustomAttributes.Count() > 0).ToArray();
      StringBuilder str = new StringBuilder();
      var sql = "UPDATE " + table + " SET " + Environment.NewLine;
      str.Append(sql);
      StringBuilder where = new StringBuilder();
      StringBuilder update = new StringBuilder();

      foreach (PropertyInfo inf in info)
      {
        sql = " " + inf.Name + " = @" + inf.Name;
        // The separator is decided by position among the properties that are not keys, so the
        // final SET item has none; keys lose their comma through Replace.
        if (inf != info.LastOrDefault(x => !primaryKey.Contains(x.Name)))
          sql += ", " + Environment.NewLine;

        if (primaryKey.Contains(inf.Name))
        {
          // The first key opens the WHERE clause and later keys are joined with AND; Replace
          // removes the separator comma from key items.
          if (where.Length < 1)
            where.Append(Environment.NewLine + " WHERE" + sql.Replace(",", ""));
          else
            where.Append("   AND" + sql.Replace(",", ""));
        }
        else
          update.Append(sql);
      }

      str.Append(update);
      str.Append(where);
      return str.ToString();
    }

    public override string InsertSql<T>(string table, string primaryKey)
    {
      var info = typeof(T).GetProperties().Where(x => x.CustomAttributes.Count() > 0).ToArray();
      StringBuilder str = new StringBuilder();
      var sql = "INSERT INTO " + table + " " + Environment.NewLine;
      str.Append(sql);
      StringBuilder columns = new StringBuilder();
      columns.Append("(");
      StringBuilder values = new StringBuilder();
      values.Append("Values(");
      foreach (PropertyInfo inf in info)
      {
        if (inf.Name == primaryKey)
          continue;

        sql = inf.Name ?? "";
        // The skipped primary key does not count in the Last() check, so no comma is left before ")".
        if (inf != info.Last(x => x.Name != primaryKey))
          sql += ", " + Environment.NewLine;

        columns.Append(sql);

        // The same text, including its trailing separator, is reused for the placeholder, so each
        // value lines up with its column.
        values.Append("@" + sql);
      }

      columns.Append(")");
      values.Append(")");

      str.Append(columns);
      str.Append(Environment.NewLine);
      str.Append(values);

      return str.ToString();
    }

    /// <summary>
    /// Returns the field, which starts as an empty string.
    /// </summary>
    public override String ErrorMessage
    {
      get { return _errorMessage; }
    }

    /// <summary>
    /// True only when a connection can be opened; a MySqlException is swallowed and reported as
    /// false, while other exception types propagate.
    /// </summary>
    public override bool Exist
    {
      get
      {
        bool result = false;

        using (MySqlConnection conn = new MySqlConnection(ConnectionString))
        {
          try
          {
            Open(conn);
            result = true;
          }
          catch (MySqlException)
          {
          }
          conn.Close();
        }

        return result;
      }
    }

    public override IEnumerable<string> TableList
    {
      get
      {
        // Lists only base tables, not views, in the current database, sorted by name; the first
        // column of each result row is the name.
        string Sql = "SELECT TABLE_NAME "
                     + " FROM INFORMATION_SCHEMA.TABLES "
                     + " WHERE TABLE_TYPE = 'BASE TABLE' AND TABLE_SCHEMA = DATABASE() ORDER BY TABLE_NAME ASC";

        List<string> Tables = new List<string>();
        foreach (DataRow row in ExecuteSQL(Sql)?.Rows)
        {
          Tables.Add(row[0].ToString());
        }
        return Tables;
      }
    }

    public override string ConnectionString { get; set; }
  }
}
