using System;
using System.IO;
using DatabaseInterface;
using DatabaseInterface.SQLDatabase;

// The tests share the program's static data factory and selection event: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Logins for the test databases: a new .sdf file in the temp folder, and the MariaDB that
    /// test.sh starts (GARAGE_MYSQL_* variables override its address and account).
    /// </summary>
    static class TestDatabase
    {
        public static NewLoginDetail SqlCompact(string password = "secret")
        {
            return new NewLoginDetail(DatabaseTypeEnum.SQLCompact)
            {
                DataSource = Path.Combine(Path.GetTempPath(), "garage-" + Guid.NewGuid().ToString("N") + ".sdf"),
                Password = password
            };
        }

        public static SQLContext NewSqlCompact()
        {
            var context = new SQLContext(SqlCompact());
            context.CreateDatabase();
            return context;
        }

        private static NewLoginDetail _garage;

        /// <summary>
        /// The program's data factory logged in to a new .sdf file, once per test run: the
        /// factory keeps its models for the whole process, so tests log in through this alone.
        /// </summary>
        public static NewLoginDetail Garage()
        {
            lock (typeof(TestDatabase))
            {
                if (_garage == null)
                {
                    var login = SqlCompact();
                    new SQLContext(login).CreateDatabase();
                    QuaraRex.CustomerDatabaseFactory.Login(login);
                    _garage = login;
                }
                return _garage;
            }
        }

        /// <param name="second">the second database on the same server, which test.sh also grants</param>
        public static NewLoginDetail MySql(bool second = false)
        {
            return new NewLoginDetail(DatabaseTypeEnum.MySQL)
            {
                IP = Setting("HOST", "127.0.0.1"),
                Port = Setting("PORT", "3306"),
                DataSource = second ? Setting("DATABASE2", "garage_test2") : Setting("DATABASE", "garage_test"),
                UserName = Setting("USER", "garage"),
                Password = Setting("PASSWORD", "garage")
            };
        }

        public static SQLContext Context(DatabaseTypeEnum type)
        {
            return type == DatabaseTypeEnum.MySQL ? new SQLContext(MySql()) : NewSqlCompact();
        }

        /// <summary>A table name no earlier run has used.</summary>
        public static string NewTableName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable("GARAGE_MYSQL_" + name) ?? fallback;
        }
    }
}
