/*
 * Code-behind for a window that only loads its XAML layout when constructed, with no extra
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.CustomerReminder
{
    /// <summary>
    /// Interaction logic for SendReminderView.xaml
    /// </summary>
    public partial class SendReminderView : Window
    {
        public SendReminderView()
        {
            InitializeComponent();
        }
    }
}
