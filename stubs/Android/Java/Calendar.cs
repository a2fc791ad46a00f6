// Stands in for java.util.Calendar: fields in one zone, set leniently (out-of-range values roll
// over, as Java's lenient calendar does), turned into epoch milliseconds on demand.
using System;

namespace Java.Util
{
    public class Calendar : Java.Lang.Object
    {
        readonly TimeZone zone;
        readonly int[] fields = new int[15];

        Calendar(TimeZone zone)
        {
            this.zone = zone;
            var now = System.TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, zone.Zone);
            fields[(int)CalendarField.Year] = now.Year;
            fields[(int)CalendarField.Month] = now.Month - 1;
            fields[(int)CalendarField.DayOfMonth] = now.Day;
            fields[(int)CalendarField.HourOfDay] = now.Hour;
            fields[(int)CalendarField.Minute] = now.Minute;
            fields[(int)CalendarField.Second] = now.Second;
            fields[(int)CalendarField.Millisecond] = now.Millisecond;
        }

        public static Calendar GetInstance(TimeZone zone)
        {
            return new Calendar(zone);
        }

        public void Set(CalendarField field, int value)
        {
            fields[(int)field] = value;
        }

        /// <summary>
        /// Only the year, month, day of month, hour of day, minute, second and millisecond count
        /// here; Java's calendar also uses fields such as HOUR and AM_PM when they are set.
        /// </summary>
        public long TimeInMillis
        {
            get
            {
                var local = new DateTime(fields[(int)CalendarField.Year], 1, 1)
                    .AddMonths(fields[(int)CalendarField.Month])
                    .AddDays(fields[(int)CalendarField.DayOfMonth] - 1)
                    .AddHours(fields[(int)CalendarField.HourOfDay])
                    .AddMinutes(fields[(int)CalendarField.Minute])
                    .AddSeconds(fields[(int)CalendarField.Second])
                    .AddMilliseconds(fields[(int)CalendarField.Millisecond]);
                var offset = zone.Zone.GetUtcOffset(local);
                return new DateTimeOffset(local, offset).ToUnixTimeMilliseconds();
            }
        }
    }
}
