using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Model;
using QuaraRex.StaffProfiles.Controls;
using TallaRio;

namespace QuaraRex.StaffProfiles
{
    /// <summary>
    /// The stored staff profiles as tree roots; the selected one is edited in its view, and Apply
    /// or Close saves each edited profile that is valid to StaffProfiles.
    /// </summary>
    public class StaffProfilesViewModel : WindowViewModel
    {
        private StaffProfilesModel _staffProfiles;

        public StaffProfilesViewModel()
        {
            AddCommand = new Command(AddCommandExecute);
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);
            _staffProfiles = DatabaseFactory.Model<StaffProfilesModel>();
            UpdateView(-1);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            ApplyData = ProfileList?.Any(x => x.Model.IsChanged && x.Model.IsProfileValid()) == true;
            base.OnIdle(sender, e);
        }

        protected override void ApplyExecute(object parameter)
        {
            var id = SelectedProfile?.Model.ID ?? -1;
            foreach (var node in ProfileList.Where(x => x.Model.IsChanged && x.Model.IsProfileValid()))
            {
                _staffProfiles.SetItem(node.Model.GetProfile());
            }
            base.ApplyExecute(parameter);
            UpdateView(id);
        }

        public Command AddCommand { get; set; }
        private void AddCommandExecute(object parameter)
        {
            var dlg = new AddProfileView { Owner = Win };
            dlg.DataModel.StaffDetails.StaffProfileRef = _staffProfiles.NewStaffProfileRef();
            if (dlg.ShowDialog() == true)
            {
                var profile = dlg.DataModel.StaffDetails.GetProfile();
                _staffProfiles.SetItem(profile);
                // Added to the list as it stands, so edits not yet applied stay.
                ProfileList.Add(SelectedProfile = new StaffProfileTreeRootNode(profile));
            }
        }

        /// <summary>
        /// Lists the stored profiles, selecting the one whose ID is given, else the first.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            var id = item is int ? Convert.ToInt32(item) : -1;
            ProfileList = new ObservableCollection<IStaffProfileTreeRootNode>(
                _staffProfiles.Data.OrderBy(x => x.StaffProfileRef).Select(x => new StaffProfileTreeRootNode(x)));
            SelectedProfile = ProfileList.FirstOrDefault(x => x.Model.ID == id) ?? ProfileList.FirstOrDefault();
        }

        public ObservableCollection<IStaffProfileTreeRootNode> ProfileList
        {
            get { return GetValue<ObservableCollection<IStaffProfileTreeRootNode>>(); }
            set { SetValue(value); }
        }

        public IStaffProfileTreeRootNode SelectedProfile
        {
            get { return GetValue<IStaffProfileTreeRootNode>(); }
            set { SetValue(value); }
        }
    }
}
