using System.Windows.Controls;

namespace DatabaseInterface.UIControls
{
    /// <summary>
    /// The editor of one connection; its DataContext is a LoginCtrlModel
    /// </summary>
    public partial class LoginCtrl : UserControl
    {
        public LoginCtrl()
        {
            InitializeComponent();
        }
    }
}
