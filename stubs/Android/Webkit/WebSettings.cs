// Stands in for android.webkit.WebSettings: the switches the renderers set. JavaScript is off
// until enabled, as on Android.
namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public int MinimumFontSize { get; set; } = 8;

        public bool UseWideViewPort { get; set; }
    }
}
