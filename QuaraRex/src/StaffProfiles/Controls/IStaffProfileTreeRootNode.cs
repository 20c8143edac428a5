/*
 * Root node of the staff profile tree: a view, its StaffDetailViewModel and a name.
 */
using TallaRio;
using System.Windows;

namespace QuaraRex.StaffProfiles.Controls
{
    public interface IStaffProfileTreeRootNode
    {
        UIElement View { get; }
        StaffDetailViewModel Model { get; }
        string Name { get; }
    }
}
