// Stands in for the phone the app runs on: it is provisioned with the server addresses, starts
// the app as Android does (MainActivity: OnCreate, OnStart) and lets a user (or a test) read the
// screen and act on it: type, pick, toggle, set a date, tap, answer a dialog, press back. Each
// act happens on the main thread, then the phone waits until the app is idle.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Provider;
using QuavoDor.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.Headless;

namespace QuavoDor.Phone
{
    public sealed class Handset
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(60);

        Handset(MainActivity activity)
        {
            Activity = activity;
        }

        public MainActivity Activity { get; }

        /// <summary>What the phone itself reports (downloads), taken by whoever prints them.</summary>
        public ConcurrentQueue<string> Notices { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Provisions the app's server settings when they are empty, then starts the app and waits
        /// until it is idle. Opened documents are saved in downloadsFolder.
        /// </summary>
        public static Handset Start(string apiUrl, string calendarUrl, string downloadsFolder)
        {
            if (string.IsNullOrEmpty(Helpers.Settings.BaseUrl))
            {
                Helpers.Settings.BaseUrl = apiUrl;
            }
            if (string.IsNullOrEmpty(Helpers.Settings.BaseCalendarUrl))
            {
                Helpers.Settings.BaseCalendarUrl = calendarUrl;
            }
            var downloads = new Downloads(downloadsFolder);
            HeadlessPlatform.OpenUri = downloads.Open;
            var handset = new Handset(ActivityLauncher.Launch<MainActivity>());
            downloads.Saved += handset.Notices.Enqueue;
            handset.WaitIdle();
            return handset;
        }

        public Screen Screen()
        {
            return Phone.Screen.Read();
        }

        /// <summary>Waits until the app is idle; false if it was still busy after a minute.</summary>
        public bool WaitIdle()
        {
            return MainLoop.Main.RunUntilIdle(IdleTimeout);
        }

        /// <summary>Types text into an entry, editor or web page field (replacing what was there).</summary>
        public void Type(string target, string text)
        {
            var item = Control(target);
            switch (item.Element)
            {
                case InputView input:
                    OnMain(() => ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text));
                    break;
                case null when item.WebControl != null && !item.WebControl.IsButton:
                    item.WebView.SetText(item.WebControl, text);
                    WaitIdle();
                    break;
                default:
                    throw new ArgumentException(target + " takes no typing.");
            }
        }

        /// <summary>Picks an item of a picker (or web page list) by its text or its 1-based place.</summary>
        public void Pick(string target, string choice)
        {
            var item = Control(target);
            var options = item.Options ?? throw new ArgumentException(target + " has nothing to pick.");
            var index = options.ToList().FindIndex(o => string.Equals(o, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && int.TryParse(choice, out var place) && place >= 1 && place <= options.Count)
            {
                index = place - 1;
            }
            if (index < 0)
            {
                throw new ArgumentException(target + " has no item \"" + choice + "\".");
            }
            if (item.Element is Picker picker)
            {
                OnMain(() => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index));
            }
            else
            {
                item.WebView.SetText(item.WebControl, options[index]);
                WaitIdle();
            }
        }

        public void Toggle(string target)
        {
            var toggle = Control(target).Element as Switch ?? throw new ArgumentException(target + " is no switch.");
            OnMain(() => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled));
        }

        /// <summary>Sets a date picker to a date (yyyy-MM-dd) within its range, as the date dialog allows.</summary>
        public void Date(string target, string date)
        {
            var picker = Control(target).Element as DatePicker ?? throw new ArgumentException(target + " is no date picker.");
            var day = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (day < picker.MinimumDate.Date || day > picker.MaximumDate.Date)
            {
                throw new ArgumentException("The date dialog offers only " + picker.MinimumDate.ToString("yyyy-MM-dd") + " to " + picker.MaximumDate.ToString("yyyy-MM-dd") + ".");
            }
            OnMain(() => ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, day));
        }

        /// <summary>Taps a button, a list item, anything with a tap gesture, or a web page button.</summary>
        public void Tap(string target)
        {
            var item = Control(target);
            if (item.WebControl != null)
            {
                item.WebView.Click(item.WebControl);
                WaitIdle();
                return;
            }
            OnMain(() =>
            {
                if (item.List != null)
                {
                    item.List.NotifyRowTapped(item.ListIndex, item.Cell);
                }
                else if (item.Element is Button button)
                {
                    ((IButtonController)button).SendClicked();
                }
                else if (item.Element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList())
                    {
                        tap.SendTapped(view);
                    }
                }
                else
                {
                    throw new ArgumentException(target + " does nothing when tapped.");
                }
            });
        }

        /// <summary>Answers the dialog on top: "accept", "cancel", a button's text or its 1-based place.</summary>
        public void Answer(string button)
        {
            var alert = HeadlessPlatform.Current.Alerts.LastOrDefault() ?? throw new InvalidOperationException("No dialog is waiting.");
            string text;
            if (string.Equals(button, "accept", StringComparison.OrdinalIgnoreCase) && alert.Accept != null)
            {
                text = alert.Accept;
            }
            else if (string.Equals(button, "cancel", StringComparison.OrdinalIgnoreCase) && alert.Cancel != null)
            {
                text = alert.Cancel;
            }
            else
            {
                text = alert.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase))
                    ?? (int.TryParse(button, out var place) && place >= 1 && place <= alert.Buttons.Count ? alert.Buttons[place - 1] : null);
            }
            if (text == null)
            {
                throw new ArgumentException("The dialog has no button \"" + button + "\"; its buttons: [" + string.Join("] [", alert.Buttons) + "]");
            }
            alert.Press(text);
            WaitIdle();
        }

        /// <summary>
        /// Presses the phone's back button: it cancels a waiting dialog, else goes to the app;
        /// false when it closed the app.
        /// </summary>
        public bool Back()
        {
            var alert = HeadlessPlatform.Current.Alerts.LastOrDefault();
            if (alert != null)
            {
                if (alert.Cancel != null)
                {
                    alert.Press(alert.Cancel);
                    WaitIdle();
                }
                return true;
            }
            OnMain(Activity.OnBackPressed);
            return !Activity.IsFinishing;
        }

        /// <summary>The phone calendar's events and their reminders, as text.</summary>
        public string Calendar()
        {
            var text = new StringBuilder();
            var events = Activity.ContentResolver.Query(CalendarContract.Events.ContentUri,
                new[] { "_id", "calendar_id", "title", "description", "dtstart", "dtend", "eventTimezone" }, null, null, "_id ASC");
            for (var more = events.MoveToFirst(); more; more = events.MoveToNext())
            {
                var id = events.GetString(0);
                text.AppendLine("event " + id + " (calendar " + events.GetString(1) + "): " + events.GetString(2) + " - " + events.GetString(3));
                text.AppendLine("      " + Time(events.GetString(4)) + " to " + Time(events.GetString(5)) + " (zone " + events.GetString(6) + ")");
                var reminders = Activity.ContentResolver.Query(CalendarContract.Reminders.ContentUri,
                    new[] { "minutes", "method" }, "event_id = ?", new[] { id }, null);
                for (var reminder = reminders.MoveToFirst(); reminder; reminder = reminders.MoveToNext())
                {
                    text.AppendLine("      reminder " + reminders.GetString(0) + " minutes before (method " + reminders.GetString(1) + ")");
                }
            }
            return text.Length == 0 ? "(no events)" + Environment.NewLine : text.ToString();
        }

        static string Time(string epochMilliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(epochMilliseconds, CultureInfo.InvariantCulture)).ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        // A control of the page; while a dialog waits, the page under it takes no touch.
        ScreenItem Control(string target)
        {
            var screen = Screen();
            if (screen.Alerts.Count > 0)
            {
                throw new InvalidOperationException("A dialog is waiting: answer it first.");
            }
            return screen.Find(target);
        }

        void OnMain(Action act)
        {
            MainLoop.Main.Invoke(act);
            WaitIdle();
        }
    }
}
