using TallaRio;
using DatabaseInterface.UIControls;

namespace DatabaseInterface.Views
{
    /// <summary>
    /// One stored connection of the backup window: its name and its tables
    /// </summary>
    public class TabViewModel : ViewModel
    {
        public TabViewModel(ILoginDetail login)
        {
            Name = login.DataSource;
            DatabaseContext = new DatabaseCtrlModel(login);
        }

        public override void UpdateView()
        {
            DatabaseContext.UpdateView();
        }

        public string Name
        {
            get { return Getstring(); }
            set { SetValue(value); }
        }

        public DatabaseCtrlModel DatabaseContext { get; }
    }
}
