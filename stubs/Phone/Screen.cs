// Stands in for the phone's display: what the user sees of the app, read from the page on top
// (its title and every visible control in order, a number on each one the user can act on, the
// buttons and fields of a web page shown in a web view) and the dialogs waiting for an answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.Headless;
using AWebView = Android.Webkit.WebView;

namespace QuavoDor.Phone
{
    /// <summary>
    /// Read takes a snapshot on the main loop by walking the top page's logical tree, skipping
    /// invisible elements and describing each control. It does not descend into web views, list
    /// views or pages other than content pages; each list cell becomes one item whose texts are
    /// joined by " | ". The controls of a web page are read afterwards, off the main loop, and
    /// placed right after their web view. Only actionable items get numbers, counted from 1 in
    /// screen order. Find tries the number first, then x:Name, then trimmed text ignoring case, and
    /// throws when nothing matches. ToString prints the title with its modal and back marks, one
    /// line per item, then the waiting dialogs.
    /// </summary>
    public sealed class Screen
    {
        Screen(Page page, IReadOnlyList<ScreenItem> items, IReadOnlyList<PendingAlert> alerts, bool isModal, bool canGoBack)
        {
            Page = page;
            Title = page?.Title;
            Items = items;
            Alerts = alerts;
            IsModal = isModal;
            CanGoBack = canGoBack;
        }

        /// <summary>The page on top.</summary>
        public Page Page { get; }

        public string Title { get; }

        /// <summary>The visible controls in order.</summary>
        public IReadOnlyList<ScreenItem> Items { get; }

        /// <summary>Dialogs waiting for an answer, the one on top last.</summary>
        public IReadOnlyList<PendingAlert> Alerts { get; }

        public bool IsModal { get; }

        public bool CanGoBack { get; }

        /// <summary>Reads what the phone shows now.</summary>
        public static Screen Read()
        {
            var platform = HeadlessPlatform.Current;
            if (platform == null)
            {
                return new Screen(null, new ScreenItem[0], new PendingAlert[0], false, false);
            }
            var screen = MainLoop.Main.Invoke(() =>
            {
                var shown = platform.ShownPages;
                var page = shown.LastOrDefault();
                var items = new List<ScreenItem>();
                if (page != null)
                {
                    Walk(page, items, platform);
                }
                var isModal = page != null && platform.Application.MainPage.Navigation.ModalStack.Count > 0;
                var canGoBack = shown.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1);
                return new Screen(page, items, platform.Alerts, isModal, canGoBack);
            });
            // Web pages are read off the main thread: their script runs on its own loop.
            var all = new List<ScreenItem>();
            foreach (var item in screen.Items)
            {
                if (item.WebView == null)
                {
                    all.Add(item);
                    continue;
                }
                all.Add(item);
                all.AddRange(item.WebView.ReadControls().Select(c => new ScreenItem(
                    c.IsText ? "web text" : c.IsButton ? "web button" : "web field", null, c.IsText || c.IsButton ? c.Label : c.Value, c.IsText || c.IsButton ? null : c.Label)
                {
                    Actionable = !c.IsText && c.Enabled, Options = c.Options, WebView = item.WebView, WebControl = c,
                }));
            }
            var number = 0;
            foreach (var item in all.Where(i => i.Actionable))
            {
                item.Number = ++number;
            }
            return new Screen(screen.Page, all, screen.Alerts, screen.IsModal, screen.CanGoBack);
        }

        /// <summary>The control with this number, x:Name or shown text (case ignored).</summary>
        public ScreenItem Find(string target)
        {
            var acting = Items.Where(i => i.Number > 0).ToList();
            var found = acting.FirstOrDefault(i => i.Number.ToString(CultureInfo.InvariantCulture) == target)
                ?? acting.FirstOrDefault(i => string.Equals(i.Name, target, StringComparison.OrdinalIgnoreCase))
                ?? acting.FirstOrDefault(i => string.Equals(i.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase));
            return found ?? throw new ArgumentException("Nothing on the screen is called \"" + target + "\".");
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.Append("=== ").Append(Title ?? "(no page)").Append(" ===");
            if (IsModal)
            {
                text.Append("  (over the app)");
            }
            if (CanGoBack)
            {
                text.Append("  [back]");
            }
            text.AppendLine();
            foreach (var item in Items)
            {
                text.AppendLine(item.ToString());
            }
            foreach (var alert in Alerts)
            {
                text.Append(alert.IsActionSheet ? "*** sheet: " : "*** alert: ").Append(alert.Title);
                if (!string.IsNullOrEmpty(alert.Message))
                {
                    text.Append(" - ").Append(alert.Message);
                }
                text.Append("  [").Append(string.Join("] [", alert.Buttons)).AppendLine("]");
            }
            return text.ToString();
        }

        static void Walk(Element element, List<ScreenItem> items, HeadlessPlatform platform)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var item = Describe(element);
            var web = element is VisualElement shown ? platform.GetRenderer(shown)?.View as AWebView : null;
            if (web != null)
            {
                item = item ?? new ScreenItem("web page", element.StyleId, web.Url);
                item.WebView = web;
            }
            if (item != null)
            {
                var view = element as View;
                item.Actionable |= view != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                item.Element = element;
                items.Add(item);
            }
            switch (element)
            {
                case View _ when web != null:
                    return;
                case ListView list:
                    items.AddRange(ListItems(list));
                    return;
                case Page page when !(page is ContentPage):
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, items, platform);
            }
        }

        static ScreenItem Describe(Element element)
        {
            var name = element.StyleId;
            switch (element)
            {
                case Label label:
                    return new ScreenItem("label", name, label.FormattedText?.ToString() ?? label.Text);
                case Entry entry:
                    return new ScreenItem("entry", name, entry.Text, entry.Placeholder) { Actionable = entry.IsEnabled };
                case Editor editor:
                    return new ScreenItem("editor", name, editor.Text, editor.Placeholder) { Actionable = editor.IsEnabled };
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    return new ScreenItem("picker", name, selected, picker.Title) { Actionable = picker.IsEnabled, Options = picker.Items.ToList() };
                case Switch toggle:
                    return new ScreenItem("switch", name, toggle.IsToggled ? "on" : "off") { Actionable = toggle.IsEnabled };
                case DatePicker date:
                    return new ScreenItem("date", name, date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        date.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " .. " + date.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                    { Actionable = date.IsEnabled };
                case Button button:
                    return new ScreenItem("button", name, button.Text, button.IsEnabled ? null : "disabled") { Actionable = button.IsEnabled };
                case Image image:
                    return new ScreenItem("image", name, ImageName(image.Source));
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? new ScreenItem("loading", name, "...") : null;
                case WebView web:
                    return new ScreenItem("web page", name, (web.Source as UrlWebViewSource)?.Url);
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return new ScreenItem("tap", name, null);
                default:
                    return null;
            }
        }

        static IEnumerable<ScreenItem> ListItems(ListView list)
        {
            var cells = (IReadOnlyList<Cell>)((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var index = 0; index < cells.Count; index++)
            {
                var cell = cells[index];
                var texts = new List<ScreenItem>();
                switch (cell)
                {
                    case TextCell textCell:
                        texts.Add(new ScreenItem("label", null, textCell.Text));
                        texts.Add(new ScreenItem("label", null, textCell.Detail));
                        break;
                    case ViewCell viewCell when viewCell.View != null:
                        CollectTexts(viewCell.View, texts);
                        break;
                }
                var text = string.Join(" | ", texts.Select(t => t.Text).Where(t => !string.IsNullOrWhiteSpace(t)));
                yield return new ScreenItem("item", list.StyleId, text) { Actionable = true, List = list, ListIndex = index, Cell = cell };
            }
        }

        static void CollectTexts(Element element, List<ScreenItem> texts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var item = Describe(element);
            if (item?.Text != null && item.Kind != "loading")
            {
                texts.Add(item);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                CollectTexts(child, texts);
            }
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case null:
                    return null;
                default:
                    return "(picture)";
            }
        }
    }
}
