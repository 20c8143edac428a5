/*
 * A binding converter that turns every value into an empty string and passes values back
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuaraRex.CustomDataGrid
{
    public class GroupsToTotalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
