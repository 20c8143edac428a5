/*
 * Window view model for a backup screen: it holds a source and a destination
 * DatabaseListCtrlModel, a backup command with its execute handler, and a destination path in the
 * base class's keyed store.
 */
namespace QuaraRex.BackupData
{
    using QuaraRex.BackupData.Controls;
    using TallaRio;
    using System.Runtime.Serialization.Json;
    using System.Windows;
    public class DatabaseBackupViewModel : WindowViewModel
    {
        public DatabaseBackupViewModel()
        {
        }


        public Command BackUpCommand { get; set; }

        public void BackUpCommandExecute(object parameter)
        {
        }

        public DatabaseListCtrlModel Source { get; set; }

        public DatabaseListCtrlModel Destination { get; set; }

        public string DestinationPath
        {
            get
            {
                return Getstring("DestinationPath");
            }
            set
            {
                // Uses the same key as the getter, so the two must change together.
                SetValue("DestinationPath", value);
            }
        }

        
    }
}
