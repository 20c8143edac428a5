using System;
using System.ComponentModel;
using System.Windows;

namespace TallaRio
{
    /// <summary>
    /// The view model of a window: it finds its window when that window loads with it as its
    /// DataContext, and gives the window Apply, Close (OK) and Cancel.
    /// </summary>
    public class WindowViewModel : ViewModel
    {
        static WindowViewModel()
        {
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnAnyWindowLoaded));
        }

        private static void OnAnyWindowLoaded(object sender, RoutedEventArgs e)
        {
            Window window = (Window)sender;
            WindowViewModel model = window.DataContext as WindowViewModel;
            if (model == null || model.Win != null) return;
            model.Win = window;
            window.Closing += model.OnWindowClosing;
            window.Closed += model.OnWindowClosed;
            model.OnWindowLoaded(sender, e);
        }

        public WindowViewModel()
        {
            ApplyCommand = new Command(ApplyExecute, ApplyCanExecute);
            CloseCommand = new Command(CloseExecute, CloseCanExecute);
            CancelCommand = new Command(CancelExecute, CancelCanExecute);
        }

        public Window Win { get; private set; }
        public bool ApplyData { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept until the window closes, and only then handed to a window shown with ShowDialog.
        /// </summary>
        public bool? DialogResult { get; set; }
        public virtual Visibility IsApplyVisible { get { return Visibility.Visible; } }
        public Command ApplyCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command CancelCommand { get; set; }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);
            ApplyCommand.RaiseCanExecute();
            CloseCommand.RaiseCanExecute();
            CancelCommand.RaiseCanExecute();
        }
        protected virtual bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }
        /// <summary>
        /// The pending changes count as applied: an override saves them, then calls this.
        /// </summary>
        protected virtual void ApplyExecute(object parameter)
        {
            ApplyData = false;
        }
        protected virtual bool CloseCanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// OK: applies what is pending and valid, then closes with the result set so far, else true.
        /// </summary>
        public virtual void CloseExecute(object parameter)
        {
            if (ApplyData && ApplyCanExecute(parameter)) ApplyExecute(parameter);
            if (DialogResult == null) DialogResult = true;
            Win?.Close();
        }
        protected virtual bool CancelCanExecute(object parameter)
        {
            return true;
        }
        protected virtual void CancelExecute(object parameter)
        {
            DialogResult = false;
            Win?.Close();
        }
        protected virtual void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
        }
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (DialogResult == null) return;
            try
            {
                Win.DialogResult = DialogResult;
            }
            catch (InvalidOperationException)
            {
                // A window opened with Show() takes no dialog result.
            }
        }
        protected virtual void OnWindowClosed(object sender, EventArgs e)
        {
            StopIdle();
        }
    }
}
