/*
 * Lets the user pick an image file and load it into this view model. The select command opens the
 * file browser with no starting path and passes the result to ShowImage. ShowImage stores the
 * path, the file name without its extension and the file's raw bytes. On each idle tick, ApplyData
 * is set true only while image bytes are loaded.
 */
using TallaRio;
using System;
using System.IO;

namespace CynoRel
{
	public class AddImageViewModel : WindowViewModel
	{
		public AddImageViewModel()
		{
			SelectImadeCommand = new Command(SelectImadeCommandExecute, SelectImadeCommandCanExecute);
		}

		public override void CloseExecute(object parameter)
		{
			base.CloseExecute(parameter);
		}

		#region SelectImadeCommand
		public Command SelectImadeCommand { get; set; }
		public bool SelectImadeCommandCanExecute(object parameter)
		{
			return true;
		}

		public void SelectImadeCommandExecute(object parameter)
		{
			var path = FileBrowser.SelectImageFile(null);
			ShowImage(path);
		}
		#endregion
		#region Functions

		protected override void OnIdle(object sender, EventArgs e)
		{
			base.OnIdle(sender, e);
			ApplyData = SelectedImage != null;
		}

		public void ShowImage(string fullPath)
		{
			// A cancelled dialog hands back the null path it was given, so this guard keeps the
			// previous selection.
			if (string.IsNullOrEmpty(fullPath))
			{
				return;
			}

			FullPath = fullPath;
			ImageName = Path.GetFileNameWithoutExtension(FullPath);
			SelectedImage = File.ReadAllBytes(fullPath);
		}
		#endregion

		#region Properties
		public string ImageName { get => Getstring(); set => SetValue(value); }
		public string FullPath { get => Getstring(); set => SetValue(value); }
		public byte[] SelectedImage { get => GetValue<byte[]>(); set => SetValue(value); }
		#endregion
	}
}
