// Stands in for java.util.TimeZone: the device's zone (the machine's local zone).
namespace Java.Util
{
    public class TimeZone : Java.Lang.Object
    {
        TimeZone(System.TimeZoneInfo zone)
        {
            Zone = zone;
        }

        public static TimeZone Default => new TimeZone(System.TimeZoneInfo.Local);

        internal System.TimeZoneInfo Zone { get; }
    }
}
