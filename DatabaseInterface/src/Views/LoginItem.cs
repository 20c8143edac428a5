/*
 * Holds the editable rows of user logins and keeps them in step with the database. LoginList loads
 * every stored login into LoginItem rows when it is built, and wires each row's edit and remove
 * commands to its owner's callbacks. Create writes new logins at once. Edits stay in the rows
 * until Apply writes the changed ones; each row detects change by comparing its fields with the
 * UserLoginDetail it was built from. Reading a row's NewLoginItem builds a detail from the current
 * fields and also makes it the new baseline. A row keeps AccessLevel, its display string and its
 * app code in agreement.
 */
using DatabaseInterface.Model;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DatabaseInterface.Views
{
    public class LoginList
    {
        private List<LoginItem> _loginItems { get; } = new List<LoginItem>();

        private Action<LoginItem> EditLogin;
        private Action<LoginItem> RemoveLogin;
        private UserLoginModel _db;

        public LoginList(Action<LoginItem> editLogin, Action<LoginItem> removeLogin)
        {
            EditLogin = editLogin;
            RemoveLogin = removeLogin;

            // The database is read here, so building a LoginList always queries the stored logins
            // using the default connection setting.
            _db = new UserLoginModel(DatabaseLinks.Content.DefaultSetting);
           
            AddRange(_db.GetItems().ToArray());
        }

        private void AddRange(UserLoginDetail[] loginDetails)
        {
            foreach (var item in loginDetails)
            {
                Add(item);
            }

        }
        public void Add(UserLoginDetail login)
        {
            Add(new LoginItem(login));
        }

        /// <summary>
        /// Every path that adds a row passes through here, so each row gets the owner's callbacks.
        /// </summary>
        public void Add(LoginItem item)
        {
            item.EditLogin = EditLogin;
            item.RemoveLogin = RemoveLogin;

            _loginItems.Add(item);
        }

        /// <summary>
        /// The database write comes first so the row is built with the ID that SetItem returns, not
        /// the caller's placeholder.
        /// </summary>
        public int Create(UserLoginDetail login)
        {
            login.ID = _db.SetItem(login);
            Add(login);

            return login.ID;
        }

        private int Update(LoginItem item)
        {
            // Reading NewLoginItem also replaces the row's baseline, so this row reports no change
            // once written.
            return _db.SetItem(item.NewLoginItem);
        }

        public void Delete(UserLoginDetail item)
        {
            var result = MessageBox.Show(" Are you sure you want to remove " + item.Username + " ?",
                            "Login Details", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // The box offers only Yes and No, so anything other than No goes ahead with the
            // delete.
            if (result == MessageBoxResult.No) return;

            _db.DeleteItem(item.ID);
            // Removes every row with a matching ID, not just the first.
            _loginItems.RemoveAll(x => x.ID == item.ID);
        }

        public void Apply()
        {
            foreach (var item in _loginItems.Where (  x => x.HasChanged))
            {
                Update(item);
            }
        }

        public bool HasChanged => _loginItems.Any(x => x.HasChanged);

        public IEnumerable<LoginItem> GetItems => _loginItems;

    }


    public class LoginItem : ViewModel
    {
        public Action<LoginItem> EditLogin;
        public Action<LoginItem> RemoveLogin;
        private UserLoginDetail _login;

        public LoginItem(UserLoginDetail login)
        {
            ID = login.ID;
            Email = login.Email;
            Username = login.Username;
            Password = login.Password;
            ProfileRef = login.ProfileRef;
            AppCodeItem = login.AppCode;
            AccessLevel = login.AccessLevel;
            AccessLevelString = AccesLevelEnumList.Value(AccessLevel);
            _login = login;
            EditCommand = new Command(EditCommandExecute);
            RemoveCommand = new Command(RemoveCommandExecute);
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // The first check stops the conversions below from re-entering when they set the
            // paired property. The null check skips the property sets made in the constructor
            // before _login is assigned.
            if (IgnorePropertyChange) return;
            if (_login == null) return;

            IgnorePropertyChange = true;
            switch (info)
            {
                case nameof(AccessLevelString):
                    this.AccessLevel = AccesLevelEnumList.Value(AccessLevelString);
                    break;
                case nameof(AccessLevel):
                    this.AccessLevelString = AccesLevelEnumList.Value(AccessLevel);
                    break;
                case nameof(AppCodeItem):
                    // An app-code change resets the access level from that code, then refreshes
                    // the display string to match.
                    AccessLevel = AccesLevelEnumList.Value(AppCodeItem);
                    AccessLevelString = AccesLevelEnumList.Value(AccessLevel);
                    break;

            }
            IgnorePropertyChange = false;
        }

        public Command EditCommand { get; set; }

        public void EditCommandExecute(object parameter)
        {
            EditLogin?.Invoke(this);
        }

        public Command RemoveCommand { get; set; }

        public void RemoveCommandExecute(object parameter)
        {
            RemoveLogin?.Invoke(this);
        }

        /// <summary>
        /// AccessLevelString is not compared; it is derived from AccessLevel, which is.
        /// </summary>
        public bool HasChanged => (ID != _login.ID) ||
                                  (Email != _login.Email) ||
                                  (Username != _login.Username) ||
                                  (Password != _login.Password) ||
                                  (ProfileRef != _login.ProfileRef) ||
                                  (AppCodeItem != _login.AppCode) ||
                                  (AccessLevel != _login.AccessLevel) ;

        /// <summary>
        /// Each read replaces _login with a fresh copy of the current fields, so after a read
        /// HasChanged is false until a field is edited again.
        /// </summary>
        public UserLoginDetail NewLoginItem => _login = new UserLoginDetail
        {
            ID = this.ID,
            Email = this.Email,
            Username = this.Username,
            Password = this.Password,
            ProfileRef = this.ProfileRef,
            AppCode = this.AppCodeItem,
            AccessLevel = this.AccessLevel
        };

        public int ID
        {
            get{ return GetValue<int>(); }
            set{ SetValue(value); }
        }
        public string Email
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Username
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Password
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string ProfileRef
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string AppCodeItem
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public AccesLevelEnum AccessLevel
        {
            get { return GetValue<AccesLevelEnum>(); }
            set { SetValue(value); }
        }
        public string AccessLevelString
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
    }
}
