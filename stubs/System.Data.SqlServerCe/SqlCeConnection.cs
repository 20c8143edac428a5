// Stand-in for SQL Server Compact's SqlCeConnection, SqlCeEngine and its exceptions
// (System.Data.SqlServerCe), written on SQLite. The file's password is checked on open, not
// used to encrypt it.
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class SqlCeInvalidDatabaseFormatException : SqlCeException
    {
        public SqlCeInvalidDatabaseFormatException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class SqlCeConnection : IDisposable
    {
        // Marks a file made by SqlCeEngine.CreateDatabase ("SqCe").
        internal const int ApplicationId = 0x53714365;

        static SqlCeConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <param name="connectionString">"Data Source=file.sdf;Password=..."</param>
        public SqlCeConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            DataSource = builder.TryGetValue("Data Source", out object source) ? source.ToString() : "";
            Password = builder.TryGetValue("Password", out object password) ? password.ToString() : "";
        }

        public string DataSource { get; }
        internal string Password { get; }
        internal SqliteConnection Sqlite { get; private set; }

        public void Open()
        {
            if (!File.Exists(DataSource))
                throw new SqlCeException("The database file cannot be found. [ Data Source = " + DataSource + " ]");
            Sqlite = Connect(SqliteOpenMode.ReadWrite);
            try
            {
                if (Pragma("application_id") != ApplicationId)
                    throw new SqlCeInvalidDatabaseFormatException("The file is not a valid database file. [ " + DataSource + " ]");
            }
            catch (SqliteException ex)
            {
                Close();
                throw new SqlCeInvalidDatabaseFormatException("The file is not a valid database file. [ " + DataSource + " ]", ex);
            }
            catch (SqlCeException)
            {
                Close();
                throw;
            }
            // The password check compares the first four bytes of the SHA-256 hash of the UTF-8
            // password, read as an int, with the file's user_version. That value is written by
            // CreateDatabase.
            if (Pragma("user_version") != PasswordHash(Password))
            {
                Close();
                throw new SqlCeException("The specified password does not match the database password. [ " + DataSource + " ]");
            }
        }

        public void Close()
        {
            Sqlite?.Dispose();
            Sqlite = null;
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteConnection Connect(SqliteOpenMode mode)
        {
            // Pooling is off, so closing or disposing this connection releases the file rather
            // than keeping it open in a pool.
            var builder = new SqliteConnectionStringBuilder { DataSource = DataSource, Mode = mode, Pooling = false };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        internal int Pragma(string name)
        {
            using (var command = Sqlite.CreateCommand())
            {
                command.CommandText = "PRAGMA " + name;
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        internal static int PasswordHash(string password)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")), 0);
        }
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly SqlCeConnection _connection;

        public SqlCeEngine(string connectionString)
        {
            _connection = new SqlCeConnection(connectionString);
        }

        /// <summary>
        /// Makes a new empty database file protected by the connection's password.
        /// </summary>
        public void CreateDatabase()
        {
            if (File.Exists(_connection.DataSource))
                throw new SqlCeException("File already exists. Try using a different database name. [ File name = " + _connection.DataSource + " ]");
            using (var sqlite = _connection.Connect(SqliteOpenMode.ReadWriteCreate))
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = "PRAGMA application_id = " + SqlCeConnection.ApplicationId
                    + "; PRAGMA user_version = " + SqlCeConnection.PasswordHash(_connection.Password);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// There is no older file format here: a file that opens is current, any other is refused
        /// as on open.
        /// </summary>
        public void Upgrade()
        {
            _connection.Open();
            _connection.Close();
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
