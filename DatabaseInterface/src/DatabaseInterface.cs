/*
 * Links WPF windows to SQL databases through table models that are cached and reused.
 * DatabaseFactory holds one static registry of models keyed by type, and builds each model on
 * first request with the shared active context. Each DatabaseModel<TType> loads its table into a
 * list on a background task and blocks readers until the list is set. Its inserts, updates and
 * deletes write to the database and then update that list. DatabaseLinks creates the application's
 * folders on first use and caches one model per data-source path, in some cases only after a login
 * dialog is confirmed. IdleTimeFinder polls the time since the last user input and relaunches the
 * application once it has been idle for five minutes.
 */
using System.Data.SqlServerCe;

using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DatabaseInterface.Model;
using TallaRio;
using DatabaseInterface.SQLDatabase;
using System;
using DatabaseInterface.Views;
using System.Windows;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using DatabaseInterface.Default;
using DatabaseInterface.Default.UI;

namespace DatabaseInterface
{
    #region Database Context Functions
    /// <summary>
    /// Every member except the constructor and SetupModel is static, so all subclasses share one
    /// registry, one ActiveContext and one SelectedUser; constructing any subclass replaces
    /// ActiveContext for the whole program.
    /// </summary>
    public abstract class DatabaseFactory : IDatabaseFactory
    {
        #region Local Properties
        protected static DatabaseFactory _this;
        protected DatabaseFactory(ILoginDetail databaseLogin)
        {
            // SetupModel is virtual and called here, so an override runs before the subclass's own
            // constructor body.
            SetupModel(databaseLogin);
        }

        protected virtual void SetupModel(ILoginDetail databaseLogin)
        {
            LoginDetails = databaseLogin;
            ActiveContext = new SQLContext(databaseLogin);
        }

        public ILoginDetail LoginDetails { get; private set; }

        /// <summary>
        /// Holds at most one model per type, and every caller shares that model.
        /// </summary>
        private static Dictionary<System.Type, IDataTable> DataTables { get; } = new Dictionary<System.Type, IDataTable>();

        /// <summary>
        /// Gets the model whose type has the given name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T Model<T>(string name) => (T)DataTables.FirstOrDefault(x => x.Key.Name == name).Value;

        /// <summary>
        /// Returns the model already registered for item's runtime type; otherwise item itself is
        /// registered, and if item is not an IDataTable the cast throws before anything is stored.
        /// </summary>
        public static IDataTable Model(object item)
        {
            var key = item.GetType();
            if (DataTables.ContainsKey(key))
            {
                return DataTables[key];
            }
            else
            {
                return DataTables[key] = (IDataTable)item;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when no model is registered for key.
        /// </summary>
        public static IDataTable Model(System.Type key)
        {
            return DataTables[key];
        }

        /// <summary>
        /// Registers under the static type T, not the runtime type, and replaces any earlier entry
        /// for that key.
        /// </summary>
        public static T Model<T>(T model) where T : IDataTable
        {
            var key = typeof(T);
            DataTables[key] = model;
            return model;
        }

        /// <summary>
        /// This function is a data base model model that 
        /// helps fill up all the neccessary tools for control over a data table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Model<T>() where T : class
        {
            // IsReadingDatabase is true only while a missing model is being built.
            IsReadingDatabase = true;
            var key = typeof(T);
            if (!DataTables.ContainsKey(key))
            {
                // The model is built through a constructor that takes the active context, which
                // for DatabaseModel subclasses creates or checks the table and loads its rows
                // before returning; a type that is not an IDataTable is stored as null.
                DataTables.Add(key, Activator.CreateInstance(key, ActiveContext) as IDataTable);
            }
            IsReadingDatabase = false;
            return DataTables[key] as T;
        }

        /// <summary>
        /// This sets all tables to refresh
        /// </summary>
        public static void Refresh(Window win)
        {
            if (win is null) return;
            // The window stays disabled and the progress bar advances one step per registered
            // model until every reload has run.
            win.IsEnabled = false;
            IsReadingDatabase = true;
            var message = MessageWindow.ShowProgressBarView("New Loading data base", DataTables.Keys.Count);
            foreach (var key in DataTables.Keys)
            {
                message.IncrementProgressBar();
                // For DatabaseModel entries this blocks until the rows are reloaded;
                // DataTableModel's GetItemAsync does nothing.
                Refresh(key);
            }
            message.Close();
            message = null;
            IsReadingDatabase = false;
            win.IsEnabled = true;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered type.
        /// </summary>
        public static void Refresh(System.Type key)
        {
            DataTables[key].GetItemAsync();
        }

        public static IDatabaseFactory Context => _this;

        public static bool IsReadingDatabase { get; private set; } 

        public static IDatabaseContext ActiveContext { get; private set; }

        public static UserLoginDetail SelectedUser { get; set; }
        #endregion
    }
    #endregion

    #region DatabaseTools
    /// <summary>
    /// Provides default features
    /// </summary>
    public class DataTableModel : IDataTable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DataTableModel() { }

        /// <summary>
        /// private constructor
        /// </summary>
        /// <param name="db"></param>
        private DataTableModel(SQLContext db)
        {
            DB = db;
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="login"></param>
        public DataTableModel(ILoginDetail login) : this(new SQLContext(login))
        {
            Login = login;
        }

        /// <summary>
        /// Reads every row of tableName, but the result is labelled with the TableName property,
        /// not with the argument.
        /// </summary>
        public DataTable GetTable(string tableName)
        {
            var table = DB.ExecuteSQL("SELECT * FROM " + tableName);
            table.TableName = TableName;
            return table;
        }

        public void GetItemAsync()
        {
        }

        public DataTable GetTable()
        {
            // With no table chosen, the first table the database lists becomes the chosen one and
            // stays chosen for later calls.
            if (string.IsNullOrEmpty(TableName))
            {
                TableName = TableList.FirstOrDefault();
            }
            return GetTable(TableName);
        }

        /// <summary>
        /// Inserts or updates by ID in the table named by the row's own DataTable, and that name
        /// becomes this model's TableName. On insert the ID column is left to the database and read
        /// back as MAX(ID): if the largest ID after the insert is 8, row["ID"] becomes 8 and 8 is
        /// returned.
        /// </summary>
        public int SetItem(DataRow row)
        {
            TableName = row.Table.TableName;
            var sql = "";
            var table = DB.ExecuteQuery("SELECT * FROM " + TableName +
                           "\r\n WHERE ID = @ID", row);
            if (table.Rows.Count == 0)
            {
                sql = DB.InsertSql(row, "ID");
                DB.ExecuteSQL(sql, row);
                table = DB.ExecuteSQL("SELECT MAX(ID) as ID FROM " + TableName);
                row["ID"] = Convert.ToInt32(table.Rows[0]["ID"], CultureInfo.CurrentCulture);
            }
            else
            {
                sql = DB.UPDATESql(row, "ID");
                DB.ExecuteSQL(sql, row);
            }
            // The unboxing cast requires the ID column to hold an int; an update returns the row's
            // existing ID.
            return (int)row["ID"];
        }

        public int SetObject(object value)
        {
            // A value that is not a DataRow becomes null, and SetItem then throws when it reads
            // row.Table.
            return SetItem(value as DataRow);
        }

        public void DeleteObject(object value)
        {
            return;
        }

        public IDatabaseContext DB { get; }

        public IEnumerable<object> DataObjects
        {
            // Each read of this property runs a fresh query and wraps the table's DefaultView in a
            // one-element sequence.
            get => new object[] { GetTable()?.DefaultView };
        }

        public int ID { get; set; }

        public ILoginDetail Login { get; set; }

        public string TableName { get; set; }

        public IEnumerable<string> TableList => DB.TableList;
    }

    /// <summary>
    /// A data table collecttion
    /// </summary>
    public class DataTableCollection : List<DataTableName>
    {
        /// <summary>
        /// Adds one entry per table, in TableList order, and marks the first one selected so that a
        /// table is chosen from the start.
        /// </summary>
        public DataTableCollection(DataTableModel model)
        {
            foreach (var table in model.TableList)
            {
                Add(new DataTableName(model.DB, table));
            }
            if (Count > 0) this.FirstOrDefault().IsSelected = true;
        }
    }

    public class DataTableName : ViewModel
    {
        public DataTableName(IDatabaseContext database, string tableName)
        {
            DB = database;
            TableName = tableName;
            Columns = new ObservableCollection<DataTableColumnName>();
            ClickCommand = new Command(ClickCommandExecute);
            DoubleClickCommand = new Command(DoubleClickCommandExecute);
        }

        /// <summary>
        /// The base notification runs first. Checking a table also selects it, and only a table
        /// becoming selected, not deselected, is announced through
        /// PropertyCollection.FireSelectionChanged.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            switch (info)
            {
                case "IsChecked":
                    IsSelected = true;
                    break;
                case "IsSelected":
                    if (IsSelected)
                    {
                        TallaRio.PropertyCollection.FireSelectionChanged(this);
                    }
                    break;
                default:
                    break;
            }
        }

        #region Commands
        public Command ClickCommand { get; set; }
        public void ClickCommandExecute(object paraneter)
        {
            // A single click selects the table.
            IsSelected = true;
        }
        public Command DoubleClickCommand { get; set; }
        public void DoubleClickCommandExecute(object paraneter)
        {
        }
        #endregion

        #region Table Functions
        private DataTable GetDataTable()
        {
            try
            {
                // The default query selects every row and is kept in SQLMessage; the setter
                // accepts it because "SELECT * FROM Users" contains "Users".
                if (string.IsNullOrEmpty(SQLMessage))
                {
                    SQLMessage = "SELECT * FROM " + TableName;
                }
                var dataTable = DB.ExecuteSQL(SQLMessage);
                dataTable.TableName = TableName;
                return dataTable;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and an empty DataTable is returned, so Table and
                // TableView are never null.
                MessageBox.Show(ex.Message,"Database Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            return new DataTable();
        }

        /// <summary>
        /// Does the same insert-or-update as DataTableModel.SetItem, but the new ID is not read
        /// back into the row.
        /// </summary>
        public void SetItem(DataRow row)
        {
            var sql = "";
            // This relabels the row's whole DataTable with this table's name, so the queries below
            // target this table.
            row.Table.TableName = TableName;
            var table = DB.ExecuteQuery("SELECT * FROM " + TableName +
                           "\r\n WHERE ID = @ID", row);
            if (table.Rows.Count == 0)
            {
                sql = DB.InsertSql(row, "ID");
                DB.ExecuteSQL(sql, row);
            }
            else
            {
                sql = DB.UPDATESql(row, "ID");
                DB.ExecuteSQL(sql, row);
            }
        }

        #endregion

        #region Table Columns
        public ObservableCollection<DataTableColumnName> Columns { get; set; }
        #endregion

        #region View
        public bool IsSelected
        {
            get => GetValue<bool>(nameof(IsSelected));
            set => SetValue(nameof(IsSelected), value);
        }
        public bool IsChecked
        {
            get => GetValue<bool>(nameof(IsChecked));
            set => SetValue(nameof(IsChecked), value);
        }
        #endregion

        #region Data Properties
        /// <summary>
        /// Each access runs SQLMessage again, so every TableView read queries the database.
        /// </summary>
        public DataTable Table => GetDataTable();
        public DataView TableView => Table.DefaultView;
        private IDatabaseContext DB { get; }
        public string TableName { get; set; }
        public string SQLMessage
        {
            get => Getstring(nameof(SQLMessage));
            // Only queries that contain the table name are stored: with TableName "Users", "SELECT
            // * FROM Orders" is ignored and the old query stays. A null value throws.
            set { if (value.Contains(TableName)) SetValue(nameof(SQLMessage), value); }
        } 
        #endregion
    }

    public class DataTableColumnName
    {
        public DataTableColumnName(IDatabaseContext DB, string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; set; }
    }
    #endregion

    #region Idle Time Functions
    /// <summary>
    /// User32's record of the last input: cbSize is the struct's size, dwTime a tick count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }

    /// <summary>
    /// Reads the time since the last keyboard or mouse input from Windows. All state is static, so
    /// one watch covers the whole process.
    /// </summary>
    public class IdleTimeFinder
    {
        [DllImport("User32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        [DllImport("Kernel32.dll")]
        static extern uint GetLastError();

        static Timer aTimer = null;
        static Application _app;
        static string _location;

        public static bool Closed { get; private set; }

        public static void SetTimer(Application app)
        {
            // Must run before the first tick, because OnTimedEvent uses both _app and _location;
            // _location is the main assembly's path, which the restart launches.
            _app = app;
            _location = Application.ResourceAssembly.Location;
            // Create a timer with a 100 millisecond interval.
            aTimer = new Timer(100d);
            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += OnTimedEvent;
            // Elapsed fires on thread-pool threads every 100 ms, which is why OnTimedEvent hands
            // the UI work to the dispatcher.
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        public static void StopTimer()
        {
            // Does nothing when SetTimer was never called.
            if (aTimer is null) return;
            aTimer.Stop();
            aTimer.Dispose();
        }

        static void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Minutes is the minutes component, so it first exceeds 4 at five minutes idle (300000
            // ms gives 5); polling every 100 ms reaches that long before the component could wrap
            // past an hour.
            if (IdleTime.Minutes > 4)
            {
                // One restart: the timer stops, and ticks already under way find Closed set.
                StopTimer();
                // Invoke blocks this timer thread until the UI thread has started the new instance
                // and begun shutting down this one.
                _app.Dispatcher.Invoke(delegate {
                    if (Closed) return;
                    System.Diagnostics.Process.Start(_location);
                    _app.Shutdown();
                    Closed = true;
                    });
            }
        }

        public static TimeSpan IdleTime
        {
            get => TimeSpan.FromMilliseconds(GetIdleTime());
        }

        /// <summary>
        /// Both values are millisecond tick counts on a 32-bit counter, and the uint subtraction
        /// wraps, so the difference stays right across the rollover: a TickCount of 5 and a dwTime
        /// of 4294967291 give 10.
        /// </summary>
        public static uint GetIdleTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
            GetLastInputInfo(ref lastInPut);

            return ((uint)Environment.TickCount - lastInPut.dwTime);
        }

        /// <summary>
        /// Unlike GetIdleTime, a failed call throws, with the Win32 error code as its message.
        /// </summary>
        public static long GetLastInputTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
            if (!GetLastInputInfo(ref lastInPut))
                throw new Exception(GetLastError().ToString());

            return lastInPut.dwTime;
        }
    } 
    #endregion

    #region Database Links
    /// <summary>
    /// Maps data-source paths to table models through a single instance. That instance is built
    /// when the class is first used, and building it creates the shared and per-user folder trees.
    /// </summary>
    public sealed class DatabaseLinks : Dictionary<string,IDataTable>
    {
        #region Local Properties
        static DatabaseLinks _databaseLinks = new DatabaseLinks();
        private DatabaseLinks()
        {
            Clear();
            if (!Directory.Exists(LocalPath))
            {
                Directory.CreateDirectory(LocalPath);
            }
            // ProgramLocalPath and ProgramDataPath are set only here, as the AppName subfolders of
            // LocalPath and DataPath.
            ProgramLocalPath = LocalPath + "\\" + AppName;
            if (!Directory.Exists(ProgramLocalPath))
            {
                Directory.CreateDirectory(ProgramLocalPath);
            }
            if (!Directory.Exists(DataPath))
            {
                Directory.CreateDirectory(DataPath);
            }
            ProgramDataPath = DataPath + "\\" + AppName;
            if (!Directory.Exists(ProgramDataPath))
            {
                Directory.CreateDirectory(ProgramDataPath);
            }
        }

        public static DatabaseLinks Content
        {
            get => _databaseLinks;
        }

        /// <summary>
        /// A new T is built from the login on every call, but it is stored only when the data
        /// source has no link yet, so an existing link wins. Any construction error, including an
        /// unreadable SQL Compact file, returns null, and so does an existing link that is not a T.
        /// </summary>
        public static T GetDatabase<T>(ILoginDetail login) where T : class, IDataTable
        {
            var key = login.DataSource;
            try
            {
                var model = (T)Activator.CreateInstance(typeof(T), login);
                if (!_databaseLinks.ContainsKey(key))
                {
                    _databaseLinks.Add(key, model);
                }
            }
            catch (System.Reflection.TargetInvocationException)
            {
                return default (T);
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                return default (T);
            }
            catch (Exception)
            {
                return default (T);

            }
            return _databaseLinks[key] as T;
        }

        /// <summary>
        /// Must run before DefaultLoginList or DefaultSetting are read, because both go through
        /// DefaultSettings.
        /// </summary>
        public static void GetDefaultSetting()
        {
            var login = new DefaultLogin
            {
                DatabaseType = DatabaseTypeEnum.SQLCompact,
                DataSource = Content.DefaultDatabase,
                UserName = "Admin",
                Password = "DEFAULT_PASSWORD_PLACEHOLDER"
            };
            // First run: the default settings database is made empty, then its table is created.
            if (!File.Exists(login.DataSource))
            {
                new SQLContext(login).CreateDatabase();
            }
            Content.DefaultSettings = new DefaultLoginModel(login);
        }
        #endregion

        #region Databases
        public DefaultLoginModel DefaultSettings { get; set; }
        public IEnumerable<DefaultLogin> DefaultLoginList
        {
            get => DefaultSettings.GetItems();
        }
        /// <summary>
        /// Null when no stored login is marked selected.
        /// </summary>
        public ILoginDetail DefaultSetting => DefaultLoginList.FirstOrDefault(x => x.IsSelected);
        /// <summary>
        /// A new login is built on each access, pointing at Default.sdf with the fixed
        /// administrator name.
        /// </summary>
        public ILoginDetail Database => new DefaultLogin
        {
            DatabaseType = DatabaseTypeEnum.SQLCompact,
            DataSource = DefaultDatabase,
            UserName = "Admin",
            Password = "DEFAULT_PASSWORD_PLACEHOLDER"
        };
        public DefaultLoginModel GetDefaultModel() => GetDefaultModel(Database);
        /// <summary>
        /// Shows the default-database dialog over the main window. On confirmation the dialog's
        /// model replaces any link for that data source; on cancel, null is returned and the links
        /// are unchanged.
        /// </summary>
        public DefaultLoginModel GetDefaultModel(ILoginDetail login)
        {
            var key = login.DataSource;
            var loginView = new DefaultDatabaseView(login);
            loginView.Owner = Application.Current.MainWindow;
            if (loginView.ShowDialog() == true)
            {
                if (!_databaseLinks.ContainsKey(key))
                {
                    _databaseLinks.Add(key, loginView.DataModel.DefaultModel);
                }
                else
                {
                    _databaseLinks[key] = loginView.DataModel.DefaultModel;
                }
                return _databaseLinks[key] as DefaultLoginModel;
            }
            return null;
        }
        /// <summary>
        /// A confirmed login always replaces the link with a new DataTableModel, dropping any
        /// earlier model for that data source; on cancel, null is returned.
        /// </summary>
        public DataTableModel ShowLoginDialog(ILoginDetail login)
        {
            var loginView = new LoginView(login);
            loginView.Owner = Application.Current.MainWindow;
            if (loginView.ShowDialog() == true)
            {
                var key = login.DataSource;
                if (!_databaseLinks.ContainsKey(key))
                {
                    _databaseLinks.Add(key, new DataTableModel(login));
                }
                else
                {
                    _databaseLinks[key] = new DataTableModel(login);
                }
                return _databaseLinks[key] as DataTableModel;
            }
            return null;
        }

        /// <summary>
        /// Adds a DataTableModel only when the data source has no link yet.
        /// </summary>
        public DataTableModel GetDatabase(ILoginDetail login)
        {
            var key = login.DataSource;
            if (!_databaseLinks.ContainsKey(key))
            {
                _databaseLinks.Add(key, new DataTableModel(login));
            }
            // The set-up dialog links the settings database's DefaultLoginModel under the same key.
            return _databaseLinks[key] as DataTableModel ?? new DataTableModel(login);
        }

        public DataTableModel GetDefaultDatabase() => this.GetDatabase(Database);
        #endregion
        #region Folder Info
        public string AppName => ApplicationKey.AppName;
        /// <summary>
        /// This is the same folder as ProgramLocalPath, with the file name Default.sdf.
        /// </summary>
        public string DefaultDatabase => Path.Combine(LocalPath, AppName + "\\Default.sdf");
        public string LocalPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\NNSystem";
        public string[] UserLocalFolders => Directory.GetDirectories(LocalPath);
        public string DataPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NNSystem";
        public string[] ProgramDataFolders => Directory.GetDirectories(DataPath);
        public string ProgramDataPath { get; private set; }
        /// <summary>
        /// Reads ProgramDataPath, which the constructor sets.
        /// </summary>
        public string SQLDatabase => Path.Combine(ProgramDataPath, AppName + ".sdf");
        public string ProgramLocalPath { get; private set; }
        #endregion
    }

    public static class DefaultValue
    {
        /// <summary>
        /// Maps display words to database types; "Server" selects MySQL.
        /// </summary>
        public static Dictionary<string, DatabaseTypeEnum> DBType = new Dictionary<string, DatabaseTypeEnum>()
        {
            {"None", DatabaseTypeEnum.None },
            {"Local", DatabaseTypeEnum.SQLCompact},
            {"Server", DatabaseTypeEnum.MySQL }
        };
    }
    #endregion

    #region Database SQL Model Properties

    /// <summary>
    /// Each instance owns one table, named at construction, and a list _data that mirrors its rows.
    /// A null _data means a load is under way, and Data waits until it ends.
    /// </summary>
    public abstract class DatabaseModel<TType> : IDatabaseModel<TType>,IDataTable where  TType : class, IDataRow
    {
        /// <summary>
        /// Replaced by GetItems on each load, set to an empty list when a load fails, and kept in
        /// step by SetItem and DeleteItem.
        /// </summary>
        protected List<TType> _data;

        public DatabaseModel(string tableName, IDatabaseContext db)
        {
            TableName = tableName;
            try
            {
                // The cast yields null for contexts that are not SQLContext; the null DB then
                // throws in CreateTable, and the catch below passes that on.
                DB = db as SQLContext;
                // Rows are loaded only when the table exists after creation or checking.
                if (CreateTable())
                {
                    GetAsyncData();
                }
            }
            catch (Exception ex) when (ex.InnerException is SqlCeInvalidDatabaseFormatException)
            {
                // When the database file is in an older SQL Compact format (SQLContext wraps the
                // error), the context is replaced by the upgraded one and the rows are loaded.
                DB = SqlCompactDatabase.UpgradeDatabase(DB as SQLContext, ex.InnerException.Message);
                if (CreateTable())
                {
                    GetAsyncData();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Called from the base constructor, so an override runs before the subclass's constructor
        /// body. A missing table is created from TType with ID as the key column; an existing table
        /// only gets missing columns checked. The result re-queries whether the table exists.
        /// </summary>
        protected virtual bool CreateTable()
        {
            if (!DB.TableExits(TableName))
            {
                DB.ExecuteSQL(DB.CreateTableScript<TType>(TableName, "ID")).Dispose();
            }
            else
            {
                DB.CheckIfColumnExits<TType>(TableName);
            }
            return DB.TableExits(TableName);
        }

        protected virtual void Clear()
        {
            // The ToList copy is needed because DeleteItem removes entries from _data, the very
            // list GetItems just returned.
            foreach (var item in GetItems().ToList())
            {
                DeleteItem(item.ID);
            }
        }

        public void CheckColumns()
        {
            DB.CheckIfColumnExits<TType>(TableName);
        }

        public void DeleteItem(int id)
        {
            // IDs below 1 are ignored. The row is deleted from the database first and then from
            // the cached list if it is there.
            if (id < 1) return;
            DB.DeleteRow(TableName, id);
            var value = _data.FirstOrDefault(x => x.ID == id);
            if (value!=null)
            {
                _data.Remove(value);
            }
        }

        

        public void DeleteObject(object value)
        {
            // Values that are not IDataRow are ignored.
            if(!(value is IDataRow row))
            {
                return;
            }
            DeleteItem(row.ID);
        }

        public void DeleteTable()
        {
            DB.DeleteTable(TableName);
        }

        public TType GetItem(int ID)
        {
            // Queries the database directly and does not use _data; returns null when no row has
            // that ID.
            return DB.ExecuteSQL<TType>("SELECT * FROM " + TableName +
                $"         WHERE ID = {ID}").FirstOrDefault();
        }

        public IEnumerable<TType> GetItems()
        {
            // Replaces _data with a new list, so references to the old list stop seeing later
            // changes.
            return _data = DB.ExecuteSQL<TType>("SELECT * FROM " + TableName).ToList();
        }

        public void GetItemAsync()
        {
            // A reload starts only when none is running, and it returns only once the rows are
            // loaded.
            if (!IsReadingData)
            {
                GetAsyncData();
                return;
            }
        }

        public DataTable GetTable()
        {
            var table = DB.ExecuteSQL("SELECT * FROM " + TableName);
            table.TableName = TableName;
            return table;
        }

        private async void GetAsyncItems()
        {
            // Runs GetItems on the thread pool; on any error _data becomes an empty list, so the
            // wait in GetAsyncData ends either way.
            await Task.Run(() => {
                try
                {
                    return GetItems();
                }
                catch
                {
                    return _data = new List<TType>();
                }
                 });
        }

        private void GetAsyncData()
        {
            // _data must be cleared before the read starts, or IsReadingData could be false at
            // once and the wait would end before the new rows arrive.
            _data = null;
            GetAsyncItems();
            while (IsReadingData)
            {
                System.Threading.Thread.Sleep(10);
            }
            // Raised only after the rows are loaded, with the list as sender.
            DatabaseDataChanged?.Invoke(Data, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts or updates by value.ID and keeps _data in step. On insert the database assigns
        /// the ID, read back as MAX(ID): if that gives 12, value.ID becomes 12 and value is added
        /// unless an item with ID 12 is already cached.
        /// </summary>
        public virtual int SetItem(TType value)
        {
            var sql = "";
            var table = DB.ExecuteSQL("SELECT * FROM " + TableName +
                           $"\r\n WHERE ID = {value.ID}"); ;
            if (table.Rows.Count == 0)
            {
                sql = DB.InsertSql<TType>(TableName, "ID");
                DB.ExecuteSQL(sql, value);
                table = DB.ExecuteSQL("SELECT MAX(ID) as ID FROM " + TableName);
                value.ID = Convert.ToInt32(table.Rows[0]["ID"], CultureInfo.CurrentCulture);
                if (_data.FirstOrDefault(x => x.ID == value.ID) == null)
                {
                    _data.Add(value);
                }
            }
            else
            {
                sql = DB.UPDATESql<TType>(TableName, "ID");
                DB.ExecuteSQL(sql, value);
                // A row not loaded into _data (added by another writer) is added to it.
                var old = _data.FirstOrDefault(x => x.ID == value.ID);
                int index = _data.IndexOf(old);
                // The cached item with the same ID is replaced by value itself.
                if (index < 0) _data.Add(value); else _data[index] = value;
            }
            System.Threading.Thread.Sleep(10);
            return value.ID;
        }

        public int SetObject(object value)
        {
            // A value that is not a TType throws InvalidCastException; a null passes the cast and
            // fails in SetItem at value.ID.
            return SetItem((TType)value);
        }

        public System.Collections.Generic.IEnumerable<TType> Data
        {
            get
            {
                // Polls every 10 ms while a load runs, then returns the live list, not a copy.
                while (IsReadingData)
                {
                    System.Threading.Thread.Sleep(10);
                }
                return _data;
            }
        }

        /// <summary>
        /// Does not wait, so this is null while a load runs.
        /// </summary>
        public IEnumerable<object> DataObjects => _data;

        public IDatabaseContext DB { get; }

        public bool IsReadingData => _data == null;

        public string TableName { get;}

        public event EventHandler DatabaseDataChanged;

    }

    /// <summary>
    /// Limits rows to login-detail types; SetItem only passes the call to the base class.
    /// </summary>
    public abstract class NNDatabaseModel<TType> : DatabaseModel<TType> where TType: class, ILoginDetail
    {
        public NNDatabaseModel(string tableName, IDatabaseContext db) : base(tableName,db) 
        {
        }

        public override int SetItem(TType value)
        {
            return base.SetItem(value);
        }
    } 
    #endregion

}
