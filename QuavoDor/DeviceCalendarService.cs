/*
 * Adds and removes device calendar events through the platform IDeviceCalendarManager obtained
 * from DependencyService. It keeps a JSON list of AppointmentReminder entries in
 * Settings.AppointmentRemindersJson that links appointment numbers to event IDs.
 * RemoveEventFromCalendar looks up that list to find the event to delete, and SaveEventToSettings
 * appends to it. Removal therefore works only for appointments whose reminder was stored in that
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoDor.Helpers;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace QuavoDor
{
    public class DeviceCalendarService
    {
        /// <summary>
        /// Resolved once per instance, in the constructor. Every method goes through it.
        /// </summary>
        private IDeviceCalendarManager deviceCalendarManager;

        public DeviceCalendarService()
        {
            deviceCalendarManager = DependencyService.Get<IDeviceCalendarManager>();
        }

        public void AddEventToCalendar(CalendarEvent calendarEvent)
        {
            try
            {
                // On Android the event goes into the first calendar the manager returns, and the
                // caller's CalendarId is ignored. If no calendar exists, nothing is added and no
                // alert is shown.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var defaultCaleneder = deviceCalendarManager.GetCalendars().FirstOrDefault();

                    if (defaultCaleneder != null)
                    {
                        // A new event is built instead of passing the caller's object. Whatever
                        // Timezone or EndTimezone the caller set is replaced with "UTC".
                        var theEvent = new CalendarEvent
                        {
                            CalendarId = defaultCaleneder.Id,
                            Title = calendarEvent.Title,
                            AppointmentNumber = calendarEvent.AppointmentNumber,
                            Description = calendarEvent.Description,
                            Timezone = "UTC",
                            EndTimezone = "UTC",
                            StartDate = calendarEvent.StartDate,
                            EndDate = calendarEvent.EndDate,
                            RemindMeInMinutes = calendarEvent.RemindMeInMinutes,
                        };

                        deviceCalendarManager.AddEvent(theEvent);
                    }
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the caller's CalendarId is kept. On any other platform the method
                    // does nothing.
                    var theEvent = new CalendarEvent
                    {
                        Title = calendarEvent.Title,
                        AppointmentNumber = calendarEvent.AppointmentNumber,
                        CalendarId = calendarEvent.CalendarId,
                        Description = calendarEvent.Description,
                        Timezone = "UTC",
                        EndTimezone = "UTC",
                        StartDate = calendarEvent.StartDate,
                        EndDate = calendarEvent.EndDate,
                        RemindMeInMinutes = calendarEvent.RemindMeInMinutes
                    };

                    deviceCalendarManager.AddEvent(theEvent);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported to the user but not rethrown, so the caller
                // cannot tell whether the event was created.
                Logger.Log(ex);
                Application.Current.MainPage.DisplayAlert(Resx.AppResources.StringError, Resx.AppResources.MessageFailedEventCreation, Resx.AppResources.ButtonClose);
            }
        }

        /// <summary>
        /// Deletes the device event for the first reminder whose AppointmentNumber matches, then
        /// drops that entry from the stored list. If there is no match or no stored list, nothing
        /// changes.
        /// </summary>
        public void RemoveEventFromCalendar(string appointmentNumber)
        {
            string appointmentRemindersJson = Settings.AppointmentRemindersJson;
            List<AppointmentReminder> appointmentReminders = new List<AppointmentReminder>();

            try
            {
                if (!string.IsNullOrEmpty(appointmentRemindersJson))
                {
                    appointmentReminders = JsonConvert.DeserializeObject<List<AppointmentReminder>>(appointmentRemindersJson);
                    AppointmentReminder appointmentReminderItem = appointmentReminders.Where(x => x.AppointmentNumber == appointmentNumber).FirstOrDefault();

                    if (appointmentReminderItem != null)
                    {
                        var eventID = appointmentReminderItem.EventID;
                        deviceCalendarManager.RemoveEvent(eventID);

                        // Only the first matching entry is removed. Duplicates for the same number
                        // need one call each.
                        appointmentReminders.Remove(appointmentReminderItem);
                        appointmentRemindersJson = JsonConvert.SerializeObject(appointmentReminders);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Log(ex);
                // Callers run this on a worker thread, so the alert is handed to the UI thread.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.ErrorMessageRemoveEvent, Resx.AppResources.ButtonClose));
            }

            // This write runs in every case, including after an exception. If anything failed
            // before the list was reserialized, the original JSON is written back unchanged, so
            // the entry stays.
            Settings.AppointmentRemindersJson = appointmentRemindersJson;
        }

        public void CheckCalendarPermission()
        {
            deviceCalendarManager.CheckPermission();
        }

        /// <summary>
        /// Appends without checking for an entry with the same appointment number. A malformed
        /// stored list throws here, because deserialization is not guarded.
        /// </summary>
        private void SaveEventToSettings(AppointmentReminder appointmentReminder)
        {
            string appointmentRemindersJson = Settings.AppointmentRemindersJson;
            List<AppointmentReminder> appointmentReminders = new List<AppointmentReminder>();

            if (!string.IsNullOrEmpty(appointmentRemindersJson))
            {
                appointmentReminders = JsonConvert.DeserializeObject<List<AppointmentReminder>>(appointmentRemindersJson);
            }

            appointmentReminders.Add(appointmentReminder);
            appointmentRemindersJson = JsonConvert.SerializeObject(appointmentReminders);
            Settings.AppointmentRemindersJson = appointmentRemindersJson;
        }
    }
}
