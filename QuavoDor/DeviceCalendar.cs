/*
 * Identifies a device calendar by ID, display name and owning account.
 */
namespace QuavoDor
{
    public class DeviceCalendar
    {
        public string Id { get; set; }
        public string CalendarDisplayName { get; set; }
        public string AccountName { get; set; }
    }
}
