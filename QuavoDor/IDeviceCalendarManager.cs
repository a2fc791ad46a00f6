/*
 * Wraps the device calendar: adding and removing events, checking permission, and listing
 * calendars.
 */
using System.Collections.Generic;

namespace QuavoDor
{
	public interface IDeviceCalendarManager
	{
		void AddEvent(CalendarEvent calendarEvent);
		ApiResponse<bool> RemoveEvent(string eventID);
		void CheckPermission();
		List<DeviceCalendar> GetCalendars();
	}
}
