/*
 * Converts for bindings between int? and text. Convert gives the number's digits or an empty
 * string, and ConvertBack parses the text back into a number.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace QuavoDor
{
    public class NullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed int, including null, yields an empty string.
            var nullableInt = value as int?;

            var text = string.Empty;
            if (nullableInt.HasValue)
            {
                text = nullableInt.Value.ToString();
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            int number;
            int? nullableInt = null;
            // Empty, non-numeric or out-of-range text such as "abc" or "99999999999" fails
            // TryParse, and null is returned instead of an exception.
            if (int.TryParse(text, out number))
            {
                nullableInt = number;
            }

            return nullableInt;
        }
    }
}
