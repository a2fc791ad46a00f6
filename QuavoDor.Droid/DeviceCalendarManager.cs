/*
 * Exposes the device calendar to shared code through the Xamarin.Forms DependencyService, reading
 * and writing rows of the Android calendar content provider. AddEvent inserts an event row and
 * then a reminder row tied to the new event id, and appends the appointment number and event id
 * pair to a JSON list kept in app settings. RemoveEvent deletes an event row by id and reports the
 * outcome in an ApiResponse, while GetCalendars lists visible calendars, preferring primary ones.
 * Every operation is gated on the write-calendar permission and writes nothing when it is missing,
 * so CheckPermission, which asks for both read and write access, has to have been granted first.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Provider;
using Java.Util;
using Newtonsoft.Json;
using QuavoDor.Helpers;
using Xamarin.Forms;
[assembly: Dependency(typeof(QuavoDor.Droid.DeviceCalendarManager))]

namespace QuavoDor.Droid
{
    public class DeviceCalendarManager : IDeviceCalendarManager
    {
        /// <summary>
        /// Parameterless constructor so DependencyService can create the instance.
        /// </summary>
        public DeviceCalendarManager()
        {
        }

        /// <summary>
        /// Returns without writing anything when write permission is missing. The start and end
        /// times become epoch milliseconds through GetDateTimeMS in the device's default time zone,
        /// and the row also stores the event's own start and end timezone fields.
        /// </summary>
        public void AddEvent(CalendarEvent calendarEvent)
        {
            var resolver = Forms.Context.ContentResolver;
            if (CheckCalendarPermission())
            {
                try
                {
                    var eventStartDate = calendarEvent.StartDate;
                    var eventEndDate = calendarEvent.EndDate;

                    #region insert event
                    ContentValues eventValues = new ContentValues();
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.CalendarId, calendarEvent.CalendarId);
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.Title, calendarEvent.Title);
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.Description, calendarEvent.Description);
                  
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtstart, GetDateTimeMS(eventStartDate.Year, eventStartDate.Month, eventStartDate.Day, eventStartDate.Hour, eventStartDate.Minute));
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtend, GetDateTimeMS(eventEndDate.Year, eventEndDate.Month, eventEndDate.Day, eventEndDate.Hour, eventEndDate.Minute));
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.EventTimezone, calendarEvent.Timezone);
                    eventValues.Put(CalendarContract.Events.InterfaceConsts.EventEndTimezone, calendarEvent.EndTimezone);

                    var eventUri = resolver.Insert(CalendarContract.Events.ContentUri, eventValues);
                    // Insert returns the URI of the new row, whose last path segment is its id: a
                    // URI ending in /events/42 gives 42. That id links the reminder row and the
                    // settings entry to this event.
                    var eventId = long.Parse(eventUri.LastPathSegment);
                    #endregion

                    #region Insert Reminder

                    ContentValues reminderValues = new ContentValues();
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.EventId, eventId);
                    // The Alert method asks the calendar to show an on-device alert
                    // RemindMeInMinutes before the event starts.
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.Method, (int)RemindersMethod.Alert);
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.Minutes, calendarEvent.RemindMeInMinutes);
                    resolver.Insert(CalendarContract.Reminders.ContentUri, reminderValues);

                    #endregion

                    // Storing the pair lets the calendar event id be looked up later by
                    // appointment number, for example to pass to RemoveEvent.
                    AppointmentReminder appointmentReminder = new AppointmentReminder() { AppointmentNumber=calendarEvent.AppointmentNumber,EventID=eventId.ToString()};
                    SaveEventToSettings(appointmentReminder);
                }
                catch (Exception e)
                {
                    throw e;

                }
            }
        }

        /// <summary>
        /// IsSuccess ends up true only when at least one row was deleted. Zero matching rows gives
        /// a not-found message, and an exception gives its message. Without permission, IsSuccess
        /// is left as the constructor set it and a permission-denied message is filled in.
        /// </summary>
        public ApiResponse<bool> RemoveEvent(string eventID)
        {
           
            var resolver = Forms.Context.ContentResolver;
            ApiResponse<bool> apiResponse = new ApiResponse<bool>();
            if (CheckCalendarPermission())
            {
                try
                {

                    //delete event
                    string[] selArgs = new[] { eventID };
                    // The id goes in as a selection argument bound to the ? placeholder, not
                    // spliced into the clause. Delete returns the number of rows removed.
                    var eventDeleted = resolver.Delete(CalendarContract.Events.ContentUri, "_id =? ", selArgs);
                    if (eventDeleted == 0)
                    {

                        apiResponse.IsSuccess = false;
                        apiResponse.ErrorMessage = "There are no events found to delete.";
                        return apiResponse;
                    }
                    apiResponse.IsSuccess = true;
                }
                catch (Exception e)
                {
                    apiResponse.IsSuccess = false;
                    apiResponse.ErrorMessage = e.Message;

                }

            }
            else
            {
                apiResponse.ErrorMessage = "Permission Denied to the calendar";
            }

            return apiResponse;

        }

        /// <summary>
        /// Returns an empty list when permission is missing or when no calendar matches either
        /// query.
        /// </summary>
        public List<DeviceCalendar> GetCalendars()
        {
            var context = Forms.Context;
            List<DeviceCalendar> calendarList = new List<DeviceCalendar>();
            var contentUri = CalendarContract.Calendars.ContentUri;
            if (CheckCalendarPermission())
            {
                string[] calProjection =
               {
                CalendarContract.Calendars.InterfaceConsts.Id,                // 0
                CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName // 1
                                       ,CalendarContract.CalendarColumns.AccountName
                                        };

                var resolver = context.ContentResolver;
                // Visible primary calendars are tried first. If there are none, the cursor is
                // closed and the query is repeated for every visible calendar, so a device whose
                // only visible calendar is not primary still gets it back.
                ICursor calCursor = resolver.Query(contentUri, calProjection, "visible = 1 AND isPrimary = 1", null, "_id ASC");
                if (calCursor.Count <= 0)
                {
                    calCursor.Close();
                    calCursor = resolver.Query(contentUri, calProjection, "visible = 1", null, "_id ASC");
                }
                if (calCursor.MoveToFirst())
                {
                    string calName;
                    string calId;
                    string accountName;

                    // Column positions are resolved once by name from the projection before the
                    // loop reads each row.
                    int calIdCol = calCursor.GetColumnIndex(calProjection[0]);
                    int calNameCol = calCursor.GetColumnIndex(calProjection[1]);
                    int accNameCol = calCursor.GetColumnIndex(calProjection[2]);
                    do
                    {
                        // The numeric _id is read as text, which is the form DeviceCalendar.Id
                        // receives.
                        calId = calCursor.GetString(calIdCol);
                        calName = calCursor.GetString(calNameCol);
                        accountName = calCursor.GetString(accNameCol);
                        DeviceCalendar deviceCalendar = new DeviceCalendar() { Id = calId, CalendarDisplayName = calName, AccountName = accountName };
                        calendarList.Add(deviceCalendar);
                    } while (calCursor.MoveToNext());
                }
                calCursor.Close();
            }
            return calendarList;

        }

        /// <summary>
        /// Read-modify-write of the settings JSON: a missing or empty value starts a fresh list,
        /// and entries are appended with no check for an existing appointment number.
        /// </summary>
        void SaveEventToSettings(AppointmentReminder appointmentReminder)
        {
            var appointmentRemindersJson = QuavoDor.Helpers.Settings.AppointmentRemindersJson;
            List<AppointmentReminder> appointmentReminders = new List<AppointmentReminder>();
            if (!string.IsNullOrEmpty(appointmentRemindersJson))
            {
                appointmentReminders = JsonConvert.DeserializeObject<List<AppointmentReminder>>(appointmentRemindersJson);
            }
            appointmentReminders.Add(appointmentReminder);
            appointmentRemindersJson = JsonConvert.SerializeObject(appointmentReminders);
            QuavoDor.Helpers.Settings.AppointmentRemindersJson = appointmentRemindersJson;

        }

        /// <summary>
        /// Asks for both read and write calendar access, with request code 1, only when write
        /// access is not yet granted. Forms.Context must be an Activity for the request to be
        /// shown. The answer arrives asynchronously and is not awaited, so each operation re-checks
        /// before acting.
        /// </summary>
        public void CheckPermission()
        {
            var permissionManagerContext = Forms.Context;
            var writeCalendarState = global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(permissionManagerContext, global::Android.Manifest.Permission.WriteCalendar);
            if (writeCalendarState != global::Android.Content.PM.Permission.Granted)
            {
                global::Android.Support.V4.App.ActivityCompat.RequestPermissions(permissionManagerContext as global::Android.App.Activity, new[] { global::Android.Manifest.Permission.WriteCalendar, global::Android.Manifest.Permission.ReadCalendar }, 1);
            }
        }




        /// <summary>
        /// Only WriteCalendar is tested, and this single check gates reading calendars as well as
        /// writing events.
        /// </summary>
        private bool CheckCalendarPermission()
        {
            var permissionManagerContext = Forms.Context;
            var writeCalendarState = global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(permissionManagerContext, global::Android.Manifest.Permission.WriteCalendar);
            if (writeCalendarState == global::Android.Content.PM.Permission.Granted)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Java Calendar starts at the current instant in the default time zone, and then day,
        /// hour, minute, month and year are overwritten.
        /// </summary>
        long GetDateTimeMS(int year, int month, int day, int hour, int minute)
        {

            Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);

            calendar.Set(CalendarField.DayOfMonth, day);
            calendar.Set(CalendarField.HourOfDay, hour);
            calendar.Set(CalendarField.Minute, minute);
            // .NET months run 1–12 and Java months run 0–11, so March (3) is stored as 2.
            calendar.Set(CalendarField.Month, month - 1);
            calendar.Set(CalendarField.Year, year);
            return calendar.TimeInMillis;
        }
    }
}
