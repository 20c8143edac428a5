/*
 * Declares the contracts the data layer works through: the database kinds, a row keyed by an int
 * ID, the details a context needs to connect, and a stored connection that is both. A context
 * creates the database, checks tables and columns, builds create, insert and update SQL and runs
 * queries. A table pairs a context with a table name and moves objects in and out. A typed model
 * gets, sets and deletes rows by ID and declares an event for changes to its data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseInterface.Default;

namespace DatabaseInterface
{
    public enum DatabaseTypeEnum
    {
        /// <summary>
        /// None is the enum's default value, so a connection whose type is never set reads as None.
        /// </summary>
        None,
        SQLCompact,
        MySQL
    }

    /// <summary>
    /// A stored row: its key, -1 or 0 until it is saved.
    /// </summary>
    public interface IDataRow
    {
        int ID { get; set; }
    }

    /// <summary>
    /// What a context needs to reach a database.
    /// </summary>
    public interface ILogin
    {
        DatabaseTypeEnum DatabaseType { get; }
        string IP { get; }
        string Port { get; }
        string DataSource { get; }
        string UserName { get; }
        string Password { get; }
    }

    /// <summary>
    /// A stored connection.
    /// </summary>
    public interface ILoginDetail : ILogin, IDataRow
    {
    }

    public interface IDatabaseFactory
    {
        ILoginDetail LoginDetails { get; }
    }

    public interface IDatabaseContext
    {
        string DataSource { get; }
        DefaultLogin Location { get; }
        string ErrorMessage { get; }
        bool Exist { get; }
        IEnumerable<string> TableList { get; }
        string ConnectionString { get; }

        bool CheckIfColumnExits<T>(string TableName);
        void CreateDatabase();
        string CreateTableScript(DataTable Table, string primaryKey);
        string CreateTableScript<T>(string table, string primaryKey);
        void DeleteRow(string tableName, int id);
        void DeleteTable(string tableName);
        DataTable ExecuteSQL(string sql);
        IEnumerable<T> ExecuteSQL<T>(string sql);
        void ExecuteSQL(string sql, object value);
        DataTable ExecuteQuery(string sql, DataRow row);
        IEnumerable<DataRow> GetColumnNames(string tableName);
        string InsertSql<T>(string table, string primaryKey);
        string InsertSql(DataRow row, string primaryKey);
        bool TableExits(string tableName);
        /// <summary>
        /// Takes any number of key names, unlike the DataRow overload, which takes a single key.
        /// </summary>
        string UPDATESql<T>(string table, params string[] primaryKey);
        string UPDATESql(DataRow row, string primaryKey);
    }

    /// <summary>
    /// A table of a database, as the factory and the links hold it.
    /// </summary>
    public interface IDataTable
    {
        IDatabaseContext DB { get; }
        string TableName { get; }
        IEnumerable<object> DataObjects { get; }
        DataTable GetTable();
        void GetItemAsync();
        int SetObject(object value);
        void DeleteObject(object value);
    }

    public interface IDatabaseModel<TType> where TType : class, IDataRow
    {
        IEnumerable<TType> Data { get; }
        TType GetItem(int ID);
        IEnumerable<TType> GetItems();
        int SetItem(TType value);
        void DeleteItem(int id);
        event EventHandler DatabaseDataChanged;
    }
}
