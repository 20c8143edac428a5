/*
 * Picks one backend by DatabaseTypeEnum at construction: SqlCompact for SQLCompact, MySqlDB for
 * MySQL. It then forwards each call to that backend through the single _database field. Every
 * forwarding method catches any exception and rethrows a plain Exception whose message names the
 * operation, keeping the original as InnerException. The properties pass results straight through
 * with no wrapping.
 */
using System.Collections.Generic;
using System.Data;
using System;
using DatabaseInterface.Default;
using DatabaseInterface.Model;

namespace DatabaseInterface.SQLDatabase
{
  /// <summary>
  /// Facade that picks the concrete database by type and wraps each failure in an Exception naming
  /// the operation.
  /// </summary>
  public sealed class SQLContext : IDatabaseContext
  {
    private readonly IDatabaseContext _database;
    /// <summary>
    /// A login of this kind carries no location, so a fresh DefaultLogin is supplied; only the
    /// SQLCompact backend receives it.
    /// </summary>
    public SQLContext(ILogin login) : this(new DefaultLogin(), login.DatabaseType, login.IP, login.Port, login.DataSource, login.UserName, login.Password)
    {
    }

    /// <summary>
    /// The cast yields null when the login is not a DefaultLogin, and that null location is passed
    /// on.
    /// </summary>
    public SQLContext(ILoginDetail login) : this(login as DefaultLogin, login.DatabaseType, login.IP, login.Port, login.DataSource, login.UserName, login.Password)
    {
    }

    public SQLContext(DefaultLogin location, DatabaseTypeEnum type, string server, string port, string dataSource, string userName, string password)
    {
      Type = type;
      // Types other than SQLCompact and MySQL leave _database null; only Exist and TableList guard
      // against that, every other member will throw.
      switch (Type)
      {
        case DatabaseTypeEnum.SQLCompact:
          _database = new SqlCompact(location, dataSource, password);
          break;

        case DatabaseTypeEnum.MySQL:
          // The MySQL backend takes no location, so the given location is not used for it.
          _database = new MySqlDB(server, port, password, userName, dataSource);
          break;
      }
    }
    /// <summary>
    /// Builds the same backends as the constructor above but without a location. The SQLCompact
    /// backend is created from data source and password alone.
    /// </summary>
    public SQLContext(DatabaseTypeEnum type, string server, string port, string dataSource, string userName, string password)
    {
      Type = type;
      switch (Type)
      {
        case DatabaseTypeEnum.SQLCompact:
          _database = new SqlCompact(dataSource, password);
          break;

        case DatabaseTypeEnum.MySQL:
          _database = new MySqlDB(server, port, password, userName, dataSource);
          break;
      }
    }



    #region Properties

    /// <summary>
    /// These three properties dereference _database without a null check, so for an unsupported
    /// type they throw NullReferenceException unwrapped.
    /// </summary>
    public string DataSource => _database.DataSource;
    public DefaultLogin Location => _database.Location;
    public string ErrorMessage => _database.ErrorMessage;
    /// <summary>
    /// With no backend this reports false; for MySQL it is true only when a connection can be
    /// opened.
    /// </summary>
    public bool Exist => _database?.Exist ?? false;
    /// <summary>
    /// Falls back to an empty list so callers can enumerate without a null check.
    /// </summary>
    public IEnumerable<string> TableList => _database?.TableList ?? new List<string>();
    public DatabaseTypeEnum Type { get; private set; }
    /// <summary>
    /// Stored here only: no constructor sets it, and it is not passed to the backend.
    /// </summary>
    public UserLoginDetail UserLogin { get; set; }

    #endregion Properties

    #region Function

    public bool CheckIfColumnExits<T>(string TableName)
    {
      try
      {
        // With no backend the call throws NullReferenceException inside the try, which is then
        // wrapped like any other failure.
        return _database.CheckIfColumnExits<T>(TableName);
      }
      catch (Exception ex)
      {
        throw new Exception("Check if Column " + TableName + " exist", ex);
      }
    }

    public void CreateDatabase()
    {
      try
      {
        // For MySQL this always fails with NotSupportedException, which surfaces wrapped as "Error
        // creating database MySqlDB".
        _database.CreateDatabase();
      }
      catch (Exception ex)
      {
        throw new Exception("Error creating database "+ _database.GetType().Name, ex);
      }
    }
    public string CreateTableScript(DataTable Table, string primaryKey)
    {
      try
      {
        return _database.CreateTableScript(Table, primaryKey);
      }
      catch (Exception ex)
      {
        // A DataTable renders through its ToString, which gives its TableName.
        throw new Exception($"Unable to create Table {Table} with key {primaryKey}", ex);
      }
    }
    public string CreateTableScript<T>(string table, string primaryKey)
    {
      try
      {
        return _database.CreateTableScript<T>(table, primaryKey);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to create Table "+ table +" with key " +primaryKey, ex);
      }
    }
    public void DeleteRow(string tableName, int id)
    {
      try
      {
         // For MySQL the delete runs immediately on its own connection; a missing row is not an
         // error, since nothing checks the affected count.
         _database.DeleteRow(tableName, id);
      }
      catch (Exception ex)
      {
        throw new Exception($"Unable to delete row {id} in {tableName}", ex);
      }
    }
    public void DeleteTable (string tableName)
    {
      try
      {
        _database.DeleteTable(tableName);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to delete Table " + tableName, ex);
      }
    }
    public DataTable ExecuteSQL(string sql)
    {
      try
      {
        return _database.ExecuteSQL(sql);
      }
      catch (Exception ex)
      {
        // The full SQL text is put in the message after a newline, so any literal values embedded
        // in it appear in logs.
        throw new Exception("Error executing \n" + sql, ex);
      }
    }
    public IEnumerable<T> ExecuteSQL<T>(string sql)
    {
      try
      {
        return _database.ExecuteSQL<T>(sql);
      }
      catch (Exception ex)
      {
        throw new Exception("Error executing '"+ typeof(T).Name+ "' \n"+ sql, ex);
      }
    }
    public void ExecuteSQL(string sql, object value)
    {
      try
      {
        _database.ExecuteSQL(sql, value);
      }
      catch (Exception ex)
      {
        // A null value gives an empty type name in the message instead of failing while building
        // it.
        throw new Exception("Error executing '" + value?.GetType().Name + "'\n" + sql, ex);
      }
    }
    public DataTable ExecuteQuery(string sql, DataRow row)
    {
      try
      {
        // Only the row's columns whose names occur as @Name in the SQL become parameters in the
        // MySQL backend.
        return _database.ExecuteQuery(sql, row);
      }
      catch (Exception ex)
      {
        throw new Exception("Error executing \n" + sql, ex);
      }
    }
    public IEnumerable<DataRow> GetColumnNames(string tableName)
    {
      try
      {
        return _database.GetColumnNames(tableName);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to find column \n" + tableName, ex);
      }

    }
    public string InsertSql<T>(string table, string primaryKey)
    {
      try
      {
        return _database.InsertSql<T>(table, primaryKey);
      }
      catch (Exception ex)
      {
        // The key is appended with no space after "with key", so table "Users" and key "Id" give
        // "Error Insert Users with keyId".
        throw new Exception("Error Insert "+ table + " with key" + primaryKey, ex);
      }
    }

    public string InsertSql(DataRow row, string primaryKey)
    {
      try
      {
        return _database.InsertSql(row, primaryKey);
      }
      catch (Exception ex)
      {
        throw new Exception("Error Insert row " + row.Table.TableName + " with key" + primaryKey, ex);
      }
    }
    public bool TableExits(string tableName)
    {
      try
      {
        // For MySQL this looks the name up in INFORMATION_SCHEMA.TABLES of the connected database
        // only.
        return _database.TableExits(tableName);
      }
      catch (Exception ex)
      {
        throw new Exception("Error finding Table " + tableName, ex);
      }
    }
    public string UPDATESql<T>(string table, string[] primaryKey)
    {
      try
      {
        return _database.UPDATESql<T>(table, primaryKey);
      }
      catch (Exception ex)
      {
        // The keys are joined with ", ", so {"Id","Code"} produce "...with keyId, Code".
        throw new Exception($"Error updating Table {table} with key{string.Join(", ", primaryKey)}", ex);
      }
    }
    public string UPDATESql(DataRow row, string primaryKey)
    {
      try
      {
        return _database.UPDATESql(row, primaryKey);
      }
      catch (Exception ex)
      {
        throw new Exception("Error Updating Table " + row.Table.TableName + " with key" + primaryKey, ex);
      }
    }
    #endregion Function


    /// <summary>
    /// For MySQL this is the string built at construction from server, port, password, user id and
    /// database.
    /// </summary>
    public string ConnectionString => _database.ConnectionString;
  }
}
