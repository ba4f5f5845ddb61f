using System;
using System.Globalization;
using System.Windows.Data;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Shows a time as text in the format given as the converter parameter (for example
    /// "HH:mm:ss"); no time gives no text.
    /// </summary>
    public class TimeFormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return null;
            }
            var format = parameter as string;
            return string.IsNullOrEmpty(format) ? ((DateTime)value).ToString(culture) : ((DateTime)value).ToString(format, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The times are shown only; text is never turned back into a time.
            throw new NotSupportedException();
        }
    }
}
