// Stand-in for the maker's NNSMSControls library: the window that lists the mobile numbers sent to.
using System.Windows;

namespace NNSMSControls.Views
{
    public class MobileListView : Window
    {
    }
}
