/*
 * Shows a WPF element as a page preview. UpdateView casts the item to a UIElement, giving null for
 * other types, and passes it with the A4s layout to ShowView. ShowView keeps the element and
 * replaces DataModel with a fresh PrintPreViewModel built around it.
 */
using NNPrinter;
using TallaRio;
using System.Windows;

namespace CynoRel
{
	public class ShowSkinViewModel : WindowViewModel
	{
		private UIElement _view;
		public ShowSkinViewModel()
		{
		}

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);
		}

		public override void UpdateView<T>(T item)
		{
			ShowView(PageLayout.A4s, item as UIElement);
		}

		public void ShowView(PageLayout pageLayout, UIElement view)
		{
			_view = view;
			DataModel = new PrintPreViewModel();
			DataModel.UpdateView(pageLayout, 90, new DocumentElement(_view));
		}

		#region Properties

		public PrintPreViewModel DataModel { get => GetValue<PrintPreViewModel>(); set => SetValue(value); }
		#endregion
	}
}
