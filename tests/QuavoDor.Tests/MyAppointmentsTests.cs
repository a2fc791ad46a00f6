/*
 * AppointmentsTest gives helpers for the headless phone. OpenList returns the list's row texts,
 * Open taps a row and returns the details page's texts joined with "|", Remind adds an event
 * through DeviceCalendarService, and Gone waits up to 10 seconds for an event to disappear. Each
 * derived class takes its own AppFixture, so sign-in and changes in one class don't reach another.
 * The tests check list order and status, reminder cleanup, cancelling, rating and the statistics
 * that average the ratings.
 */
using System;
using System.Linq;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

namespace QuavoDor.Tests
{
    /// <summary>
    /// My appointments, details, cancel, rating and feedback statistics, from the
    /// phone. Each class gets a fresh phone and backend (the seeded appointments of 966500000001).
    /// </summary>
    public abstract class AppointmentsTest(AppFixture app) : IClassFixture<AppFixture>
    {
        /// <summary>
        /// Keeps the primary-constructor fixture for the derived tests.
        /// </summary>
        protected readonly AppFixture app = app;

        /// <summary>Taps the dashboard's My Appointments tile; the list's rows.</summary>
        protected string[] OpenList()
        {
            app.Phone.Tap("my_appointments.png");
            // Only items of kind "item" are rows, each read as "number | date time | status".
            return app.Phone.Screen().Items.Where(i => i.Kind == "item").Select(i => i.Text).ToArray();
        }

        /// <summary>Taps the row of that appointment number; what the details page shows.</summary>
        protected string Open(string number)
        {
            // Taps the first row whose text starts with the number, using its on-screen Number.
            app.Phone.Tap(app.Phone.Screen().Items.First(i => i.Kind == "item" && i.Text.StartsWith(number)).Number.ToString());
            return Shown();
        }

        protected string Shown() => string.Join("|", app.Phone.Screen().Items.Select(i => i.Text));

        protected string Alert() => app.Phone.Screen().Alerts.Last().Message;

        /// <summary>A reminder event for the appointment, added through the app's calendar service.</summary>
        protected string Remind(string number)
        {
            // A GUID title makes the event unique, so Contains and Gone see only this one.
            var title = "Reminder " + Guid.NewGuid().ToString("N");
            MainLoop.Main.Invoke(() =>
            {
                var calendar = new DeviceCalendarService();
                calendar.CheckCalendarPermission();
                calendar.AddEventToCalendar(new CalendarEvent
                {
                    Title = title, AppointmentNumber = number, RemindMeInMinutes = 60,
                    StartDate = DateTime.Today.AddDays(3), EndDate = DateTime.Today.AddDays(3).AddMinutes(15),
                });
            });
            Assert.Contains(title, app.Phone.Calendar());
            return title;
        }

        /// <summary>The calendar is cleaned on a worker thread: waits for the event to go.</summary>
        protected bool Gone(string title) => MainLoop.Main.RunUntil(() => !app.Phone.Calendar().Contains(title), TimeSpan.FromSeconds(10));
    }

    public class MyAppointmentsListTests(AppFixture app) : AppointmentsTest(app)
    {
        [Fact]
        public void TheListIsNewestFirstDropsTheCancelledOnesRemindersAndOpensDetails()
        {
            app.SignIn();
            // QD000003 lists as Cancelled and QD000004 as Booked; after the list opens, only the
            // cancelled one's reminder must disappear.
            var cancelled = Remind("QD000003");
            var booked = Remind("QD000004");

            var rows = OpenList();

            // Splitting each row on " | " gives the number at index 0 and the status at index 2.
            Assert.Equal(new[] { "QD000004", "QD000003", "QD000002", "QD000001" }, rows.Select(r => r.Split(" | ")[0]));
            Assert.Equal(new[] { "Booked", "Cancelled", "Completed", "Completed" }, rows.Select(r => r.Split(" | ")[2]));
            Assert.Equal("QD000002 | 03-11-2026 10:00 AM | Completed", rows[2]);
            Assert.DoesNotContain("You have no appointments.", Shown());
            Assert.True(Gone(cancelled));
            Assert.Contains(booked, app.Phone.Calendar());

            Assert.Equal("Details|Appointment Number|QD000002|Appointment Date|03-11-2026|Appointment Time|10:00 AM"
                + "|Center|Riyadh Central Laboratory|Appointment Type|Drug Tests|Service Type|Therapeutic Drug Monitoring"
                + "|Name|Ahmed Ali Saleh Alharbi|Appointment Status|Completed|View Statistics", Open("QD000002"));
        }
    }

    public class NoAppointmentsTests(AppFixture app) : AppointmentsTest(app)
    {
        [Fact]
        public void ANumberWithoutAppointmentsSeesTheEmptyView()
        {
            app.SignIn("966500000009");

            Assert.Empty(OpenList());
            Assert.Equal("You have no appointments.", Shown());

            // Goes back to the dashboard first; under a failing server, opening the list must show
            // the status text as the alert message.
            app.Phone.Back();
            using (new FailingServer(System.Net.HttpStatusCode.InternalServerError, FailingServer.ErrorPage))
            {
                OpenList();
                Assert.Equal("Internal Server Error", Alert());
            }
        }
    }

    public class CancelAppointmentTests(AppFixture app) : AppointmentsTest(app)
    {
        [Fact]
        public void CancellingABookedOneAsksThenCancelsItAndRemovesItsReminder()
        {
            app.SignIn();
            var reminder = Remind("QD000004");
            OpenList();
            // A booked appointment offers both statistics and cancelling; once cancelled, only
            // statistics remain.
            Assert.EndsWith("Booked|View Statistics|Cancel Appointment", Open("QD000004"));

            app.Phone.Tap("BtnCancelAppointment");
            Assert.Equal("Are you sure you want to cancel appointment number QD000004?", Alert());
            // Answering No must leave the page, the alerts and the reminder untouched.
            app.Phone.Answer("No");
            Assert.IsType<MyAppointmentDetailsPage>(app.Phone.Screen().Page);
            Assert.Empty(app.Phone.Screen().Alerts);
            Assert.Contains(reminder, app.Phone.Calendar());

            app.Phone.Tap("BtnCancelAppointment");
            app.Phone.Answer("Yes");
            Assert.Equal("The appointment has been cancelled successfully.", Alert());
            app.Phone.Answer("Close");
            Assert.IsType<DashboardPage>(app.Phone.Screen().Page);
            Assert.True(Gone(reminder));

            // Cancelling keeps QD000004 first in the newest-first list.
            Assert.EndsWith("| Cancelled", OpenList()[0]);
            Assert.EndsWith("Cancelled|View Statistics", Open("QD000004"));
        }
    }

    public class RateAppointmentTests(AppFixture app) : AppointmentsTest(app)
    {
        [Fact]
        public void RatingACompletedOneStoresItsStarsWhichTheStatisticsThenAverage()
        {
            app.SignIn();
            OpenList();
            // An unrated completed appointment offers Rate Appointment; after rating, the button
            // is gone.
            Assert.EndsWith("Completed|View Statistics|Rate Appointment", Open("QD000001"));
            app.Phone.Tap("BtnRateFeedback");

            app.Phone.Tap("BtnSubmit");
            // Submitting with no stars set is refused before anything is sent.
            Assert.Equal("Please rate at least one item.", Alert());
            app.Phone.Answer("Close");

            // Six ratings of five stars, numbered in order on the screen; a lower tap unstars the rest.
            app.Phone.Tap("5");
            foreach (var (rating, stars) in new[] { (0, 4), (1, 3), (2, 5), (3, 2), (4, 3), (5, 4) })
            {
                // A star is numbered rating × 5 + stars, so the first rating's four stars are tap
                // 4 (after the earlier tap 5) and the sixth rating's four stars are tap 29.
                app.Phone.Tap((rating * 5 + stars).ToString());
            }
            app.Phone.Type("EditorComplaint", "Long wait");
            app.Phone.Type("EditorSuggestion", "More chairs");
            app.Phone.Tap("BtnSubmit");
            Assert.Equal("Thank you. Your feedback has been sent successfully.", Alert());
            app.Phone.Answer("Close");
            Assert.IsType<DashboardPage>(app.Phone.Screen().Page);

            OpenList();
            Assert.EndsWith("Completed|View Statistics", Open("QD000001"));
            app.Phone.Tap("BtnRateFeedbackStats");

            // Site 101, type 1: the seeded feedback of QD000005 and QD000006 (zeros left out) and these stars.
            Assert.Equal(new[] { "4.3 / 5", "3 / 5", "4.7 / 5", "3.3 / 5", "3.5 / 5", "4.3 / 5" },
                app.Phone.Screen().Items.Select(i => i.Text).Where(t => t != null && t.EndsWith(" / 5")));
        }
    }
}
