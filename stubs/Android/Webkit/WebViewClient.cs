// Stands in for android.webkit.WebViewClient: told on the main thread when a page starts and
// finishes loading (the Forms web view renderer turns these into Navigating/Navigated).
namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, string description, string failingUrl)
        {
        }
    }
}
