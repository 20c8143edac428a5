namespace DatabaseInterface.UIControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using TallaRio;
    using DatabaseInterface.Default;
    using DatabaseInterface.Model;

    /// <summary>
    /// ViewModel for the log-in control: a stored connection, a user name and a password
    /// </summary>
    public class UserLoginCtrlModel : ViewModel
    {
        #region INITIALIZATION
        /// <summary>
        /// Constructor
        /// </summary>
        public UserLoginCtrlModel()
        {
            LoginCommand = new Command(LoginCommandExecute);
            SetupCommand = new Command(SetupCommandExecute);

            UpdateView();
        }
        #endregion
        #region COMMANDS
        /// <summary>
        /// Log in: a wrong user or password is refused with a message
        /// </summary>
        public Command LoginCommand { get; set; }
        private void LoginCommandExecute(object parameter)
        {
            try
            {
                if (!Login())
                {
                    MessageBox.Show("Wrong user name or password", "Log In", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message, "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Close?.Invoke(this);
        }

        /// <summary>
        /// The connection set-up, which the first run needs before anyone can log in
        /// </summary>
        public Command SetupCommand { get; set; }
        private void SetupCommandExecute(object parameter)
        {
            DatabaseLinks.Content.GetDefaultModel();
            UpdateView();
        }
        #endregion
        #region METHOD
        /// <summary>
        /// The stored connections, the selected one chosen
        /// </summary>
        public override void UpdateView()
        {
            LoginList = DatabaseLinks.Content.DefaultLoginList.ToList();
            DatabaseLogin = LoginList.FirstOrDefault(x => x.IsSelected) ?? LoginList.FirstOrDefault();
        }

        /// <summary>
        /// Checks the user name and password against the users of the chosen database; a database
        /// with no users yet lets its first log-in through, as an administrator who then adds the
        /// users. The connection logged in becomes the selected one.
        /// </summary>
        public bool Login()
        {
            if (DatabaseLogin == null) return false;

            var users = new UserLoginModel(DatabaseLogin).GetItems().ToList();
            SelectedUser = users.Count == 0
                ? new UserLoginDetail { Username = UserName, Password = Password }
                : users.FirstOrDefault(x => x.Username == UserName && x.Password == Password);
            if (SelectedUser == null) return false;

            DatabaseLinks.Content.DefaultSettings.Select(DatabaseLogin);
            return true;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Called with this model once the user has logged in
        /// </summary>
        public Action<object> Close { get; set; }

        public List<DefaultLogin> LoginList
        {
            get { return GetValue<List<DefaultLogin>>(); }
            set { SetValue(value); }
        }
        public DefaultLogin DatabaseLogin
        {
            get { return GetValue<DefaultLogin>(); }
            set { SetValue(value); }
        }
        public string UserName
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string Password
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public UserLoginDetail SelectedUser { get; private set; }
        #endregion
    }
}
