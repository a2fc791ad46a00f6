/*
 * Shows a score as text in a single label, rebuilt whenever Max or Value changes through their
 * shared property callback.
 */
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// Read-only display of a score out of Max, such as "3.5 / 5".
    /// </summary>
    public class Rating : ContentView
    {
        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(int), typeof(Rating), 5, propertyChanged: OnScoreChanged);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(Rating), 0d, propertyChanged: OnScoreChanged);

        readonly Label _label = new Label();

        public Rating()
        {
            Content = _label;
            // Called once here because the property callbacks run only on changes, so the defaults
            // 0 and 5 would otherwise never be shown.
            ShowScore();
        }

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        static void OnScoreChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Rating)bindable).ShowScore();
        }

        void ShowScore()
        {
            // The 0.# format rounds to at most one decimal and drops a zero one. Value 3.46 with
            // Max 5 shows "3.5 / 5", and 4.0 shows "4 / 5". The decimal mark follows the current
            // culture.
            _label.Text = string.Format("{0:0.#} / {1}", Value, Max);
        }
    }
}
