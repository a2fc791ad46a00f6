/*
 * Links an appointment number to the ID of a calendar event.
 */
namespace QuavoDor
{
    public class AppointmentReminder
    {
        public string AppointmentNumber { get; set; }
        public string EventID { get; set; }
    }
}
