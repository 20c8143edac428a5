/*
 * Window whose DataModel gives its DataContext as a BookAppointmentViewModel, or null when it is
 * another type.
 */
using System.Windows;

namespace QuaraRex.Views.ScheduleAppointment
{
    public partial class BookAppointmentView : Window
    {
        public BookAppointmentView()
        {
            InitializeComponent();
        }

        public BookAppointmentViewModel DataModel => DataContext as BookAppointmentViewModel;
    }
}
