/*
 * Two WPF view models for editing a login record. LoginViewModel wraps the record in a
 * LoginCtrlModel and, on each idle pass, turns that model's password test into ApplyData.
 * DefaultLoginViewModel copies a DefaultLogin into bindable properties in UpdateView, with change
 * notifications suppressed while it does so. After that, each property change is written into a
 * login that GetSelectedValue rebuilds from the current fields, and any login that differs from
 * the loaded one is kept in _changedDic, keyed by ID. The database type decides which input fields
 * are visible and how DataSource is composed.
 */
using TallaRio;
using System;
using System.Windows.Controls;
using System.Windows;

namespace DatabaseInterface.Views
{
    using UIControls;
    using SQLDatabase;

    public class LoginViewModel : WindowViewModel
    {
        public LoginViewModel() : base()
        {
        }

        public override void UpdateView<T>(T item)
        {
            // If item is not a DefaultLogin, the `as` cast yields null, and LoginCtrlModel is
            // still created with that null.
            LoginContext = new LoginCtrlModel(item as Default.DefaultLogin);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            // Runs on every idle pass, so Apply stays in step with the password test. With no
            // LoginContext yet, the result falls back to false.
            ApplyData = LoginContext?.TestPassword() ?? false;
        }
        #region 命令方法

        protected override bool ApplyCanExecute(object parameter)
        {
            return base.ApplyCanExecute(parameter);
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }

        public override void CloseExecute(object parameter)
        {
            base.CloseExecute(parameter);
        }

        #endregion
        #region 隐藏的属性
        /// <summary>
        /// The view never shows the Apply button, whatever ApplyData holds.
        /// </summary>
        public override Visibility IsApplyVisible { get { return Visibility.Collapsed; } }
        public LoginCtrlModel LoginContext
        {
            get { return GetValue<LoginCtrlModel>("LoginContext"); }
            set { SetValue<LoginCtrlModel>("LoginContext", value); }
        }
        #endregion
    }

    public class DefaultLoginViewModel : WindowViewModel
    {
        protected Default.DefaultLogin _selectedLogin;
        /// <summary>
        /// Holds the rebuilt logins whose fields differ from the values loaded in UpdateView, keyed
        /// by login ID. An entry is removed again when its fields match the loaded values once
        /// more.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, Default.DefaultLogin> _changedDic = new System.Collections.Generic.Dictionary<int, Default.DefaultLogin>();
        public DefaultLoginViewModel()
            : base()
        {
            CreateDatabaseCommand = new Command(CreateDatabaseCommandExecute, CreateDatabaseCommandCanExecute);
            SelectDatabaseCommand = new Command(SelectDatabaseCommandExecute);
            TestLoginCommand = new Command(TestLoginCommandExecute, TestLoginCommandCanExecute);

            IsRetypePasswordVisible = Visibility.Visible;
            IsTestLoginVisible = Visibility.Hidden;
            IsHasFileLocation = Visibility.Hidden;
            DatabaseTypeList = new System.Collections.ObjectModel.ObservableCollection<string>(Enum.GetNames(typeof(DatabaseTypeEnum)));
        }

        /// <summary>
        /// Pushes one edited field into the login that GetSelectedValue returns. It does nothing
        /// while UpdateView is loading or before any login has been loaded. When the fields differ
        /// from the loaded login, the returned object is the one stored in _changedDic, so these
        /// assignments update the tracked entry.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            if (PropertyCollection.PreventPropertyChange) return;
            Default.DefaultLogin login = GetSelectedValue();
            if (login == null) return;
            switch (info)
            {
                case nameof(Password): login.Password = Password; TestPassword(); break;
                case nameof(RetypePassword): TestPassword(); break;
                case nameof(UserName): login.UserName = UserName; break;
                case nameof(DatabaseType): login.DatabaseType = ParseEnum<DatabaseTypeEnum>(DatabaseType); break;
                // No field is copied here, because GetSelectedValue already rebuilds DataSource
                // from DatabasePath and DatabaseName on every call.
                case nameof(DatabasePath):
                case nameof(DatabaseName): break;
                case nameof(Location): login.Location = Location; break;
                case nameof(IP): login.IP = IP; break;
                case nameof(Port): login.Port = Port; break;
                case "AppCode": login.AppCode = AppCode; break;
                case "AppKey": login.AppKey = AppKey; break;
            }
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            CreateDatabaseCommand.RaiseCanExecute();
            // IsTestLoginVisible must be updated before the TestLoginCommand refresh below,
            // because TestLoginCommandCanExecute reads it.
            IsTestLoginVisible = string.IsNullOrEmpty(Password) ? Visibility.Hidden : Visibility.Visible;
            TestLoginCommand.RaiseCanExecute();
        }
        #region 命令方法

        protected override bool ApplyCanExecute(object parameter)
        {
            return base.ApplyCanExecute(parameter);
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }

        public override void CloseExecute(object parameter)
        {
            base.CloseExecute(parameter);
        }

        #endregion
        #region 属性
        public Command TestLoginCommand { get; set; }
        private bool TestLoginCommandCanExecute(object parameter)
        {
            return IsTestLoginVisible == Visibility.Visible;
        }
        protected virtual void TestLoginCommandExecute(object parameter)
        {
        }

        public Command SelectDatabaseCommand { get; set; }
        private void SelectDatabaseCommandExecute(object parameter)
        {
        }

        public Command CreateDatabaseCommand { get; set; }
        private void CreateDatabaseCommandExecute(object parameter)
        {
        }
        /// <summary>
        /// Resets IsHasFileLocation on every call, as a side effect. It returns true only when
        /// DatabaseName and Password are both set, the type is SQLCompact, and no file exists at
        /// DataSource. For example, with Shop as the name and no Shop.sdf in the folder, it returns
        /// true and shows the file-location hint.
        /// </summary>
        private bool CreateDatabaseCommandCanExecute(object parameter)
        {
            IsHasFileLocation = Visibility.Hidden;
            if (string.IsNullOrEmpty(DatabaseName) || string.IsNullOrEmpty(Password)) return false;
            if (DatabaseType == "SQLCompact" && !System.IO.File.Exists(DataSource)) IsHasFileLocation = Visibility.Visible;
            return IsHasFileLocation == Visibility.Visible;
        }

        /// <summary>
        /// _selectedLogin is cleared first, so a non-login item leaves the view model with no
        /// selection. PreventPropertyChange stops NotifyPropertyChanged from writing the fields
        /// back while they are assigned. _selectedLogin is set only at the end, which makes it the
        /// baseline that GetSelectedValue compares against.
        /// </summary>
        public override void UpdateView<T>(T item) 
        {
            _selectedLogin = null;
            var login = item as Default.DefaultLogin;
            if (login == null) return;
            PropertyCollection.PreventPropertyChange = true;
            DatabaseType = login.DatabaseType.ToString();
            Location = login.Location;
            IsSelected = login.IsSelected;
            IP = login.IP;
            Port = login.Port;
            UserName = login.UserName;
            Password = login.Password;
            AppCode = login.AppCode;
            AppKey = login.AppKey;
            if (string.IsNullOrEmpty(login.DataSource))
                DatabasePath = DatabaseName = string.Empty;
            else
            {
                // Splits the stored path into its parts. For example, C:\Data\Shop.sdf gives
                // C:\Data and Shop.sdf, and DataSource later recombines them.
                DatabasePath = System.IO.Path.GetDirectoryName(login.DataSource);
                DatabaseName = System.IO.Path.GetFileName(login.DataSource);
            }
            PropertyCollection.PreventPropertyChange = false;
            _selectedLogin = login;
        }

        /// <summary>
        /// Status cases in order: an empty password gives an empty status, a missing retype gives "
        /// ?", a mismatch gives Error, and a match gives OK.
        /// </summary>
        private void TestPassword()
        {
            if (string.IsNullOrEmpty(Password))
                PasswordStatus = string.Empty;
            else if (string.IsNullOrEmpty(RetypePassword))
                PasswordStatus = " ?";
            else if (Password != RetypePassword)
                PasswordStatus = "Error";
            else
                PasswordStatus = "OK";
            // ApplyData is true whenever the two values are equal, which includes both being
            // empty.
            ApplyData = RetypePassword == Password;
        }

        /// <summary>
        /// Builds a new login from the current property values, with ID taken from the loaded
        /// login. If every compared field equals the loaded login, any _changedDic entry for that
        /// ID is dropped and the fresh copy is returned. Otherwise the copy is stored under its ID
        /// and returned. For example, if the password is changed and then typed back to its
        /// original value, the entry is added and later removed.
        /// </summary>
        protected Default.DefaultLogin GetSelectedValue()
        {
            if (_selectedLogin == null) return null;
            Default.DefaultLogin login = new Default.DefaultLogin
            {
                ID = ID,
                DatabaseType = (DatabaseTypeEnum)Enum.Parse(typeof(DatabaseTypeEnum), DatabaseType, true),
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
            // Compares the rebuilt login with the one loaded in UpdateView.
            if (_selectedLogin.DatabaseType == login.DatabaseType
            && _selectedLogin.Location== login.Location
            && _selectedLogin.IsSelected== login.IsSelected
            && _selectedLogin.IP== login.IP
            && _selectedLogin.Port== login.Port
            && _selectedLogin.DataSource== login.DataSource
            && _selectedLogin.UserName== login.UserName
            && _selectedLogin.Password== login.Password
            && _selectedLogin.AppCode== login.AppCode
            && _selectedLogin.AppKey== login.AppKey)
            {
                if (_changedDic.ContainsKey(login.ID)) _changedDic.Remove(login.ID);
                return login;
            }
            else
            {
                if (!_changedDic.ContainsKey(login.ID)) _changedDic.Add(login.ID, login);
                _changedDic[login.ID] = login;
                return _changedDic[login.ID];
            }
        }
        #endregion
        #region 隐藏的属性
        public override Visibility IsApplyVisible { get { return Visibility.Collapsed; } }
        public Visibility IsRetypePasswordVisible
        {
            get { return GetValue<Visibility>("IsRetypePasswordVisible"); }
            set { SetValue<Visibility>("IsRetypePasswordVisible", value); }
        }
        public Visibility IsTestLoginVisible
        {
            get { return GetValue<Visibility>("IsTestLoginVisible"); }
            set { SetValue<Visibility>("IsTestLoginVisible", value); }
        }
        public Visibility IsHasFileLocation
        {
            get { return GetValue<Visibility>("IsHasFileLocation"); }
            set { SetValue<Visibility>("IsHasFileLocation", value); }
        }
        public Visibility IsSQLCompactVisibility
        {
            get { return GetValue<Visibility>("IsSQLCompactVisibility"); }
            set { SetValue<Visibility>("IsSQLCompactVisibility", value); }
        }
        #endregion
        #region 登记的属性
        /// <summary>
        /// Reads from the loaded login, so it requires UpdateView to have loaded a DefaultLogin
        /// first.
        /// </summary>
        public int ID { get { return _selectedLogin.ID; } }
        public virtual bool IsSelected
        {
            get { return _selectedLogin.IsSelected; }
            // Assignments are ignored, so the value always comes from the loaded login.
            set { }
        }
        public virtual string Password
        {
            get { return GetValue<string>("Password"); }
            set { SetValue<string>("Password", value); }
        }
        public virtual string PasswordStatus
        {
            get { return GetValue<string>("PasswordStatus"); }
            set { SetValue<string>("PasswordStatus", value); }
        }
        public string RetypePassword
        {
            get { return GetValue<string>("RetypePassword"); }
            set { SetValue<string>("RetypePassword", value); }
        }
        public virtual string UserName
        {
            get { return GetValue<string>("UserName"); }
            set { SetValue<string>("UserName", value); }
        }
        public string DatabasePath
        {
            get { return GetValue<string>("DatabasePath"); }
            set { SetValue<string>("DatabasePath", value); }
        }
        public string DatabaseName
        {
            get { return GetValue<string>("DatabaseName"); }
            set { SetValue<string>("DatabaseName", value); }
        }
        public System.Collections.ObjectModel.ObservableCollection<string> DatabaseTypeList
        {
            get { return GetValue<System.Collections.ObjectModel.ObservableCollection<string>>("DatabaseTypeList"); }
            set { SetValue<System.Collections.ObjectModel.ObservableCollection<string>>("DatabaseTypeList", value); }
        }
        /// <summary>
        /// Besides storing the value, the setter switches the visible field group. None and
        /// SQLCompact show the file fields and hide the server fields, and every other type does
        /// the reverse.
        /// </summary>
        public string DatabaseType
        {
            get { return GetValue<string>("DatabaseType"); }
            set
            {
                SetValue<string>("DatabaseType", value);
                switch (value)
                {
                    case "None":
                    case "SQLCompact":
                        IsSQLCompactVisibility = Visibility.Visible;
                        RemoteServerVisibility = Visibility.Collapsed;
                        break;
                    default:
                        IsSQLCompactVisibility = Visibility.Collapsed;
                        RemoteServerVisibility = Visibility.Visible;
                        break;
                }
            }
        }
        /// <summary>
        /// Computed on every read. For None and SQLCompact, path and name are combined and .sdf is
        /// appended when there is no extension, so C:\Data plus Shop gives C:\Data\Shop.sdf, and an
        /// empty path and name give just .sdf. For any other type, DatabaseName is returned
        /// unchanged.
        /// </summary>
        public string DataSource
        {
            get
            {
                string fileName = string.Empty;
                switch (DatabaseType)
                {
                    case "None":
                    case "SQLCompact":
                        fileName = System.IO.Path.Combine((string.IsNullOrEmpty(DatabasePath) ? "" : DatabasePath), (string.IsNullOrEmpty(DatabaseName) ? "" : DatabaseName));
                        if (string.IsNullOrEmpty(System.IO.Path.GetExtension(fileName))) fileName += ".sdf";
                        break;
                    default:
                        fileName = DatabaseName;
                        break;
                }
                return fileName;
            }
        }
        public string Location
        {
            get { return GetValue<string>("Location"); }
            set { SetValue<string>("Location", value); }
        }

        public Visibility RemoteServerVisibility
        {
            get { return GetValue<Visibility>("RemoteServerVisibility"); }
            set { SetValue<Visibility>("RemoteServerVisibility", value); }
        }
        public string IP
        {
            get { return GetValue<string>("IP"); }
            set { SetValue<string>("IP", value); }
        }
        public string Port
        {
            get { return GetValue<string>("Port"); }
            set { SetValue<string>("Port", value); }
        }
        public DataTableModel TableModel { get; set; }
        #endregion
    }
}
