using System.Windows.Controls;

namespace RenveNia.Controls
{
    /// <summary>
    /// The day view of a WeekDayCtrlModel (its DataContext).
    /// </summary>
    public partial class WeekDayCtrl : UserControl
    {
        public WeekDayCtrl()
        {
            InitializeComponent();
        }
    }
}
