// Stands in for the Mono.Android enum of CalendarContract.Reminders.METHOD_* values.
namespace Android.Provider
{
    public enum RemindersMethod
    {
        Default = 0,
        Alert = 1,
        Email = 2,
    }
}
