/*
 * Turns a ColumnConfig into a new GridView whose columns each bind a row property by name, so a
 * ListView's column set can be supplied through a one-way binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace QuaraRex.Helper
{
    public class GridViewColumnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ColumnConfig columnConfig)
            {
                var gridView = new GridView();
                // A null Columns collection throws here.
                foreach (var column in columnConfig.Columns)
                {
                    // DataField is used as the binding path, so it must name a property of the row
                    // objects, for example "PartNumber" for StockItem rows.
                    var binding = new Binding(column.DataField);
                    gridView.Columns.Add(new GridViewColumn { Header = column.Header, DisplayMemberBinding = binding, Width =  column.Width });
                }
                return gridView;
            }
            // Binding.DoNothing leaves the target property unchanged for any other input,
            // including null.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion only runs one way.
            throw new NotSupportedException();
        }
    }

    public class ColumnConfig
    {
        public IEnumerable<Column> Columns { get; set; }
    }

    public class Column
    {
        public string Header { get; set; }
        public string DataField { get; set; }
        public int Width { get; set; }
    }
}
