/*
 * Window code-behind that exposes its DataContext as a ShowSkinViewModel, or null for another
 * type.
 */
using System.Windows;

namespace CynoRel
{
	public partial class ShowSkinView : Window
	{
		public ShowSkinView()
		{
			InitializeComponent();
		}

		public ShowSkinViewModel DataModel => DataContext as ShowSkinViewModel;
	}
}
