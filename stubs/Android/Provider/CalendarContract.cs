// Stands in for android.provider.CalendarContract (Mono.Android binding): the calendar provider's
// content URIs and column names used by DeviceCalendarManager and the phone's calendar view.
namespace Android.Provider
{
    public static class CalendarContract
    {
        const string Root = "content://com.android.calendar/";

        public static class Calendars
        {
            public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse(Root + "calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
            }
        }

        public static class CalendarColumns
        {
            public const string AccountName = "account_name";
        }

        public static class Events
        {
            public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse(Root + "events");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string Description = "description";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
                public const string EventTimezone = "eventTimezone";
                public const string EventEndTimezone = "eventEndTimezone";
            }
        }

        public static class Reminders
        {
            public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse(Root + "reminders");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string EventId = "event_id";
                public const string Method = "method";
                public const string Minutes = "minutes";
            }
        }
    }
}
