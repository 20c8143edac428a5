/*
 * Window code-behind that exposes its DataContext as the AddScriptViewModel, whose OK stores the
 * new skin.
 */
using System.Windows;

namespace CynoRel
{
	public partial class AddScriptView : Window
	{
		public AddScriptView()
		{
			InitializeComponent();
		}

		public AddScriptViewModel DataModel => DataContext as AddScriptViewModel;
	}
}
