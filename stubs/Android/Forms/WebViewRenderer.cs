// Stands in for Xamarin.Forms.Platform.Android.WebViewRenderer: creates the native web view
// (JavaScript and DOM storage on), loads the element's Source (again when it changes) and reports
// page starts and ends as the element's Navigating / Navigated.
using System.ComponentModel;
using AWebView = Android.Webkit.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var webView = new AWebView(Forms.Context);
                    webView.Settings.JavaScriptEnabled = true;
                    webView.Settings.DomStorageEnabled = true;
                    webView.SetWebViewClient(new Client(this));
                    SetNativeControl(webView);
                }
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
                Load();
            }
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        void Load()
        {
            switch (Element?.Source)
            {
                case UrlWebViewSource url:
                    Control?.LoadUrl(url.Url);
                    break;
                case HtmlWebViewSource html:
                    Control?.LoadDataWithBaseURL(html.BaseUrl ?? "file:///android_asset/", html.Html, "text/html", "UTF-8", null);
                    break;
            }
        }

        sealed class Client : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer renderer;
            bool failed;

            public Client(WebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            /// <summary>
            /// Navigating is raised here only once a page has started loading, so cancelling stops
            /// a load already under way. Xamarin.Forms on Android also raises it from
            /// ShouldOverrideUrlLoading, before the request is made.
            /// </summary>
            public override void OnPageStarted(AWebView view, string url)
            {
                failed = false;
                if (renderer.Element is IWebViewController controller)
                {
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    controller.SendNavigating(args);
                    if (args.Cancel)
                    {
                        view.StopLoading();
                    }
                }
            }

            public override void OnReceivedError(AWebView view, string description, string failingUrl)
            {
                failed = true;
            }

            public override void OnPageFinished(AWebView view, string url)
            {
                var result = failed ? WebNavigationResult.Failure : WebNavigationResult.Success;
                (renderer.Element as IWebViewController)?.SendNavigated(
                    new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
            }
        }
    }
}
