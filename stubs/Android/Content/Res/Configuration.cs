// Stands in for android.content.res.Configuration: the device locale, taken from the current
// culture (the phone's language setting).
using System.Globalization;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; } = new Java.Util.Locale(CultureInfo.CurrentCulture);
    }
}
