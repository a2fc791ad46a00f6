/*
 * Describes an event for a device calendar, tied to an appointment number. It holds start and end
 * times, their time zones and a reminder lead time in minutes.
 */
using System;

namespace QuavoDor
{
    public class CalendarEvent
    {
        public string CalendarId { get; set; }
        public string AppointmentNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Timezone { get; set; }
        public string EndTimezone { get; set; }
        public int RemindMeInMinutes { get; set; }
    }
}
