/*
 * Edits the connections stored in the settings database reached through a login. UpdateView with a
 * login builds the table model and lists its rows. Choosing a row wraps it in a new
 * LoginCtrlModel, and Add starts one on a blank DefaultLogin. The idle handler enables Apply only
 * while that editor reports changes and its password test passes. Apply saves the row and, if it
 * is marked selected, moves the selected flag to it. It then reloads the list and chooses the
 * saved row again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TallaRio;
using DatabaseInterface.UIControls;

namespace DatabaseInterface.Default.UI
{
    /// <summary>
    /// The connections kept in the default settings database of the given login: one is edited at
    /// a time, and saved once changed with its password retyped.
    /// </summary>
    public class DefaultDatabaseViewModel : WindowViewModel
    {
        public DefaultDatabaseViewModel()
        {
            AddCommand = new Command(AddCommandExecute);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            ApplyData = LoginContext != null && LoginContext.IsChanged && LoginContext.TestPassword();
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case nameof(SelectedLogin):
                    if (SelectedLogin != null) LoginContext = new LoginCtrlModel(SelectedLogin);
                    break;
            }
        }

        public Command AddCommand { get; set; }

        private void AddCommandExecute(object parameter)
        {
            // The list shows no row while a blank, unsaved connection is being edited.
            SelectedLogin = null;
            LoginContext = new LoginCtrlModel(new DefaultLogin());
        }

        protected override void ApplyExecute(object parameter)
        {
            var login = LoginContext.Apply();
            DefaultModel.SetItem(login);
            if (login.IsSelected) DefaultModel.Select(login);
            base.ApplyExecute(parameter);

            UpdateView();
            // The list was rebuilt from the database, so the saved row is matched by ID rather
            // than by reference.
            SelectedLogin = Logins.FirstOrDefault(x => x.ID == login.ID);
        }

        public override void UpdateView<T>(T item)
        {
            DefaultModel = new DefaultLoginModel(item as ILoginDetail);
            UpdateView();
        }

        public override void UpdateView()
        {
            Logins = new ObservableCollection<DefaultLogin>(DefaultModel.GetItems());
        }

        public DefaultLoginModel DefaultModel { get; set; }

        public ObservableCollection<DefaultLogin> Logins
        {
            get { return GetValue<ObservableCollection<DefaultLogin>>(); }
            set { SetValue(value); }
        }

        public DefaultLogin SelectedLogin
        {
            get { return GetValue<DefaultLogin>(); }
            set { SetValue(value); }
        }

        public LoginCtrlModel LoginContext
        {
            get { return GetValue<LoginCtrlModel>(); }
            set { SetValue(value); }
        }
    }
}
