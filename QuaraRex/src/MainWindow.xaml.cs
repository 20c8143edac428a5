using System.Windows;

namespace QuaraRex
{
    /// <summary>
    /// The main window: the menu and the content area of MainViewModel, which starts the log-in
    /// when the window has loaded.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
