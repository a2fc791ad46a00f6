/*
 * Calls DeviceCalendarService directly on the main loop thread: it adds an event with a 60-minute
 * reminder and checks both the phone's calendar listing and the record in
 * Settings.AppointmentRemindersJson. It then removes the event by appointment number and checks
 * that both are gone and that no alert was raised.
 */
using System;
using QuavoDor.Helpers;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

namespace QuavoDor.Tests
{
    public class DeviceCalendarTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public DeviceCalendarTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void TheAndroidCalendarManagerAddsListsAndRemovesAnEventWithItsReminder()
        {
            // An eight-hex-digit random suffix makes the number unique, so the DoesNotContain
            // checks cannot be fooled by events from other tests.
            var number = "QD" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var start = new DateTime(2030, 3, 7, 10, 0, 0);
            // The service is created, and all its calls are made, on the main loop thread.
            var calendar = MainLoop.Main.Invoke(() => new DeviceCalendarService());

            MainLoop.Main.Invoke(() =>
            {
                calendar.CheckCalendarPermission();
                calendar.AddEventToCalendar(new CalendarEvent
                {
                    Title = "Lab appointment", Description = number, AppointmentNumber = number,
                    StartDate = start, EndDate = start.AddMinutes(30), RemindMeInMinutes = 60,
                });
            });
            var listed = app.Phone.Calendar();

            Assert.Contains("(calendar 1): Lab appointment - " + number, listed);
            // The 30-minute event from 10:00 must list as ending at 10:30, with its reminder on
            // the next line.
            Assert.Contains("2030-03-07 10:00 to 2030-03-07 10:30 (zone UTC)" + Environment.NewLine + "      reminder 60 minutes before", listed);
            Assert.Contains(number, Settings.AppointmentRemindersJson);

            MainLoop.Main.Invoke(() => calendar.RemoveEventFromCalendar(number));

            Assert.DoesNotContain(number, app.Phone.Calendar());
            Assert.DoesNotContain(number, Settings.AppointmentRemindersJson);
            Assert.Empty(app.Phone.Screen().Alerts);
        }
    }
}
