/*
 * Mirrors an ObservableCollection of DataGridColumn set as Source on a DataGrid into the grid's
 * Columns. Setting Source clears the grid's columns and adds the collection's, and every later
 * change to that collection reloads them all. The handler hooked to the current collection is
 * stored on the grid itself through the private Handler property. When Source changes again, it
 * can then be unhooked from the old collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.CustomDataGrid
{
    /// <summary>
    /// Gives a DataGrid the columns its view model builds, which DataGrid.Columns cannot take from a
    /// binding: <c>cdg:DataGridColumns.Source="{Binding ColumnCollection}"</c>. The grid follows
    /// later changes of the collection.
    /// </summary>
    public static class DataGridColumns
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
            "Source", typeof(ObservableCollection<DataGridColumn>), typeof(DataGridColumns), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// Kept per grid so OnSourceChanged can remove exactly the delegate it added. A new lambda
        /// would not match, and the old collection would go on reloading the grid.
        /// </summary>
        private static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached(
            "Handler", typeof(NotifyCollectionChangedEventHandler), typeof(DataGridColumns));

        public static ObservableCollection<DataGridColumn> GetSource(DependencyObject grid)
        {
            return (ObservableCollection<DataGridColumn>)grid.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject grid, ObservableCollection<DataGridColumn> value)
        {
            grid.SetValue(SourceProperty, value);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataGrid)d;
            var oldColumns = e.OldValue as ObservableCollection<DataGridColumn>;
            if (oldColumns != null)
                oldColumns.CollectionChanged -= (NotifyCollectionChangedEventHandler)grid.GetValue(HandlerProperty);
            var columns = e.NewValue as ObservableCollection<DataGridColumn>;
            // The lambda captures this grid and the new collection. Any change, whatever its kind,
            // rebuilds the columns in full rather than applying only the changed items.
            NotifyCollectionChangedEventHandler handler = (s, a) => Load(grid, columns);
            grid.SetValue(HandlerProperty, handler);
            if (columns != null)
                columns.CollectionChanged += handler;
            Load(grid, columns);
        }

        private static void Load(DataGrid grid, ObservableCollection<DataGridColumn> columns)
        {
            // Clearing first means a null Source leaves the grid with no columns.
            grid.Columns.Clear();
            if (columns == null) return;
            foreach (var column in columns)
                grid.Columns.Add(column);
        }
    }
}
