using System.Windows.Controls;

namespace QuaraRex.StaffProfiles
{
    /// <summary>
    /// The fields of one staff profile; its DataContext is a StaffDetailViewModel.
    /// </summary>
    public partial class StaffDetailView : UserControl
    {
        public StaffDetailView()
        {
            InitializeComponent();
        }
    }
}
