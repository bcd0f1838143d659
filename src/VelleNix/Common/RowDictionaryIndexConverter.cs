using System;
using System.Windows.Data;

namespace VelleNix.Common
{
    /// <summary>
    /// Looks up one cell of a RowDictionary for grid binding; the key comes from the binding's
    /// ConverterParameter. Binding is one-way only.
    /// </summary>
    public class RowDictionaryIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RowDictionary dic = value as RowDictionary;
            string key = parameter as string;
            // A value that is not a row, such as a null data context, shows as empty. A key
            // missing from a row throws instead of returning null.
            return dic == null ? null : dic[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
