/*
 * Drives the log-in, user-list, set-up and backup models without their windows. Settings are a
 * DefaultLoginModel set on the shared DatabaseLinks.Content and hold connections, one of them
 * selected. LoginList and UserLoginCtrlModel then work on the users database of the connection
 * chosen there. The backup tests build a ProgressItem by reflection: they fill its private
 * destination and source table, then call CreateTable and the private Start, which copies the rows
 * into a DatabaseCtrlModel's database.
 */
using System.Linq;
using DatabaseInterface;
using DatabaseInterface.Default;
using DatabaseInterface.Model;
using DatabaseInterface.SQLDatabase;
using DatabaseInterface.UIControls;
using DatabaseInterface.Views;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The log-in and user screens' models, on SQL Server Compact stand-in files; they share
    /// DatabaseLinks.Content, so they stay in this one class.
    /// </summary>
    public class DatabaseInterfaceViewsTests
    {
        /// <summary>
        /// New settings, as the program keeps them in Default.sdf, holding one connection to a new
        /// users database, selected.
        /// </summary>
        private static DefaultLogin UseNewSettings()
        {
            // The settings .sdf is created before DefaultLoginModel is built on it. Replacing
            // DefaultSettings gives each test settings that hold only the connections it adds.
            var settings = TestDatabase.SqlCompact();
            new SQLContext(settings).CreateDatabase();
            DatabaseLinks.Content.DefaultSettings = new DefaultLoginModel(settings);
            return AddConnection(true);
        }

        private static DefaultLogin AddConnection(bool selected)
        {
            // Each connection gets its own new users database, so the log-in test can tell which
            // one a login used.
            var database = TestDatabase.NewSqlCompact();
            var login = new DefaultLogin { DatabaseType = DatabaseTypeEnum.SQLCompact, DataSource = database.DataSource, Password = "secret", IsSelected = selected };
            DatabaseLinks.Content.DefaultSettings.SetItem(login);
            return login;
        }

        [Fact]
        public void UserListCreatesTracksAndAppliesAChange()
        {
            UseNewSettings();
            var list = new LoginList(null, null);
            // Create stores the user and returns its key. A list read right after that has no
            // pending change.
            int id = list.Create(new UserLoginDetail { Username = "ann", Password = "pw", AppCode = "Mechanic", AccessLevel = AccesLevelEnum.Mechanic });
            var item = list.GetItems.Single();
            Assert.Equal(id, item.ID);
            Assert.False(list.HasChanged);

            // Changing the role on the item marks the list as changed until Apply writes it. The
            // new list read next shows the change was stored and that the access level followed
            // the role to Accounts.
            item.AppCodeItem = "Accounts";
            Assert.True(list.HasChanged);
            list.Apply();
            Assert.False(list.HasChanged);

            var stored = new LoginList(null, null).GetItems.Single();
            Assert.Equal(new object[] { id, "ann", "pw", "Accounts", AccesLevelEnum.Accounts },
                new object[] { stored.ID, stored.Username, stored.Password, stored.AppCodeItem, stored.AccessLevel });
        }

        [Fact]
        public void LogInLetsTheFirstInThenChecksThePassword()
        {
            var selected = UseNewSettings();
            var other = AddConnection(false);
            // A new log-in model starts on the selected connection.
            var model = new UserLoginCtrlModel { UserName = "anyone", Password = "x" };
            Assert.Equal(selected.ID, model.DatabaseLogin.ID);

            // The other connection's users database has no users. A login there lets any name and
            // password in, with an empty app code, and makes that connection the default setting.
            model.DatabaseLogin = model.LoginList.Single(x => x.ID == other.ID);
            Assert.True(model.Login());
            Assert.Equal(new[] { "anyone", "" }, new[] { model.SelectedUser.Username, model.SelectedUser.AppCode });
            Assert.Equal(other.ID, DatabaseLinks.Content.DefaultSetting.ID);

            // Once a user exists, the password must match. A wrong one fails and clears
            // SelectedUser; the right one signs in with the stored app code.
            new LoginList(null, null).Create(new UserLoginDetail { Username = "ann", Password = "pw", AppCode = "MOT" });
            model.UserName = "ann";
            model.Password = "wrong";
            Assert.False(model.Login());
            Assert.Null(model.SelectedUser);
            model.Password = "pw";
            Assert.True(model.Login());
            Assert.Equal("MOT", model.SelectedUser.AppCode);
        }

        [Fact]
        public void AccessLevelFollowsItsNameAndTheRole()
        {
            // AccessLevelString and AccessLevel stay in step both ways, and setting AppCodeItem
            // sets both. Accounts gives Accounts, while Receptionist gives Administrator.
            var item = new LoginItem(new UserLoginDetail());
            item.AccessLevelString = "MOT";
            Assert.Equal(AccesLevelEnum.MOT, item.AccessLevel);
            item.AccessLevel = AccesLevelEnum.Mechanic;
            Assert.Equal("Mechanic", item.AccessLevelString);
            item.AppCodeItem = "Accounts";
            Assert.Equal(new object[] { AccesLevelEnum.Accounts, "Accounts" }, new object[] { item.AccessLevel, item.AccessLevelString });
            item.AppCodeItem = "Receptionist";
            Assert.Equal(new object[] { AccesLevelEnum.Administrator, "Administrator" }, new object[] { item.AccessLevel, item.AccessLevelString });
        }

        /// <summary>
        /// Once the set-up dialog is confirmed, the settings database's link is its
        /// DefaultLoginModel; the page layouts still read that database as a table model.
        /// </summary>
        [Fact]
        public void DefaultDatabaseIsATableModelAfterTheSetUp()
        {
            // The link goes in through the indexer under DefaultDatabase rather than through
            // DefaultSettings. GetDefaultDatabase must still return it.
            var settings = TestDatabase.SqlCompact();
            new SQLContext(settings).CreateDatabase();
            DatabaseLinks.Content[DatabaseLinks.Content.DefaultDatabase] = new DefaultLoginModel(settings);
            Assert.NotNull(DatabaseLinks.Content.GetDefaultDatabase());
        }

        /// <summary>
        /// The backup copy of one table. DataTableName.Table, which the copy's constructor reads,
        /// shows a MessageBox on error and so cannot load under Mono: the source rows are read as it
        /// reads them ("SELECT * FROM" the table) and handed to the item, whose own code copies them.
        /// </summary>
        private static ProgressItem Copy(string table, SQLContext source, DatabaseCtrlModel destination)
        {
            var item = new ProgressItem(table);
            // The fields and Start are private, so reflection reaches them. The names must match
            // ProgressItem's members exactly, or GetField returns null and the SetValue call on it
            // throws.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(ProgressItem).GetField("_destination", flags).SetValue(item, destination);
            typeof(ProgressItem).GetField("_sourceTable", flags).SetValue(item, source.ExecuteSQL("SELECT * FROM " + table));
            // CreateTable is called before Start, so the destination table is in place for the
            // rows Start copies.
            item.CreateTable();
            typeof(ProgressItem).GetMethod("Start", flags).Invoke(item, null);
            return item;
        }

        [Fact]
        public void ProgressItemCopiesATableAndDatesBefore1900BecomeToday()
        {
            var source = TestDatabase.NewSqlCompact();
            // The first job's date falls before the cut-off in the test's name and the second
            // after it. One row shows the replacement; the other shows that later dates are kept.
            source.ExecuteSQL("CREATE TABLE Jobs ([ID] int IDENTITY(1,1) PRIMARY KEY, [Name] nvarchar(50), [Done] datetime)");
            source.ExecuteSQL("INSERT INTO Jobs (Name, Done) VALUES (@Name, @Done)", new { Name = "Brakes", Done = new System.DateTime(1850, 1, 1) });
            source.ExecuteSQL("INSERT INTO Jobs (Name, Done) VALUES (@Name, @Done)", new { Name = "Clutch", Done = new System.DateTime(2020, 5, 6) });
            var target = TestDatabase.SqlCompact();
            new SQLContext(target).CreateDatabase();
            // The destination model is built on the target file, so the file must be created
            // first.
            var destination = new DatabaseCtrlModel(target);

            var item = Copy("Jobs", source, destination);

            var rows = new SQLContext(target).ExecuteSQL("SELECT * FROM Jobs ORDER BY ID").Rows;
            Assert.Equal(new[] { "Brakes", "Clutch" }, rows.Cast<System.Data.DataRow>().Select(x => x["Name"]));
            // Only the date part is compared, because the replacement's time of day is not
            // checked.
            Assert.Equal(System.DateTime.Today, ((System.DateTime)rows[0]["Done"]).Date);
            Assert.Equal(new System.DateTime(2020, 5, 6), rows[1]["Done"]);
            Assert.True(item.IsDone);
            // After copying, the destination model's SelectedTable is the copied table.
            Assert.Equal("Jobs", destination.SelectedTable.TableName);
        }

        [Fact]
        public void ProgressItemCopiesATableWithTextKeys()
        {
            var source = TestDatabase.NewSqlCompact();
            // The primary key is text with no identity, so the copy has to insert the key values
            // as they are. Only Name is checked afterwards.
            source.ExecuteSQL("CREATE TABLE Parts ([ID] nvarchar(10) PRIMARY KEY, [Name] nvarchar(50))");
            source.ExecuteSQL("INSERT INTO Parts (ID, Name) VALUES (@ID, @Name)", new { ID = "BP-1", Name = "Brake pad" });
            var target = TestDatabase.SqlCompact();
            new SQLContext(target).CreateDatabase();

            Copy("Parts", source, new DatabaseCtrlModel(target));

            Assert.Equal(new object[] { "Brake pad" }, new SQLContext(target).ExecuteSQL("SELECT Name FROM Parts").Rows.Cast<System.Data.DataRow>().Select(x => x[0]));
        }

        /// <summary>
        /// Two MySQL databases on one server: each lists, finds and describes its own tables only,
        /// a model creates its table beside a same-named one of the other database, and the backup
        /// copies a table from one into the other (through Copy).
        /// </summary>
        [Fact]
        public void MySqlTablesAreTheConnectionsOwnAndBackupCopiesBetweenDatabases()
        {
            var garage = new SQLContext(TestDatabase.MySql());
            // other is the second database named in the summary; garage and destination both use
            // the first.
            var other = new SQLContext(TestDatabase.MySql(true));
            string copied = TestDatabase.NewTableName("Copied"), created = TestDatabase.NewTableName("Created");
            // Both table names are first made in other: copied gets a row and created stays empty.
            new Cars<Car>(other, copied).SetItem(new Car { RegNumber = "OTHER" });
            new Cars<Car>(other, created);
            var destination = new DatabaseCtrlModel(TestDatabase.MySql());
            // The first database must neither find nor list other's table of the same name.
            Assert.False(garage.TableExits(copied));
            Assert.DoesNotContain(copied, destination.TableList.Select(x => x.TableName));

            // The model must create its own table beside other's same-named one. It ends with the
            // same number of columns.
            var model = new Cars<Car>(garage, created);
            model.SetItem(new Car { RegNumber = "HERE" });
            Assert.Equal(other.GetColumnNames(created).Count(), garage.GetColumnNames(created).Count());

            // Copy reads from other and writes through destination into the first database.
            Copy(copied, other, destination);
            Assert.Equal(new object[] { "OTHER" }, garage.ExecuteSQL("SELECT RegNumber FROM " + copied).Rows.Cast<System.Data.DataRow>().Select(x => x[0]));

            // Each table name now exists in both databases, so each is dropped from both.
            foreach (var table in new[] { copied, created })
            {
                garage.DeleteTable(table);
                other.DeleteTable(table);
            }
        }
    }
}
