/*
 * Keeps an Entry's text within MaxLength by cutting any longer text back each time it changes.
 */
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// Cuts the entry's text to MaxLength characters as it is typed.
    /// </summary>
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // Null text is left alone. Setting Text raises TextChanged again, but the cut text is
            // no longer than MaxLength, so it stops there. If MaxLength is never set it stays 0,
            // and text "a" becomes Substring(0, 0), the empty string.
            if (e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
            {
                entry.Text = e.NewTextValue.Substring(0, MaxLength);
            }
        }
    }
}
