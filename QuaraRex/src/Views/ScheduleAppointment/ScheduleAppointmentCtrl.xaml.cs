/*
 * Hosts the schedule screen and registers itself with the ScheduleAppointmentCtrlModel that
 * InitializeComponent leaves as its data context.
 */
namespace QuaraRex.Views.ScheduleAppointment
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ScheduleAppointmentCtrl.xaml
	/// </summary>
	public partial class ScheduleAppointmentCtrl : UserControl
	{
		public ScheduleAppointmentCtrl()
		{
			InitializeComponent();
            DataModel.AddControl(this);
		}

        public ScheduleAppointmentCtrlModel DataModel => DataContext as ScheduleAppointmentCtrlModel;
    }
}
