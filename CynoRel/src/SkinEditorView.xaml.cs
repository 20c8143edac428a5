/*
 * Code-behind for the skin editor window, plus attached properties that expose a TextBox's
 * LineCount for binding. Setting HasBindableLineCount to true copies the current line count into
 * BindableLineCount and subscribes to SizeChanged, so the value follows resizes and rewrapping.
 * Setting it to false unsubscribes. Tree selection changes are passed on to the window's
 * SkinEditorViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using CynoRel.Editor;

namespace CynoRel
{
	public partial class SkinEditorView : Window
	{
		public SkinEditorView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Null whenever the DataContext is not a SkinEditorViewModel.
		/// </summary>
		public SkinEditorViewModel DataModel => DataContext as SkinEditorViewModel;

		/// <summary>
		/// A TreeView's SelectedItem cannot be bound, so the selected node is handed on here; the
		/// empty selection of a rebuilt tree leaves the skin the editor chose.
		/// </summary>
		private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (e.NewValue is IScriptTreeNode node)
				DataModel.PageLayoutItem = node;
		}
	}

	public class AttachedProperties
	{
		public static readonly DependencyProperty BindableLineCountProperty =
		DependencyProperty.RegisterAttached("BindableLineCount", typeof(int), typeof(AttachedProperties),
		new UIPropertyMetadata(-1));

		public static readonly DependencyProperty HasBindableLineCountProperty =
		DependencyProperty.RegisterAttached("HasBindableLineCount", typeof(bool), typeof(AttachedProperties),
		new UIPropertyMetadata(false, OnHasBindableLineCountChanged));

		public static int GetBindableLineCount(DependencyObject obj)
		{
			return (int)obj.GetValue(BindableLineCountProperty);
		}

		public static void SetBindableLineCount(DependencyObject obj, int value)
		{
			obj.SetValue(BindableLineCountProperty, value);
		}

		public static int BindableLineCount { get; set; }

		public static bool GetHasBindableLineCount(DependencyObject obj)
		{
			return (bool)obj.GetValue(HasBindableLineCountProperty);
		}

		public static void SetHasBindableLineCount(DependencyObject obj, bool value)
		{
			obj.SetValue(HasBindableLineCountProperty, value);
		}

		static void OnHasBindableLineCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// The hard cast throws for any element that is not a TextBox.
			TextBox box = (TextBox)o;
			// A non-bool new value counts as false here and detaches the handler.
			if ((e.NewValue as bool?) == true)
			{
				// Seeds the value now; otherwise BindableLineCount would stay at its default of -1
				// until the first resize.
				box.SetValue(BindableLineCountProperty, box.LineCount);
				box.SizeChanged += box_SizeChanged;
			}
			else
			{
				box.SizeChanged -= box_SizeChanged;
			}
		}

		static void box_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			TextBox box = (TextBox)sender;
			box.SetValue(BindableLineCountProperty, box.LineCount);
		}
	}
}
