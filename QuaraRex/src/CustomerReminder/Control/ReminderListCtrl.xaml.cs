/*
 * Code-behind for a user control that only loads its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.CustomerReminder.Control
{
    /// <summary>
    /// Interaction logic for ReminderListCtrl.xaml
    /// </summary>
    public partial class ReminderListCtrl : UserControl
    {
        public ReminderListCtrl()
        {
            InitializeComponent();
        }
    }
}
