/*
 * Edits one database login for a login control. UpdateView copies a login's fields into bindable
 * properties, and NotifyPropertyChanged ties them together: the chosen list item sets DatabaseType
 * and which panel shows, and DataSource is split into DatabasePath and DatabaseName, which are
 * joined back into it. On each idle tick OnIdle compares the properties with the stored login to
 * set IsChanged, then asks the three commands to re-check whether they can run. NewDefaultLogin
 * snapshots the properties for database creation, table loading and Apply, which also makes that
 * snapshot the new baseline.
 */
namespace DatabaseInterface.UIControls
{
    using System;
    using TallaRio;
    using System.IO;
    using DatabaseInterface.SQLDatabase;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Data.SqlServerCe;
    using DatabaseInterface.Default;
    /// <summary>
    /// ViewModel for Login User Control
    /// </summary>
    public class LoginCtrlModel : ViewModel
    {
        #region INITIALIZATION

        /// <summary>
        /// Baseline login that HasValuesChanged compares against; it is replaced by the snapshot
        /// each time Apply runs.
        /// </summary>
        private DefaultLogin _selectedLogin;

        /// <summary>
        /// Constructor
        /// </summary>
        public LoginCtrlModel()
        {
            // SelectDatabaseCommand is built without a can-execute check, unlike the other two
            // commands.
            CreateDatabaseCommand = new Command(CreateDatabaseCommandExecute, CreateDatabaseCommandCanExecute);
            SelectDatabaseCommand = new Command(SelectDatabaseCommandExecute);
            TestLoginCommand = new Command(TestLoginCommandExecute, TestLoginCommandCanExecute);

            // Start state: only the retype-password box shows; the other panels appear once
            // property changes in NotifyPropertyChanged reveal them.
            IsRetypePasswordVisible = Visibility.Visible;
            IsTestLoginVisible = Visibility.Hidden;
            IsHasFileLocation = Visibility.Hidden;
            IsSQLCompactVisibility = Visibility.Hidden;
            RemoteServerVisibility = Visibility.Hidden;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="login">Selected login to modifify</param>
        public LoginCtrlModel(ILoginDetail login) : this()
        {
            // The list is filled before UpdateView, because UpdateView ends by setting
            // DatabaseListItem to one of these enum names.
            DatabaseTypeList = new ObservableCollection<string>(Enum.GetNames(typeof(DatabaseTypeEnum)));

            _selectedLogin = login as DefaultLogin;

            UpdateView(_selectedLogin);
        }

        #endregion
        #region COMMANDS
        /// <summary>
        ///  Test login to allow level 2 access
        /// </summary>
        public Command TestLoginCommand { get; set; }
        /// <summary>
        /// The test runs only while IsTestLoginVisible is Visible, which NotifyPropertyChanged sets
        /// when the database exists, a password is given and the missing-file warning is hidden.
        /// </summary>
        private bool TestLoginCommandCanExecute(object parameter)
        {
            return IsTestLoginVisible == Visibility.Visible;
        }
        /// <summary>
        /// Test login
        /// </summary>
        /// <param name="parameter">param is always null</param>
        protected virtual void TestLoginCommandExecute(object parameter)
        {
            // Loads the table with the current values; on a result, Password is copied into
            // RetypePassword, so the retype check sees matching passwords and PasswordStatus
            // becomes "OK".
            SetTableModel();

            if (TableModel != null)
            {
                RetypePassword = Password;
            }
        }

        /// <summary>
        /// Select database
        /// </summary>
        public Command SelectDatabaseCommand { get; set; }
        private void SelectDatabaseCommandExecute(object parameter)
        {
            // Starts the file dialog at the current file; whatever path it returns is split back
            // into folder and name; with no file chosen yet there is nothing to split.
            string fileName = Path.Combine(DatabasePath ?? string.Empty, DatabaseName ?? string.Empty);

            fileName = NNDialog.SQLCompactFile(fileName);
            // A cancelled dialog gives an empty name, so the current folder and file name are
            // kept.
            if (string.IsNullOrEmpty(fileName)) return;

            DatabasePath = Path.GetDirectoryName(fileName);
            DatabaseName = Path.GetFileName(fileName);

        }
        /// <summary>
        /// Create database command
        /// </summary>
        public Command CreateDatabaseCommand { get; set; }
        private void CreateDatabaseCommandExecute(object parameter)
        {
            // Creation uses a fresh snapshot of the edited fields, not the stored baseline login.
            new SQLContext(NewDefaultLogin).CreateDatabase();
        }
        /// <summary>
        /// Besides answering, this sets IsHasFileLocation, resetting it to Hidden on each call. It
        /// returns true only when the name and both passwords are filled and match, and the type is
        /// SQLCompact with no file at DataSource. Example: SQLCompact, "C:\db\a.sdf" missing,
        /// passwords "x" and "x" gives Visible and true; every other type gives false.
        /// </summary>
        private bool CreateDatabaseCommandCanExecute(object parameter)
        {
            IsHasFileLocation = Visibility.Hidden;

            if (string.IsNullOrEmpty(DatabaseName)
                || string.IsNullOrEmpty(Password)
                || string.IsNullOrEmpty(RetypePassword))
            {
                return false;
            }

            if (Password != RetypePassword)
            {
                return false;
            }

            if (DatabaseType == DatabaseTypeEnum.SQLCompact && !File.Exists(DataSource))
            {
                IsHasFileLocation = Visibility.Visible;
            }

            return IsHasFileLocation == Visibility.Visible;
        }
        #endregion
        #region Bindings
        /// <summary>
        /// only update when Idle time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnIdle(object sender, EventArgs e)
        {
            // Change tracking runs here on idle rather than in each setter, so IsChanged may lag
            // an edit until the next idle tick.
            base.OnIdle(sender, e);

            // internal setting
            IsChanged = HasValuesChanged(_selectedLogin);

            CreateDatabaseCommand.RaiseCanExecute();
            SelectDatabaseCommand.RaiseCanExecute();
            TestLoginCommand.RaiseCanExecute();
        }
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "DatabaseListItem":
                    // Enum.Parse ignores case and throws ArgumentException for text that is not a
                    // DatabaseTypeEnum name.
                    DatabaseType = (DatabaseTypeEnum)Enum.Parse(typeof(DatabaseTypeEnum), DatabaseListItem, true);
                    // "None" hides both panels, "SQLCompact" shows the file panel, and any other
                    // type shows the remote server panel.
                    switch (DatabaseListItem)
                    {
                        case "None":
                            IsSQLCompactVisibility = Visibility.Collapsed;
                            RemoteServerVisibility = Visibility.Collapsed;
                            break;
                        case "SQLCompact":
                            IsSQLCompactVisibility = Visibility.Visible;
                            RemoteServerVisibility = Visibility.Collapsed;
                            break;
                        default:
                            IsSQLCompactVisibility = Visibility.Collapsed;
                            RemoteServerVisibility = Visibility.Visible;
                            break;
                    }
                    break;
                case "DataSource":
                    // Splits the source into folder and file name; for example "C:\db\a.sdf" gives
                    // "C:\db" and "a.sdf". Those assignments reach the DatabasePath and
                    // DatabaseName case below, which joins them back into DataSource.
                    if (string.IsNullOrEmpty(DataSource))
                    {
                        DatabasePath = DatabaseName = string.Empty;
                    }
                    else
                    {
                        DatabasePath = Path.GetDirectoryName(DataSource);
                        DatabaseName = Path.GetFileName(DataSource);
                    }

                    break;
                case "DatabasePath":
                case "DatabaseName":
                    // For MySQL the data source is just the database name, with no folder.
                    if (DatabaseType == DatabaseTypeEnum.MySQL )
                    {
                        if (!string.IsNullOrEmpty(DatabaseName)
                            && DataSource != DatabaseName)
                        {
                            DataSource = DatabaseName;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(DatabasePath) 
                            && !string.IsNullOrEmpty(DatabaseName))
                        {
                            string fullname = Path.Combine(DatabasePath, DatabaseName);
                            // Trimmed, upper-cased comparison: when the joined path differs only
                            // in case or spacing, DataSource is not set again, which ends the loop
                            // between this case and the DataSource case. A null DataSource
                            // compares unequal and is filled in.
                            if (DataSource?.Trim().ToUpper() != fullname.Trim().ToUpper())
                            {
                                DataSource = fullname.Trim();
                            }
                        }
                    }
                    break;
                // The test option is offered only for an existing database with a password and no
                // missing-file warning; the status text is refreshed as well.
                case "Password":
                case "IsHasFileLocation":
                    // Test Login Visibility
                    IsTestLoginVisible = IsExist && !string.IsNullOrEmpty(Password) && IsHasFileLocation != Visibility.Visible
                        ? Visibility.Visible
                        : Visibility.Hidden;

                    TestPassword();
                    break;
                case "RetypePassword":
                    TestPassword();
                    break;
            }

        }
        #endregion
        #region METHOD

        /// <summary>
        /// update views
        /// </summary>
        /// <param name="login">Login</param>
        public void UpdateView(DefaultLogin login)
        {
            // Order matters: DatabaseType is set before DataSource, so the path and name reactions
            // choose the MySQL or the folder branch correctly.
            ID = login.ID;

            DatabaseType = login.DatabaseType;

            Location = login.Location;

            IsSelected = login.IsSelected;

            // Server
            IP = login.IP;
            Port = login.Port;
            DataSource = login.DataSource;
            UserName = login.UserName;
            Password = login.Password;

            AppCode = login.AppCode;
            AppKey = login.AppKey;

            // Set last, so the type is parsed again from this text and the panel visibilities
            // follow the loaded type.
            DatabaseListItem = DatabaseType.ToString();
        }

        /// <summary>
        /// Get Login Data
        /// </summary>
        /// <returns>return Login object</returns>
        public DefaultLogin Apply()
        {
            // set to no change
            IsChanged = false;
            // Returns a new object and keeps it as the baseline, so HasValuesChanged reports no
            // change until the next edit.
            return _selectedLogin = NewDefaultLogin;
        }
        /// <summary>
        /// Get Login Data
        /// </summary>
        public DefaultLogin NewDefaultLogin
        {
            get
            {
                // Each read builds a new object; DatabasePath, DatabaseName and RetypePassword are
                // not copied, and the path reaches it only through DataSource.
                return new DefaultLogin()
                {
                    ID = ID,

                    DatabaseType = DatabaseType,

                    Location = Location,

                    IsSelected = IsSelected,

                    IP = IP,
                    Port = Port,
                    DataSource = DataSource,
                    UserName = UserName,
                    Password = Password,

                    AppCode = AppCode,
                    AppKey = AppKey,
                };
            }
        }

        /// <summary>
        /// set Table Model
        /// </summary>
        public void SetTableModel()
        {
            // Fills TableModel from a fresh snapshot; TestLoginCommandExecute treats a non-null
            // result as success.
            TableModel = SqlCompactDatabase.GetDataTable(NewDefaultLogin);
        }

        /// <summary>
        /// Test Password
        /// </summary>
        public bool TestPassword()
        {
            // An empty password gives an empty status, a missing retype gives " ?", and a mismatch
            // gives "Error"; otherwise the status is "OK". For example "abc" against "abd" gives
            // "Error" and returns false.
            if (string.IsNullOrEmpty(Password))
            {
                PasswordStatus = string.Empty;
            }
            else
            {
                if (string.IsNullOrEmpty(RetypePassword))
                {
                    PasswordStatus = " ?";
                }
                else
                {
                    if (Password != RetypePassword)
                    {
                        PasswordStatus = "Error";
                    }
                    else
                    {
                        PasswordStatus = "OK";
                    }
                }
            }
            // The result is true whenever the two are equal, including when both are null.
            return RetypePassword == Password;
        }
        /// <summary>
        ///  check if any property has changed
        /// </summary>
        /// <param name="value">current database</param>
        /// <returns>return the result of test</returns>
        private bool HasValuesChanged(DefaultLogin value)
        {
            // With no baseline, the edit counts as unchanged.
            if (value == null) return false;

            // Covers the same eleven fields as NewDefaultLogin; edits only to DatabasePath,
            // DatabaseName or RetypePassword count as changes once they have updated DataSource.
            if ((ID != value.ID)
                || (DatabaseType != value.DatabaseType)
                || (Location != value.Location)
                || (IsSelected != value.IsSelected)
                || (IP != value.IP) 
                || (Port != value.Port)
                || (DataSource != value.DataSource) 
                || (UserName != value.UserName) 
                || (Password != value.Password) 
                || (AppCode != value.AppCode) 
                || (AppKey != value.AppKey) 
               )
            {
                return true;
            }

            return false;
        }
        #endregion
        #region Properties
        /// <summary>
        /// A plain property with no change notice; only OnIdle and Apply set it.
        /// </summary>
        public bool IsChanged { get; set; }

        public Visibility IsRetypePasswordVisible
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }
        public Visibility IsTestLoginVisible
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// Set Visible by CreateDatabaseCommandCanExecute when a SQLCompact file is missing, which
        /// also hides the test-login option.
        /// </summary>
        public Visibility IsHasFileLocation
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }
        public Visibility IsSQLCompactVisibility
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }
        public Visibility RemoteServerVisibility
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<string> DatabaseTypeList
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
        public string DatabaseListItem
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public int ID
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public DatabaseTypeEnum DatabaseType
        {
            get { return GetValue<DatabaseTypeEnum>(); }
            set { SetValue(value); }
        }

        public bool IsSelected
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public string Password
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string PasswordStatus
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string RetypePassword
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string UserName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DatabasePath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DatabaseName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        
        public string DataSource
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Location
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string IP
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public string Port
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public bool IsExist
        {
            // MySQL counts as existing without a check; any other type needs a file at DataSource,
            // and File.Exists returns false for null or empty paths.
            get { return DatabaseType == DatabaseTypeEnum.MySQL || File.Exists(DataSource); }
        }
        public string TableName
        {
            get
            {
                if (!string.IsNullOrEmpty(DataSource))
                {
                    // For example, ID 3 with "C:\db\a.sdf" gives "3 a.sdf"; an empty source gives
                    // "3 not set".
                    return string.Format("{0} {1}", ID, Path.GetFileName(DataSource));
                }
                else
                {
                    return string.Format("{0} not set", ID);
                }
            }
        }
        /// <summary>
        /// Null until SetTableModel runs, and null again when the load gives no table.
        /// </summary>
        public DataTableModel TableModel { get; set; }
        #endregion

    }
}
