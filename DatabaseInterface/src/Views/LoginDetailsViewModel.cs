/*
 * Backs the modal dialog for entering a login's user name, password, app code and access level.
 * Choosing an app code sets the access level from it. This is done inside NotifyPropertyChanged
 * with IgnorePropertyChange raised while the access level is set. ApplyData is recomputed on each
 * idle tick, so it is true only when every field is filled and both password entries match.
 * Callers may preload the item lists, and on load any list still empty is filled from the
 * access-level keys.
 */
using DatabaseInterface.Model;
using TallaRio;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DatabaseInterface.Views
{
    public class LoginDetailsViewModel : WindowViewModel
    {
        public LoginDetailsViewModel()
        {
            // Empty collections let OnWindowLoaded test Count without a null check and tell
            // whether the caller supplied lists.
            AccessLevelItems = new ObservableCollection<string>();
            AppCodeItems = new ObservableCollection<string>();
        }
        
        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
            IgnorePropertyChange = true;
            switch (info)
            {
                case nameof(AppCodeItem):
                    // Maps the chosen app code to an access level and back to its display name, so
                    // the access-level choice follows the app code.
                    var level = AccesLevelEnumList.Value(AppCodeItem);
                    AccessLevelItem = AccesLevelEnumList.Value(level);
                    break;
            }
            IgnorePropertyChange = false;
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            // Equals is reached only when Password is non-empty, so it is never called on null; a
            // null RetypePassword just compares unequal.
            ApplyData = ((string.IsNullOrEmpty(AppCodeItem) == false) &&
                        (string.IsNullOrEmpty(AccessLevelItem) == false) &&
                        (string.IsNullOrEmpty(UserName) == false) &&
                        (string.IsNullOrEmpty(Password) == false) &&
                        (Password.Equals(RetypePassword)));
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            if (AccessLevelItems.Count < 1)
            {
                // Replacing the collection, rather than adding to it, raises a property change so
                // the bound list refreshes.
                AccessLevelItems = new ObservableCollection<string>(AccesLevelEnumList.Values.Keys);
            }

            if (AppCodeItems.Count < 1)
            {
                AppCodeItems = new ObservableCollection<string>(AccesLevelEnumList.Values.Keys);
            }
        }

        public Visibility IsTestLoginVisible => Visibility.Hidden;
        public override Visibility IsApplyVisible => Visibility.Collapsed;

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
        public string RetypePassword
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public string PasswordStatus
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public ObservableCollection<string> AccessLevelItems
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
        public string AccessLevelItem
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }
        public ObservableCollection<string> AppCodeItems
        {
            get { return GetValue<ObservableCollection<string>>(); }
            set { SetValue(value); }
        }
        public string AppCodeItem
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

    }
}
