/*
 * Builds WPF DataGrid columns and adds helpers to find the row being edited. The static factories
 * set header, binding, width and visibility, with text columns in star widths and the others in
 * pixels. DataGridNumericColumn rejects typed characters that would stop the cell text from
 * becoming a number. DataGridEditComboboxColumn lets the user pick from a list or type into it,
 * and adds new entries to the list when the edit commits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace QuaraRex.CustomDataGrid
{
    public static class NNDataGridColumn
    {
        #region Methods

        /// <summary>
        /// The int width becomes a pixel width through the implicit conversion to DataGridLength.
        /// </summary>
        public static DataGridCheckBoxColumn CheckBoxColumn(string header, string binding, int width, bool show, bool readOnly)
        {
            return new DataGridCheckBoxColumn()
            {
                Header = header,
                Binding = new Binding(binding),
                Width = width,
                Visibility = show ? Visibility.Visible : Visibility.Collapsed,
                IsReadOnly = readOnly
            };
        }

        public static DataGridTextColumn TextColumn(string header, string binding, int width, bool show, bool readOnly)
        {
            var textColumn = TextColumn(header, binding, width, show);
            textColumn.IsReadOnly = readOnly;
            return textColumn;
        }

        /// <summary>
        /// This factory sizes the column in star units, so widths are shares of the free space:
        /// columns of 150 and 100 split it 3 to 2. The five-argument overload also comes through
        /// here.
        /// </summary>
        public static DataGridTextColumn TextColumn(string header, string binding, int width, bool show)
        {
            return new DataGridTextColumn()
            {
                Header = header,
                Binding = new Binding(binding),
                Width =new DataGridLength(width, DataGridLengthUnitType.Star),
                Visibility = show ? Visibility.Visible : Visibility.Collapsed
            };
        }

        /// <summary>
        /// A column left out of sorting keeps its SortMemberPath, which callers read as its name.
        /// </summary>
        public static DataGridTextColumn TextColumn(string header, string binding, int width = 100, bool show = true, bool isReadOnly = false, bool excludeFromSort = false)
        {
            // Calls with four or five positional arguments bind to the overloads without defaults.
            // This overload is reached only with two, three or six arguments, or with named ones
            // such as excludeFromSort.
            var textColumn = TextColumn(header, binding, width, show, isReadOnly);
            textColumn.CanUserSort = !excludeFromSort;
            return textColumn;
        }

        public static DataGridNumericColumn NumericColumn(string header, string binding, int width, bool readOnly = false)
        {
            return new DataGridNumericColumn()
            {
                Header = header,
                Binding = new Binding(binding),
                Width = width,
                IsReadOnly = readOnly
            };
        }

        public static TContainer GetContainerFromIndex<TContainer>(this ItemsControl itemsControl, int index)
            where TContainer : DependencyObject
        {
            // Returns null when no container has been generated for that index, as with rows
            // scrolled out of a virtualized grid.
            return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
        }

        public static bool IsEditing(this DataGrid dataGrid)
        {
            return dataGrid.GetEditingRow() != null;
        }

        /// <summary>
        /// Checks the selected row first, then scans the other rows and skips the selected one. A
        /// row with no generated container is passed over, so an editing row that is not realized
        /// is not found. Null means no row was found in edit mode.
        /// </summary>
        public static DataGridRow GetEditingRow(this DataGrid dataGrid)
        {
            var selectedIndex = dataGrid.SelectedIndex;
            if (selectedIndex >= 0)
            {
                var container = dataGrid.GetContainerFromIndex<DataGridRow>(selectedIndex);

                if (container != null && container.IsEditing)
                {
                    return container;
                }
            }

            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                if (i != selectedIndex)
                {
                    var container = dataGrid.GetContainerFromIndex<DataGridRow>(i);

                    if (container != null && container.IsEditing)
                    {
                        return container;
                    }
                }
            }

            return null;
        }

        public static DataGridEditComboboxColumn ComboBoxColumn(string header, string colName, int width, List<string> lst)
        {
            var column = new DataGridEditComboboxColumn
            {
                Header = header
            };
            var binding = new Binding
            {
                Path = new PropertyPath(colName)
            };
            column.TextBinding = binding;
            column.DataSource = lst;
            column.Width = width;
            return column;
        }

        #endregion
    }

    public class DataGridNumericColumn : DataGridTextColumn
    {
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            (editingElement as TextBox).PreviewTextInput += edit_PreviewTextInput;
            (editingElement as TextBox).PreviewKeyDown += edit_PreviewKeyDown;
            // A text column's editing element is a TextBox. Both filters are attached each time a
            // cell enters edit mode.
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        private void edit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked at the key stage as well as by the text check.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Rejects a character when the text with it typed at the caret (over any selection) can no
        /// longer become a double, or when it is a space. A trailing "0" lets a number being started
        /// pass, such as "-" or ".".
        /// </summary>
        private void edit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var box = sender as TextBox;
            // With "12" in the box and the caret at the end, typing "." gives "12.0" and passes,
            // while typing "a" gives "12a0" and is blocked. TryParse uses the current culture, so
            // the accepted decimal separator follows it.
            var text = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text);
            double val = 0;
            if (!double.TryParse(text + "0", out val) || e.Text == " ")
                e.Handled = true;
        }

        void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                double val = 0;
                if (!double.TryParse(e.Text, out val))
                    Convert.ToDouble(e.Text);
            }
            catch
            {
                e.Handled = true;
            }
        }
    }

    public class DataGridEditComboboxColumn : DataGridComboBoxColumn
    {
        /// <summary>
        /// item holds the combo box of the latest edit, which KeyUp and CommitCellEdit use again.
        /// _drop records whether the drop-down has already opened in this edit.
        /// </summary>
        private ComboBox item;
        private TextBlock block;
        private bool _drop;

        public string Text { get; private set; }
        public List<string> DataSource { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            this.block = new TextBlock();
            this.block.Text = "";
            // The cell shows Text through TextBinding rather than a selected item, so values not
            // in DataSource still appear.
            this.block.SetBinding(TextBlock.TextProperty, TextBinding);
            return this.block;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            _drop = false;
            this.item = editingElement as ComboBox;
            this.item.ItemsSource = DataSource;
            this.item.IsEditable = true;
            this.item.Text = string.IsNullOrEmpty(this.item.Text) ? "" : this.item.Text;
            this.item.KeyUp += item_KeyUp;
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        void item_KeyUp(object sender, KeyEventArgs e)
        {
            // Opens the list the first time the typed text exactly matches an entry. The chained
            // assignment also sets _drop, so a list the user closes is not reopened during this
            // edit.
            if (!_drop && item.Items.Contains(item.Text))
                _drop = item.IsDropDownOpen = true;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            var txt = string.Empty;
            if (editingElement is ComboBox)
                txt = (editingElement as ComboBox).Text;
            else if (editingElement is TextBlock)
                txt = (editingElement as TextBlock).Text;
            Text = txt;
            // Text not yet in the list is appended to DataSource so later edits offer it; empty
            // text and existing entries add nothing.
            if (!string.IsNullOrEmpty(txt) && !item.Items.Contains(txt))
                DataSource.Add(txt);

            // Committed on the edited combo box; block is the text block made last, maybe for
            // another row, and this cell's own is made again from its binding when the edit ends.
            return base.CommitCellEdit(editingElement);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateEditingElement(cell, dataItem);
        }
    }
}
