/*
 * A one-way converter that gives true when the bound value is an IList holding the converter
 * parameter.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Launcher.Views.Converters
{
    /// <summary>
    /// True when the list holds the parameter.
    /// </summary>
    public class ContainsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an IList, null included, gives false, and Contains uses the
            // list's own equality.
            return value is IList list && list.Contains(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
