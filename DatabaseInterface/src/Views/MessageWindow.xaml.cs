/*
 * A status window shown non-modally over the main window. ShowMessageView creates and shows it
 * with a message, and ShowProgressBarView also reveals and sets up the progress bar; callers then
 * update it through ShowMessage and IncrementProgressBar, each of which calls
 * DispatchService.DoEvents after changing the controls.
 */
using System.Windows;
using System.Windows.Controls;
using TallaRio;

namespace DatabaseInterface
{
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
            // The progress controls start hidden, and only ShowProgressBarView makes them visible.
            pBar.Visibility = Visibility.Hidden;
            lblValue.Visibility = Visibility.Hidden;
        }

        public static MessageWindow ShowMessageView(string msg)
        {
            MessageWindow result = new MessageWindow()
            {
                Owner = Application.Current.MainWindow,
                Topmost = true
            };
            result.ShowMessage(msg);
            result.Show();
            DispatchService.DoEvents();
            return result;
        }

        public static MessageWindow ShowProgressBarView(string msg, int maxValue)
        {
            MessageWindow result = ShowMessageView(msg);
            result.pBar.Visibility = Visibility.Visible;
            result.lblValue.Visibility = Visibility.Visible;
            result.pBar.Maximum = maxValue;
            // The bar starts at 1, not 0.
            result.pBar.Value = 1;
            result.pBar.Visibility = Visibility.Visible;
            return result;
        }

        public void ShowMessage(string msg)
        {
            Lbl.Text = msg;
            DispatchService.DoEvents();
        }

        public void ShowMessage(string msg, double value)
        {
            pBar.Value = value;
            ShowMessage(msg);
        }

        public void IncrementProgressBar()
        {
            // Post-increment: the label shows the value from before the step, so Value 1 displays
            // 1 and leaves the bar at 2.
            lblValue.Content = pBar.Value++;
            DispatchService.DoEvents();
        }
    }
}
