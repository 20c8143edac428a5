/*
 * View model for the main window; it drives the login flow and the menu commands. Once the window
 * loads, Items holds only the login control. Its Close callback, ExecuteLoginValidAction, logs the
 * factory in, records the user and swaps the login control for the schedule control. It also shows
 * the database setup menu to administrators. Each menu command opens a modal dialog and then calls
 * UpdateView, which refreshes the factory and the schedule control once it exists.
 */
using DatabaseInterface;
using DatabaseInterface.UIControls;
using DatabaseInterface.Views;
using QuaraRex.Helper;
using QuaraRex.Model;
using QuaraRex.StaffProfiles;
using QuaraRex.StockViews;
using QuaraRex.SupplierViews;
using QuaraRex.Views.Custormer;
using QuaraRex.Views.ScheduleAppointment;
using QuaraRex.Views.Vehicle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace QuaraRex
{
    internal class MainViewModel : TallaRio.WindowViewModel
    {
        /// <summary>
        /// Stays null until the first login callback, so PageRefresh does nothing before login and
        /// UpdateView skips the schedule reload.
        /// </summary>
        private ScheduleAppointmentCtrl _scheduleCtrl = null;

        /// <summary>
        /// The setup-database and exit commands use DelegateCommand with can-execute methods that
        /// always return true. The rest use TallaRio.Command with only an execute method.
        /// </summary>
        public MainViewModel()
        {
            MenuSupplierCommand = new TallaRio.Command(MenuSupplierCommandExecute);
            MenuProductListCommand = new TallaRio.Command(MenuProductListCommandExecute);

            MenuSetupDatabaseCommand = new DelegateCommand(ExecuteMenuSetupDatabase, CanExecuteMenuSetupDatabase);
            MenuSubExitCommand = new DelegateCommand(ExecuteMenuSubExit, CanExecuteMenuSubExit);
            MenuDatabaseBackupCommand = new TallaRio.Command(MenuDatabaseBackupCommandExecute);

            MenuSetupUserCommand = new TallaRio.Command(MenuSetupUserCommandExecute);
            MenuCustomersCommand = new TallaRio.Command(MenuCustomersCommandExecute);
            MenuVehicleCommand = new TallaRio.Command(MenuVehicleCommandExecute);
            MenuStaffProfileCommand = new TallaRio.Command(MenuStaffProfileCommandExecute);
            PageRefreshCommand = new TallaRio.Command(PageRefreshCommandExecute);
            EditDocumentLayoutCommand = new TallaRio.Command(EditDocumentLayoutCommandExecute);
        }

        /// <summary>
        /// The setup menu starts hidden until an administrator logs in. Default database settings
        /// are loaded before LoadLogin builds the login control.
        /// </summary>
        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);


            IsDatbasedSetupVisible = Visibility.Collapsed;
            DatabaseLinks.GetDefaultSetting();
            LoadLogin();
        }

        public ICommand PageRefreshCommand { get; set; }
        public void PageRefreshCommandExecute(Object obj)
        {
            if (_scheduleCtrl != null)
                UpdateView();
        }

        public ICommand MenuSetupDatabaseCommand { get; set; }
        public void ExecuteMenuSetupDatabase(object obj)
        {
            DatabaseLinks.Content.GetDefaultModel();
            UpdateView();
        }
        public bool CanExecuteMenuSetupDatabase(object obj)
        {
            return true;
        }

        public ICommand MenuSubExitCommand { get; set; }
        public void ExecuteMenuSubExit(object obj)
        {
            // If there is no main form, nothing happens.
            App.MainForm?.Close();
        }
        public bool CanExecuteMenuSubExit(object obj)
        {
            return true;
        }

        public TallaRio.Command MenuSupplierCommand { get; set; }
        public void MenuSupplierCommandExecute(object parameter)
        {
            // ShowDialog blocks, so UpdateView runs only after the dialog closes; the other menu
            // commands follow the same pattern.
            new SupplierView() { Owner = Win }.ShowDialog();
            UpdateView();
        }

        public TallaRio.Command MenuProductListCommand { get; set; }
        public void MenuProductListCommandExecute(object parameter)
        {
            new ProductsView() { Owner = Win }.ShowDialog();
            UpdateView();
        }

        public TallaRio.Command MenuDatabaseBackupCommand { get; set; }
        private void MenuDatabaseBackupCommandExecute(object parameter)
        {
            SelectDatabaseView selectView = new SelectDatabaseView()
            {
                Owner = Application.Current.MainWindow,
            };
            // The dialog's model is filled with the current default database settings before it is
            // shown.
            selectView.DataModel.UpdateView(DatabaseLinks.Content.DefaultSettings);
            selectView.ShowDialog();
            UpdateView();

        }
        public TallaRio.Command MenuSetupUserCommand { get; set; }
        private void MenuSetupUserCommandExecute(object parameter)
        {
            var addUserView = new AddUserLoginView()
            {
                Owner = Application.Current.MainWindow,

            };

            // The access-level choices come from the UserTypes enum names, so each enum member
            // appears as one choice.
            addUserView.DataModel.AccessLevelTypes.AddRange(Enum.GetNames(typeof(UserTypes)));
            addUserView.ShowDialog();
            UpdateView();
        }
        public TallaRio.Command MenuCustomersCommand { get; set; }
        private void MenuCustomersCommandExecute(object parameter)
        {
            var selCustormerView = new SelectCustormerView();
            selCustormerView.Owner = App.MainForm;
            // ShowDialog returns bool?, and only an explicit true opens the detail view. False or
            // null go straight to UpdateView.
            if (selCustormerView.ShowDialog() == true)
            {
                var custmorView = new CustomerDetailView
                {
                    Owner = App.MainForm
                };
                custmorView.DataModel.UpdateView(selCustormerView.DataModel.CustomerItem);
                custmorView.ShowDialog();
            }
            UpdateView();
        }

        public TallaRio.Command MenuVehicleCommand { get; set; }

        private void MenuVehicleCommandExecute(object parameter)
        {
            var selVehicleView = new SelectVehicleView();
            selVehicleView.Owner = App.MainForm;
            // Same pattern as customers: the detail view opens only when a vehicle was confirmed,
            // and it is loaded with the selected item first.
            if (selVehicleView.ShowDialog() == true)
            {
                var vehicleView = new VehicleDetailView();
                vehicleView.DataModel.UpdateView(selVehicleView.DataModel.VehicleItem);
                vehicleView.Owner = App.MainForm;
                vehicleView.ShowDialog();

            }
            UpdateView();
        }


        public TallaRio.Command MenuStaffProfileCommand { get; set; }

        private void MenuStaffProfileCommandExecute(object parameter)
        {
            var staffprofilesview = new StaffProfilesView();

            staffprofilesview.Owner = App.MainForm;

            staffprofilesview.ShowDialog();
            UpdateView();
        }

        public TallaRio.Command EditDocumentLayoutCommand { get; set; }

        private void EditDocumentLayoutCommandExecute(object parameter)
        {
            var skinEditorView = new CynoRel.SkinEditorView();

            skinEditorView.Owner = App.MainForm;

            skinEditorView.ShowDialog();

            UpdateView();
        }

        public override void UpdateView()
        {
            // Application.Current and _scheduleCtrl are null-checked, so this can run before login
            // and before any application exists.
            DatabaseFactory.Refresh(Application.Current?.MainWindow);
            _scheduleCtrl?.DataModel.UpdateView();
        }
        /// <summary>
        /// Runs as the login control's Close callback. The login step runs only when obj is that
        /// control's model and the control is still in Items. A repeat call therefore skips the
        /// login and only refreshes and ensures the schedule control.
        /// </summary>
        public void ExecuteLoginValidAction(object obj)
        {
            if (obj == _userLoginCtrl.DataModel && Items.Contains(_userLoginCtrl))
            {
                CustomerDatabaseFactory.Login(_userLoginCtrl.DataModel.DatabaseLogin);
                DatabaseFactory.SelectedUser = _userLoginCtrl.DataModel.SelectedUser;
                Items.Remove(_userLoginCtrl);
                IdleTimeFinder.SetTimer(Application.Current);

            }
            UpdateView();
            // Before the first login _scheduleCtrl is null, so Contains fails and the control is
            // created once. Later calls reuse it.
            if (!Items.Contains(_scheduleCtrl))
                Items.Add(_scheduleCtrl = new ScheduleAppointmentCtrl());
            _scheduleCtrl?.DataModel.UpdateView();
            var code = DatabaseFactory.SelectedUser.AppCode;
            // An empty or null AppCode is treated as Administrator. Such a user also sees the
            // setup menu.
            if (string.IsNullOrEmpty(code))
                code = UserTypes.Administrator.ToString();
            if (code == UserTypes.Administrator.ToString())
            {
                // Visibility is only ever raised here and never set back to Collapsed after login.
                IsDatbasedSetupVisible = Visibility.Visible;
            }
        }

        private UserLoginCtrl _userLoginCtrl;
        private void LoadLogin()
        {
            _userLoginCtrl = new UserLoginCtrl();
            // Replaces Items with a new collection, so the window shows the login control alone.
            Items = new ObservableCollection<object>() { _userLoginCtrl };
            // The callback receives the login model; ExecuteLoginValidAction compares it against
            // this control's model.
            _userLoginCtrl.DataModel.Close = ExecuteLoginValidAction;

        }

        /// <summary>
        /// Bound visibility of the database setup menu: collapsed on window load and visible after
        /// an administrator logs in.
        /// </summary>
        public Visibility IsDatbasedSetupVisible
        {
            get => GetValue<Visibility>();
            set => SetValue(value);
        }

        /// <summary>
        /// Holds the login control before login and the schedule control after it.
        /// </summary>
        public ObservableCollection<object> Items
        {
            get => GetValue<ObservableCollection<object>>();
            set => SetValue(value);
        }
    }
}
