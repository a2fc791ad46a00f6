// Stands in for one control on the phone's display, as the user sees it.
using System.Collections.Generic;
using Xamarin.Forms;
using AWebView = Android.Webkit.WebView;

namespace QuavoDor.Phone
{
    public sealed class ScreenItem
    {
        internal ScreenItem(string kind, string name, string text, string detail = null)
        {
            Kind = kind;
            Name = name;
            Text = text;
            Detail = detail;
        }

        /// <summary>The number the user acts on it by; 0 when there is nothing to do with it.</summary>
        public int Number { get; internal set; }

        /// <summary>label, image, entry, editor, picker, switch, date, button, tap, item, loading, web page, web button, web field.</summary>
        public string Kind { get; }

        /// <summary>The control's x:Name, if it has one.</summary>
        public string Name { get; }

        /// <summary>What it shows: its text, value, selected item or picture name.</summary>
        public string Text { get; }

        /// <summary>Placeholder, picker title, date range, or "disabled".</summary>
        public string Detail { get; }

        /// <summary>A picker's or web list's items.</summary>
        public IReadOnlyList<string> Options { get; internal set; }

        internal bool Actionable { get; set; }

        internal Element Element { get; set; }

        internal ListView List { get; set; }

        internal int ListIndex { get; set; }

        internal Cell Cell { get; set; }

        internal AWebView WebView { get; set; }

        internal AWebView.PageControl WebControl { get; set; }

        public override string ToString()
        {
            var line = (Number > 0 ? "[" + Number + "]" : "   ").PadRight(5) + Kind;
            if (!string.IsNullOrEmpty(Name))
            {
                line += " " + Name;
            }
            var quoted = Kind == "entry" || Kind == "editor" || Kind == "web field";
            if (Text != null || quoted)
            {
                line += ": " + (quoted ? "\"" + Text + "\"" : Text);
            }
            if (!string.IsNullOrEmpty(Detail))
            {
                line += "  (" + Detail + ")";
            }
            if (Options != null)
            {
                line += "  {" + string.Join(" | ", Options) + "}";
            }
            return line;
        }
    }
}
