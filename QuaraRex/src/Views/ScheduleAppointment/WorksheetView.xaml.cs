/*
 * Window whose DataModel gives its DataContext as a WorksheetViewModel, or null if it isn't one.
 */
using System.Windows;

namespace QuaraRex.Views.ScheduleAppointment
{
    public partial class WorksheetView : Window
    {
        public WorksheetView()
        {
            InitializeComponent();
        }

        public WorksheetViewModel DataModel => DataContext as WorksheetViewModel;
    }
}
