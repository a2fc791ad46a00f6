/*
 * Provides a Xamarin.Forms view that exposes a URI, a locale, date bounds, disabled dates and
 * weekdays, and time slots, all as string bindable properties. It also passes string data to
 * shared code through a single callback. RegisterAction stores that callback and InvokeAction
 * forwards data to it. Cleanup drops it, and calls are then ignored until a callback is registered
 * again.
 */
using System;
using Xamarin.Forms;

namespace QuavoDor

{
    public class HybridWebView : View
    {
        /// <summary>
        /// Every property is a string that defaults to null, so dates, lists and slots travel as
        /// text that the consumer must parse.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(propertyName: "Uri", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty LocaleProperty = BindableProperty.Create(propertyName: "Locale", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(propertyName: "MinDate", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(propertyName: "MaxDate", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty DisabledDatesProperty = BindableProperty.Create(propertyName: "DisabledDates", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty DisabledWeekDaysProperty = BindableProperty.Create(propertyName: "DisabledWeekDays", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public static readonly BindableProperty AvailableTimeSlotsProperty = BindableProperty.Create(propertyName: "AvailableTimeSlots", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        /// <summary>
        /// Each wrapper only reads or writes its BindableProperty, so bindings, styles and direct
        /// assignments all share one stored value.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public string Locale
        {
            get { return (string)GetValue(LocaleProperty); }
            set { SetValue(LocaleProperty, value); }
        }

        public string MinDate
        {
            get { return (string)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public string MaxDate
        {
            get { return (string)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        public string DisabledDates
        {
            get { return (string)GetValue(DisabledDatesProperty); }
            set { SetValue(DisabledDatesProperty, value); }
        }

        public string DisabledWeekDays
        {
            get { return (string)GetValue(DisabledWeekDaysProperty); }
            set { SetValue(DisabledWeekDaysProperty, value); }
        }

        public string AvailableTimeSlots
        {
            get { return (string)GetValue(AvailableTimeSlotsProperty); }
            set { SetValue(AvailableTimeSlotsProperty, value); }
        }

        /// <summary>
        /// Holds at most one callback; calling RegisterAction again replaces the previous callback
        /// rather than adding another.
        /// </summary>
        private Action<string> action;
        public void RegisterAction(Action<string> callback)
        {
            this.action = callback;
        }

        /// <summary>
        /// Clears the callback so later InvokeAction calls do nothing, and the view no longer holds
        /// a reference to the callback's target.
        /// </summary>
        public void Cleanup()
        {
            this.action = null;
        }

        public void InvokeAction(string data)
        {
            // Returns quietly when called before registration, after Cleanup, or with null data,
            // so callers need no checks of their own.
            if (this.action == null || data == null)
                return;

            this.action.Invoke(data);
        }
    }
}
