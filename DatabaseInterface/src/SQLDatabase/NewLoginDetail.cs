/*
 * Holds connection details for a new database: address, port, data source and credentials, all
 * starting as empty strings with ID at -1, plus a database type fixed at construction.
 */
using DatabaseInterface.Default;

using System;
namespace DatabaseInterface.SQLDatabase
{
    public class NewLoginDetail : ILoginDetail, IDataRow
    {
        public NewLoginDetail(DatabaseTypeEnum type)
        {
            DatabaseType = type;
        }
        public int ID { get; set; } = -1;
        public string IP { get; set; } = String.Empty;
        public string Port { get; set; } = String.Empty;
        public string DataSource { get; set; } = String.Empty;
        public string UserName { get; set; } = String.Empty;
        public string Password { get; set; } = String.Empty;

        public DatabaseTypeEnum DatabaseType { get; }
    }
}
