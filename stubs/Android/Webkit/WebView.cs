// Stands in for android.webkit.WebView on AngleSharp with AngleSharp.Js and AngleSharp.Css: loads
// pages (http(s) and file:///android_asset/), runs their scripts, evaluates script with a JSON
// answer as Android does, exposes the [Export] methods of added JavaScript interfaces to page
// script, and lets the phone read and work the page's buttons and fields. Page work runs one
// operation at a time off the main thread, DOM and script access on the page's JS event loop
// (Jint is not thread-safe); the client's callbacks come on the main thread.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Css;
using AngleSharp.Dom;
using AngleSharp.Dom.Events;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Dom.Events;
using AngleSharp.Html.Parser;
using AngleSharp.Io;
using AngleSharp.Js;
using AngleSharp.Scripting;
using Xamarin.Forms.Platform.Android.Headless;

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        // Layout answers a page's script may ask for; a headless DOM has no layout of its own.
        const string LayoutShim = "Element.prototype.getClientRects=function(){return [];};" +
            "Element.prototype.getBoundingClientRect=function(){return {top:0,left:0,right:0,bottom:0,width:0,height:0};};";

        const string ControlSelector = "button, input, select, textarea";
        const string TextSelector = "h1, h2, h3, h4, h5, h6, p";

        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly SemaphoreSlim oneAtATime = new SemaphoreSlim(1, 1);
        WebViewClient client;
        IBrowsingContext browsing;
        IDocument page;
        CancellationTokenSource loading = new CancellationTokenSource();

        public WebView(Android.Content.Context context)
            : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void LoadUrl(string url)
        {
            Load(url, null);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // The MIME type, encoding and history URL are ignored here; Android's web view uses
            // them to read the data and as the back-history entry.
            Load(baseUrl ?? "about:blank", data);
        }

        public void StopLoading()
        {
            loading.Cancel();
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            interfaces[interfaceName] = obj;
        }

        public void RemoveJavascriptInterface(string name)
        {
            interfaces.Remove(name);
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Run(async () =>
            {
                var result = "null";
                if (page != null && Settings.JavaScriptEnabled)
                {
                    var code = "(function(){try{var v=(0,eval)(" + JsonSerializer.Serialize(script) +
                        ");var s=JSON.stringify(v);return s===undefined?'null':s;}catch(e){return 'null';}})()";
                    await page.Then(d => result = Convert.ToString(d.ExecuteScript(code)) ?? "null");
                }
                MainLoop.Main.Post(() => resultCallback?.OnReceiveValue(new JsonText(result)));
            });
        }

        /// <summary>The headings, paragraphs, buttons and fields the page shows now, in document order.</summary>
        public IReadOnlyList<PageControl> ReadControls()
        {
            var shown = new List<PageControl>();
            Wait(Run(() => OnPage(d =>
            {
                var controls = Controls(d);
                foreach (var element in Visible(d.QuerySelectorAll(TextSelector + ", " + ControlSelector)))
                {
                    if (controls.Contains(element))
                    {
                        shown.Add(Describe(element, controls.IndexOf(element)));
                        continue;
                    }
                    // A heading's or paragraph's own text, without the controls and scripts inside it.
                    var text = string.Concat(element.ChildNodes.OfType<IText>().Select(t => t.Data)).Trim();
                    if (text.Length > 0)
                    {
                        shown.Add(new PageControl { Index = -1, IsText = true, Label = text });
                    }
                }
            })));
            return shown;
        }

        /// <summary>Clicks a button of the page, as a finger would.</summary>
        public void Click(PageControl control)
        {
            Wait(Run(async () =>
            {
                await OnPage(d => (Controls(d).ElementAtOrDefault(control.Index) as IHtmlElement)?.DoClick());
                await AfterUserAction();
            }));
        }

        /// <summary>Types into a field of the page (or picks an option of a list by its text).</summary>
        public void SetText(PageControl control, string text)
        {
            Wait(Run(async () =>
            {
                await OnPage(d =>
                {
                    var element = Controls(d).ElementAtOrDefault(control.Index);
                    if (element is IHtmlSelectElement select)
                    {
                        foreach (var option in select.Options)
                        {
                            option.IsSelected = option.Text.Trim() == text;
                        }
                    }
                    else if (element is IHtmlInputElement input)
                    {
                        input.Value = text;
                    }
                    else if (element is IHtmlTextAreaElement area)
                    {
                        area.Value = text;
                    }
                    element?.Dispatch(new Event("input", true, false));
                    element?.Dispatch(new Event("change", true, false));
                });
                await AfterUserAction();
            }));
        }

        public override void Dispose()
        {
            loading.Cancel();
            browsing?.Dispose();
            base.Dispose();
        }

        void Load(string url, string html)
        {
            loading.Cancel();
            var cancel = (loading = new CancellationTokenSource()).Token;
            Run(async () =>
            {
                if (cancel.IsCancellationRequested)
                {
                    return;
                }
                Url = url;
                MainLoop.Main.Post(() => client?.OnPageStarted(this, url));
                var context = NewBrowsingContext();
                IDocument document;
                try
                {
                    document = html == null
                        ? await context.OpenAsync(url, cancel)
                        : await context.OpenAsync(r => r.Content(html).Address(url), cancel);
                    if (Settings.JavaScriptEnabled)
                    {
                        await document.WaitUntilAvailable(cancel);
                    }
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    MainLoop.Main.Post(() =>
                    {
                        client?.OnReceivedError(this, e.Message, url);
                        client?.OnPageFinished(this, url);
                    });
                    return;
                }
                browsing?.Dispose();
                browsing = context;
                page = document;
                if (!cancel.IsCancellationRequested)
                {
                    // An HTTP status of 400 or more is reported through OnReceivedError here;
                    // Android reports HTTP errors through OnReceivedHttpError and does not call
                    // OnReceivedError for them.
                    var failed = (int)document.StatusCode >= 400;
                    MainLoop.Main.Post(() =>
                    {
                        if (failed)
                        {
                            client?.OnReceivedError(this, document.StatusCode.ToString(), url);
                        }
                        client?.OnPageFinished(this, url);
                    });
                }
            });
        }

        IBrowsingContext NewBrowsingContext()
        {
            // Media queries see a fixed 360 by 640 viewport with 16-pixel text here, whatever the
            // view's size; Android sizes the viewport from the view itself.
            var config = AngleSharp.Configuration.Default
                .With(new AssetRequester())
                .With(new DefaultHttpRequester())
                .WithDefaultLoader(new LoaderOptions { IsResourceLoadingEnabled = true })
                .WithCss()
                .With(new DefaultRenderDevice { DeviceWidth = 360, DeviceHeight = 640, ViewPortWidth = 360, ViewPortHeight = 640, FontSize = 16 });
            if (!Settings.JavaScriptEnabled)
            {
                return BrowsingContext.New(config);
            }
            var context = BrowsingContext.New(config.WithJs().WithEventLoop());
            var scripting = context.GetService<JsScriptingService>();
            foreach (var named in interfaces)
            {
                scripting.External[named.Key] = Exported(named.Value);
            }
            context.GetService<IHtmlParser>().Parsing += (sender, e) =>
                scripting.GetOrCreateJint(((HtmlParseEvent)e).Document).Execute(LayoutShim);
            return context;
        }

        // The methods page script may call: those marked [JavascriptInterface], by their [Export] name.
        static object Exported(Java.Lang.Object target)
        {
            IDictionary<string, object> methods = new ExpandoObject();
            foreach (var method in target.GetType().GetMethods())
            {
                var export = method.GetCustomAttribute<Java.Interop.ExportAttribute>();
                if (export != null && method.GetCustomAttribute<JavascriptInterfaceAttribute>() != null)
                {
                    var signature = method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray();
                    methods[export.Name] = method.CreateDelegate(Expression.GetDelegateType(signature), target);
                }
            }
            return methods;
        }

        // After a click or typing: let the page's handlers settle, and follow a navigation they started.
        async Task AfterUserAction()
        {
            if (Settings.JavaScriptEnabled)
            {
                await page.WhenStable();
            }
            var active = browsing?.Active;
            if (active != null && active != page)
            {
                page = Settings.JavaScriptEnabled ? await active.WaitUntilAvailable() : active;
                Url = page.Url;
                var url = Url;
                // Android asks the client's ShouldOverrideUrlLoading before a navigation the page
                // starts and reports the start as it commits; here nothing is asked, and start and
                // finish are posted together once the new page is ready.
                MainLoop.Main.Post(() =>
                {
                    client?.OnPageStarted(this, url);
                    client?.OnPageFinished(this, url);
                });
            }
        }

        Task OnPage(Action<IDocument> action)
        {
            if (page == null)
            {
                return Task.CompletedTask;
            }
            if (!Settings.JavaScriptEnabled)
            {
                action(page);
                return Task.CompletedTask;
            }
            return page.Then(action);
        }

        static List<IElement> Controls(IDocument document)
        {
            return Visible(document.QuerySelectorAll(ControlSelector)).ToList();
        }

        static IEnumerable<IElement> Visible(IEnumerable<IElement> elements)
        {
            return elements
                .Where(e => !(e is IHtmlInputElement i && i.Type == "hidden"))
                .Where(e => !e.GetAncestors().OfType<IElement>().Prepend(e).Any(Hidden));
        }

        static bool Hidden(IElement element)
        {
            var style = (element.GetAttribute("style") ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            return element.HasAttribute("hidden") || style.Contains("display:none") || style.Contains("visibility:hidden");
        }

        static PageControl Describe(IElement element, int index)
        {
            var input = element as IHtmlInputElement;
            var isButton = element is IHtmlButtonElement || (input != null && (input.Type == "button" || input.Type == "submit" || input.Type == "reset"));
            var select = element as IHtmlSelectElement;
            return new PageControl
            {
                Index = index,
                IsButton = isButton,
                Label = isButton
                    ? (input?.Value ?? element.TextContent).Trim()
                    : element.GetAttribute("placeholder") ?? element.GetAttribute("name") ?? element.Id ?? element.LocalName,
                Value = isButton ? null : select != null ? select.SelectedOptions.FirstOrDefault()?.Text.Trim() ?? string.Empty
                    : input?.Value ?? (element as IHtmlTextAreaElement)?.Value,
                Options = select?.Options.Select(o => o.Text.Trim()).ToList(),
                Enabled = !element.HasAttribute("disabled"),
            };
        }

        Task Run(Func<Task> work)
        {
            var busy = MainLoop.Main.Busy();
            return Task.Run(async () =>
            {
                await oneAtATime.WaitAsync();
                try
                {
                    await work();
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    Console.Error.WriteLine("[web view] " + e.GetType().Name + ": " + e.Message);
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    oneAtATime.Release();
                    busy.Dispose();
                }
            });
        }

        static void Wait(Task task)
        {
            if (!task.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The web page did not answer.");
            }
        }

        /// <summary>A text, button or field of the shown page, as the phone lists it.</summary>
        public sealed class PageControl
        {
            public int Index { get; set; }

            public bool IsText { get; set; }

            public bool IsButton { get; set; }

            public string Label { get; set; }

            public string Value { get; set; }

            public IReadOnlyList<string> Options { get; set; }

            public bool Enabled { get; set; }
        }

        // The result of an evaluation as Android hands it over: a Java string holding JSON text.
        sealed class JsonText : Java.Lang.Object
        {
            readonly string text;

            public JsonText(string text)
            {
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
