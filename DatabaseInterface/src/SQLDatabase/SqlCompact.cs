using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using DatabaseInterface.Default;

namespace DatabaseInterface.SQLDatabase
{
  /// <summary>
  /// SQL Server Compact implementation of the database context: one .sdf file, whose password is
  /// the login's; every call opens its own connection and closes it before returning.
  /// </summary>
  internal class SqlCompact : DatabaseContext
  {
    private string _errorMessage = string.Empty;

    public SqlCompact(string dataSource, string password) : base(dataSource)
    {
      ConnectionString = $"Data Source={dataSource};Password={password}";
    }
    public SqlCompact(DefaultLogin location, string dataSource, string password) : base(location, dataSource)
    {
      ConnectionString = $"Data Source={dataSource};Password={password}";
    }

    public override void CreateDatabase()
    {
      using (SqlCeEngine engine = new SqlCeEngine(ConnectionString))
      {
        engine.CreateDatabase();
      }
    }

    public override DataTable ExecuteSQL(string sql)
    {
      return ExecuteQuery(sql);
    }

    private DataTable ExecuteQuery(string sql, params SqlCeParameter[] parameters)
    {
      DataTable dataTable = new DataTable();
      using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
      {
        conn.Open();
        using (SqlCeCommand cmd = new SqlCeCommand(sql, conn))
        {
          cmd.Parameters.AddRange(parameters);
          using (SqlCeDataAdapter dAdapter = new SqlCeDataAdapter(cmd))
          {
            dAdapter.Fill(dataTable);
          }
        }
        conn.Close();
      }
      return dataTable;
    }

    /// <summary>
    /// Binds the @names in the SQL text from a DataRow's columns or an object's properties; when
    /// no name matches, the statement is skipped.
    /// </summary>
    public override void ExecuteSQL(string sql, object value)
    {
      var parameters = value is DataRow row
        ? CreateSqlCeParameter(sql, row)
        : value.GetType().GetProperties().Where(x => Names(sql, x.Name)).Select(x => new SqlCeParameter("@" + x.Name, x.GetValue(value, null)));
      SqlCeParameter[] dbParameters = parameters.ToArray();
      if (dbParameters.Length < 1)
        return;

      using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
      {
        conn.Open();
        using (SqlCeCommand cmd = new SqlCeCommand(sql, conn))
        {
          cmd.Parameters.AddRange(dbParameters);
          cmd.ExecuteNonQuery();
        }
        conn.Close();
      }
    }

    /// <summary>
    /// A query whose @names are bound from the row's columns, as ExecuteSQL binds them.
    /// </summary>
    public override DataTable ExecuteQuery(string sql, DataRow row)
    {
      return ExecuteQuery(sql, CreateSqlCeParameter(sql, row).ToArray());
    }

    /// <summary>
    /// The row's columns whose @names stand in the SQL text, as parameters.
    /// </summary>
    private static IEnumerable<SqlCeParameter> CreateSqlCeParameter(string sql, DataRow row)
    {
      return row.Table.Columns.Cast<DataColumn>().Where(x => Names(sql, x.ColumnName)).Select(x => new SqlCeParameter("@" + x.ColumnName, row[x]));
    }

    private static bool Names(string sql, string name)
    {
      return sql.ToUpper().Contains("@" + name.ToUpper());
    }

    public override IEnumerable<DataRow> GetColumnNames(string tableName)
    {
      string SQL = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName";
      return ExecuteQuery(SQL, new SqlCeParameter("@tableName", tableName)).Rows.Cast<DataRow>();
    }

    public override bool TableExits(string TableName)
    {
      string SQL = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @tableName";
      return ExecuteQuery(SQL, new SqlCeParameter("@tableName", TableName)).Rows.Count > 0;
    }

    protected override string GetSQLTypeAsString(Type dataType)
    {
      switch (dataType.Name)
      {
        case "Byte[]":
          return "image";
        case "Boolean":
          return "bit";
        case "Int32":
          return "int";
        case "Int64":
          return "bigint";
        case "Double":
          return "float";
        case "DateTime":
          return "datetime";
        default:
          return "nvarchar(4000)";
      }
    }

    public override string ErrorMessage => _errorMessage;

    public override bool Exist => File.Exists(DataSource);

    public override IEnumerable<string> TableList =>
      ExecuteSQL("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'TABLE' ORDER BY TABLE_NAME")
        .Rows.Cast<DataRow>().Select(x => x[0].ToString()).ToList();
  }

  public static class SqlCompactDatabase
  {
    /// <summary>
    /// Upgrades a file of an older SQL Server Compact format in place and goes on with the same
    /// context; the message is why the file was refused.
    /// </summary>
    public static SQLContext UpgradeDatabase(SQLContext context, string message)
    {
      try
      {
        using (SqlCeEngine engine = new SqlCeEngine(context.ConnectionString))
        {
          engine.Upgrade();
        }
      }
      catch (SqlCeException ex)
      {
        throw new Exception(message, ex);
      }
      return context;
    }

    /// <summary>
    /// The tables of the login's database, or null when it cannot be opened with that login.
    /// </summary>
    public static DataTableModel GetDataTable(ILoginDetail login)
    {
      try
      {
        var model = new DataTableModel(login);
        // Listing the tables opens the database: a wrong password or file throws here.
        return model.TableList != null ? model : null;
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
