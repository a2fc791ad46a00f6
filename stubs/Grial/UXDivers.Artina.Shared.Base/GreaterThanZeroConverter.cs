// Stand-in for the Grial UI kit's GreaterThanZeroConverter: true for a number above zero.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    public class GreaterThanZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
