using System.Windows;
using TallaRio;

namespace QuaraRex
{
    public partial class App : Application
    {
        /// <summary>
        /// The main window: the owner of the program's dialogs.
        /// </summary>
        public static Window MainForm { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The data layer names its folders and Default.sdf after the program, so this comes
            // before the main window starts the log-in.
            ApplicationKey.AppName = "QuaraRex";
            MainForm = new MainWindow();
            MainForm.Show();
        }
    }
}
