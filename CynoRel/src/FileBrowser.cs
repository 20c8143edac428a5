/*
 * Shows an open-file dialog for images and returns the chosen path. A non-empty fullPath
 * pre-selects its folder and file name.
 */
using System.IO;
using System.Windows.Forms;

namespace CynoRel
{
	class FileBrowser
	{
		public static string SelectImageFile(string fullPath)
		{
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Title = "Browse Images";

				if (!string.IsNullOrEmpty(fullPath))
				{
					openFileDialog.InitialDirectory = Path.GetDirectoryName(fullPath);
					openFileDialog.FileName = Path.GetFileName(fullPath);
				}

				openFileDialog.Filter = "bmp files (*.bmp)|*.bmp|All files (*.*)|*.*";
				openFileDialog.FilterIndex = 1;
				openFileDialog.RestoreDirectory = true;
				openFileDialog.CheckFileExists = false;
				openFileDialog.CheckPathExists = true;

				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					return openFileDialog.FileName;
				}
			}
			// Cancelling or closing the dialog returns the input unchanged, so a null start yields
			// null.
			return fullPath;
		}
	}
}
