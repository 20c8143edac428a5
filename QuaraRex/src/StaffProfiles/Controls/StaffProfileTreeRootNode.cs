using System.Windows;
using QuaraRex.Model;

namespace QuaraRex.StaffProfiles.Controls
{
    /// <summary>
    /// One stored staff profile as a root of the profile tree, edited in its own view.
    /// </summary>
    public class StaffProfileTreeRootNode : IStaffProfileTreeRootNode
    {
        public StaffProfileTreeRootNode(StaffProfile profile)
        {
            Model = new StaffDetailViewModel();
            Model.UpdateView(profile);
            View = new StaffDetailView { DataContext = Model };
            Name = profile.ToString();
        }

        public UIElement View { get; }
        public StaffDetailViewModel Model { get; }
        public string Name { get; }
    }
}
