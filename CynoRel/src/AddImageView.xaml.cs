/*
 * Window code-behind that exposes its DataContext as an AddImageViewModel, or null for another
 * type.
 */
using System.Windows;

namespace CynoRel
{
	public partial class AddImageView : Window
	{
		public AddImageView()
		{
			InitializeComponent();
		}

		public AddImageViewModel DataModel => DataContext as AddImageViewModel;
	}
}
