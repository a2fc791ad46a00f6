/*
 * Extends the standard Forms WebView renderer so that a JavaScriptWebViewer gets an
 * EvaluateJavascript delegate bound to this renderer's native control. The delegate is cleared
 * from the old element when elements change. JavascriptCallback adapts Android's IValueCallback to
 * a .NET Action<string>. SetupControl turns on DOM storage and JavaScript once a control and a new
 * element both exist.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Android.Webkit.WebView;
[assembly: ExportRenderer(typeof(QuavoDor.JavaScriptWebViewer), typeof(QuavoDor.Droid.JavaScriptWebViewRenderer))]

namespace QuavoDor.Droid
{
    public class JavaScriptWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement is JavaScriptWebViewer oldWebView)
            {
                oldWebView.EvaluateJavascript = null;
            }

            if (e.NewElement is JavaScriptWebViewer webView)
            {
                // Lets shared code await script results: the script runs on the UI thread and the
                // awaiting side blocks a pool thread until the callback fires. If Control is null,
                // as after the renderer is torn down, the wait ends at once with no result.
                webView.EvaluateJavascript = async (js) =>
                {
                    using var reset = new ManualResetEvent(false);
                    var response = "";

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Control == null)
                            reset.Set();
                        else
                            Control.EvaluateJavascript(
                      js, new JavascriptCallback(r =>
                      {
                          response = r;
                          reset.Set();
                      }));
                    });

                    await Task.Run(() => { reset.WaitOne(); });
                    // Android returns the script result as JSON text, so a script yielding null or
                    // undefined produces the string "null", which becomes empty here. A string
                    // result comes back quoted: returning abc gives "abc" with the quotes.
                    if (response == "null")
                        response = string.Empty;
                    return response;
                };
            }

            // Settings are applied only when a native control exists to receive them.
            if (Control != null && e.NewElement != null)
                SetupControl();
        }

        void SetupControl()
        {
            Control.Settings.DomStorageEnabled = true;
            Control.Settings.JavaScriptEnabled = true;
            Control.Settings.MinimumFontSize = 0;
            // Wide viewport is enabled only on versions before Lollipop.
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Lollipop)
                Control.Settings.UseWideViewPort = true;
        }


    }

    internal class JavascriptCallback : Java.Lang.Object, IValueCallback
    {
        private Action<string> _callback;

        public JavascriptCallback(Action<string> callback)
        {
            _callback = callback;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            // Convert.ToString turns a null value into an empty string, so the callback always
            // receives non-null text.
            _callback?.Invoke(Convert.ToString(value));
        }

    
    }
}
