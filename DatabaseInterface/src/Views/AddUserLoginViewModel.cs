/*
 * Drives a window that lists user logins and lets the user add, edit, remove and save them. On
 * load it fills the access-level names and builds a LoginList, which reads the stored logins and
 * passes the EditLogin and RemoveLogin callbacks to each row's commands. Adding and editing go
 * through a modal LoginDetailsView. A new login is written to the database at once, while edits
 * stay in the rows until Apply writes the changed ones. After each change the rows are rebuilt and
 * the selection index is restored or clamped, and on idle ApplyData follows the list's HasChanged
 * flag.
 */
using DatabaseInterface.Model;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DatabaseInterface.Views
{
    public class AddUserLoginViewModel : WindowViewModel
    {
        /// <summary>
        /// Null until OnWindowLoaded creates it, which is why OnIdle returns early while it is
        /// null.
        /// </summary>
        private LoginList _loginList;

        /// <summary>
        /// Filled once on load from the access-level keys; UpdateView then uses it as the source of
        /// the app-code choices.
        /// </summary>
        public List<string> AccessLevelTypes { get; set; } = new List<string> { };

        public AddUserLoginViewModel()
        {
            AddCommand = new Command(AddCommandExecute);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            if (_loginList == null) return;

            ApplyData = _loginList.HasChanged;
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            if (AccessLevelTypes.Count < 1)
            {
                // Filled only when empty, so a repeated load does not append the keys twice.
                AccessLevelTypes.AddRange( AccesLevelEnumList.Values.Keys);
            }

            // Must come before UpdateView, which reads this list's items.
            _loginList = new LoginList(EditLogin, RemoveLogin);

            UpdateView();
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            switch (info)
            {
                case "":
                    break;
            }
        }

        public Command AddCommand { get; set; }

        public void AddCommandExecute(object parameter)
        {
            var dialog = new LoginDetailsView();
            dialog.Owner = Win;

            dialog.DataModel.AppCodeItems = AppCodeItems;
            dialog.DataModel.AccessLevelItems = AccessLevelItems;
            // Preselects the first access level so the dialog opens with a value; this relies on
            // UpdateView having already filled AccessLevelItems.
            dialog.DataModel.AccessLevelItem = AccessLevelItems.First();

            var result = dialog.ShowDialog();

            if (result == true)
            {
                // ID -1 marks a login not yet stored, and Create replaces it with the ID returned
                // by the database write. Email and ProfileRef start empty because the dialog does
                // not collect them.
                var userLoginDetail = new UserLoginDetail
                {
                    ID = -1,
                    Email = string.Empty,
                    Username = dialog.DataModel.UserName,
                    Password = dialog.DataModel.Password,
                    ProfileRef = string.Empty,
                    AppCode = dialog.DataModel.AppCodeItem,
                    AccessLevelString = dialog.DataModel.AccessLevelItem
                };

                userLoginDetail.ID = _loginList.Create(userLoginDetail);
                // With index -1 the rows are rebuilt but the selection index is left alone,
                // because UpdateView returns early on a negative index. The new row is selected by
                // object on the next line instead.
                UpdateView(-1);

                LoginProfileRow = LoginProfileRows.FirstOrDefault(x => x.ID == userLoginDetail.ID);
            }
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }

        protected override void ApplyExecute(object parameter)
        {
            base.ApplyExecute(parameter);

            // Writes only the rows whose fields differ from their stored baseline.
            _loginList.Apply();
        }

        public void EditLogin(LoginItem item)
        {
            // Captured before the dialog so the same position can be reselected after the rows are
            // rebuilt.
            var ItemIndex = LoginProfileIndex;

            var dialog = new LoginDetailsView();
            dialog.Owner = Win;

            dialog.DataModel.UserName = item.Username;
            dialog.DataModel.Password = item.Password;
            dialog.DataModel.AppCodeItems = AppCodeItems;
            dialog.DataModel.AppCodeItem = item.AppCodeItem;
            dialog.DataModel.AccessLevelItems = AccessLevelItems;
            dialog.DataModel.AccessLevelItem = item.AccessLevelString;

            var result = dialog.ShowDialog();

            if (result == true)
            {
                // Only the row object changes here; nothing reaches the database until Apply.
                item.Username = dialog.DataModel.UserName;
                item.Password = dialog.DataModel.Password;
                item.AppCodeItem = dialog.DataModel.AppCodeItem;
                item.AccessLevelString = dialog.DataModel.AccessLevelItem;

                UpdateView(ItemIndex);
            }
        }

        public void RemoveLogin(LoginItem item)
        {
            var ItemIndex = LoginProfileIndex;
            // NewLoginItem builds a detail from the row's current fields. Delete asks for
            // confirmation first, so the row may stay.
            _loginList.Delete(item.NewLoginItem);

            UpdateView(ItemIndex);
        }

        public override void UpdateView()
        {
            LoginProfileRows = new ObservableCollection<LoginItem>(_loginList.GetItems);
            AppCodeItems = new ObservableCollection<string>(AccessLevelTypes );
            AccessLevelItems = new ObservableCollection<string>(AccesLevelEnumList.Values.Keys);
        }

        public override void UpdateView<T>(T item)
        {
            base.UpdateView(item);
        }

        /// <summary>
        /// Rebuilds the rows and keeps the selection in range. With 3 rows, index 1 stays 1 and
        /// index 5 becomes 2. With no rows or a negative index, the selection is not touched.
        /// </summary>
        public void UpdateView(int index)
        {
            LoginProfileRows = new ObservableCollection<LoginItem>(_loginList.GetItems);

            if (LoginProfileRows.Count < 1 || index < 0) return;

            if (LoginProfileRows.Count > index)
            {
                LoginProfileIndex = index;
            }
            else
            {
                LoginProfileIndex = LoginProfileRows.Count - 1;
            }
        }

        public override Visibility IsApplyVisible => Visibility.Visible;

        public ObservableCollection<LoginItem> LoginProfileRows
        {
            get { return GetValue<ObservableCollection<LoginItem>>(); }
            set { SetValue(value); }
        }

        public LoginItem LoginProfileRow
        {
            get { return GetValue<LoginItem>(); }
            set { SetValue(value); }
        }

        public int LoginProfileIndex
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }
        public ObservableCollection<string> AccessLevelItems
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
        public ObservableCollection<string> AppCodeItems
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
    }
}
