using Microsoft.Win32;

namespace DatabaseInterface.UIControls
{
    /// <summary>
    /// File pickers of the log-in screens.
    /// </summary>
    public static class NNDialog
    {
        /// <summary>
        /// Picks an existing or a new .sdf file, starting at the given one; cancelled, it returns
        /// the given path.
        /// </summary>
        public static string SQLCompactFile(string fileName)
        {
            var dialog = new OpenFileDialog
            {
                FileName = fileName,
                Filter = "SQL Server Compact (*.sdf)|*.sdf",
                DefaultExt = ".sdf",
                CheckFileExists = false
            };
            return dialog.ShowDialog() == true ? dialog.FileName : fileName;
        }
    }
}
