/*
 * Drives the new-appointment flow on the headless phone from AppFixture, which is shared by all
 * tests in the class. Open backs out to a signed-in dashboard and taps the tile. Step1 fills the
 * site, category and service pickers. Step2 takes and confirms a calendar slot. Submit turns the
 * reminder on and returns the final alert. Because sign-in, pages and Settings carry over between
 * tests, each test relies on Open to undo whatever the previous one left on screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuavoDor.Helpers;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

namespace QuavoDor.Tests
{
    /// <summary>A new appointment from the dashboard tile to the reminder in the phone's calendar.</summary>
    public class BookingTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// Counted on screen to tell how many fields currently show the required-field error.
        /// </summary>
        const string Required = "This field is required.";
        readonly AppFixture app;

        public BookingTests(AppFixture app)
        {
            this.app = app;
        }

        // Signed in, back on the dashboard, then the New Appointment tile.
        void Open(bool cachedLookups = true)
        {
            // Signs in only when the phone sits on the welcome page; otherwise the fixture's
            // existing session is reused.
            if (app.Phone.Screen().Page is WelcomeStarterPage)
            {
                app.SignIn();
            }
            // Alerts are dismissed and pushed pages popped until neither is left, so each test
            // starts from the dashboard wherever the last one stopped.
            while (app.Phone.Screen().Alerts.Count > 0 || app.Phone.Screen().CanGoBack)
            {
                app.Phone.Back();
            }
            if (!cachedLookups)
            {
                // Clears UISettings.LookupsList on the main loop thread before the tile is tapped,
                // so this run does not start from the list already held.
                MainLoop.Main.Invoke(() => UISettings.LookupsList = null);
            }
            app.Phone.Tap("new_appointment.png");
        }

        /// <summary>
        /// A null forWhom leaves the for-me-or-others picker as it is.
        /// </summary>
        void Step1(string site, string category, string service, string forWhom = null)
        {
            app.Phone.Pick("PickerBusinessUnit", site);
            app.Phone.Pick("PickerAppointmentCategory", category);
            app.Phone.Pick("PickerServiceType", service);
            if (forWhom != null)
            {
                app.Phone.Pick("PickerForMeOrOthers", forWhom);
            }
            app.Phone.Tap("Next");
        }

        // Taps the calendar page's last free slot and confirms it; returns the slot as "yyyy-MM-dd HH:mm".
        string Step2()
        {
            // The slot is tapped by its on-screen Number, taken from the last item of kind "web
            // button".
            app.Phone.Tap(app.Phone.Screen().Items.Last(i => i.Kind == "web button").Number.ToString());
            app.Phone.Tap("Next");
            // Group 1 is the date (the non-space run after "on") and group 2 the time up to the
            // question mark, read from the confirmation alert before it is answered.
            var asked = Regex.Match(app.Phone.Screen().Alerts.Last().Message, @"on (\S+) at (.+)\?");
            app.Phone.Answer("Confirm");
            // Converts the 12-hour alert form to the 24-hour form the calendar listing uses, e.g.
            // "07-03-2030 02:30 PM" becomes "2030-03-07 14:30".
            return DateTime.ParseExact(asked.Groups[1].Value + " " + asked.Groups[2].Value, "dd-MM-yyyy hh:mm tt", CultureInfo.InvariantCulture)
                .ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        string Submit(string reminder)
        {
            // The alert text is read before Close is answered, and the flow must end back on the
            // dashboard.
            app.Phone.Toggle("SwitchReminderMe");
            app.Phone.Pick("PickerReminderSlots", reminder);
            app.Phone.Tap("BtnSubmit");
            var message = app.Phone.Screen().Alerts.Last().Message;
            app.Phone.Answer("Close");
            Assert.IsType<DashboardPage>(app.Phone.Screen().Page);
            return message;
        }

        int Count(string text) => app.Phone.Screen().Items.Count(i => i.Text == text);

        [Fact]
        public void AnIndividualBooksAFreeSlotWithAReminderInThePhonesCalendar()
        {
            Open();
            Step1("Riyadh Central Laboratory", "Pre-marriage Tests", "Pre-marriage Test");
            var slot = Step2();
            var mobile = app.Phone.Screen().Items.Single(i => i.Name == "EntryMobile");
            // The tuple checks the shown text against the stored mobile number and the item's
            // Number in one assertion.
            Assert.Equal((Settings.MobileNumber, 0), (mobile.Text, mobile.Number)); // stored, read-only
            app.Phone.Pick("PickerIDType", "Iqama");
            // Eleven digits are typed but only the first ten are stored, as the last assertion
            // shows: "20123456709" leaves "2012345670".
            app.Phone.Type("EntryIDNumber", "20123456709");
            app.Phone.Type("EntryFirstName", "Mohammed");
            app.Phone.Type("EntryFourthName", "Rahman");
            app.Phone.Tap("Next");

            Assert.Equal("Your appointment has been booked successfully.", Submit("1 day before"));
            // "1 day before" must appear as 1440 minutes (24 × 60), and the event start must equal
            // the slot Step2 returned.
            Assert.Matches(@"Pre-marriage Test\s+" + slot + @" to \S+ \S+ \(zone UTC\)\s+reminder 1440 minutes before", app.Phone.Calendar());
            Assert.Equal("2012345670", Settings.IDNumber);
        }

        [Fact]
        public void TheCalendarPagesScriptAnswersNothingOnceThePageIsGone()
        {
            Open();
            Step1("Riyadh Central Laboratory", "Pre-marriage Tests", "Pre-marriage Test");
            var calendar = (JavaScriptWebViewer)app.Phone.Screen().Page.FindByName("calendarWebViewer");
            while (app.Phone.Screen().CanGoBack)
            {
                app.Phone.Back();
            }

            // Run on a worker thread with a 10-second wait, so a script call that never answers
            // fails the test instead of hanging it; once the page is gone, the call must give an
            // empty string.
            var answer = Task.Run(() => calendar.EvaluateJavascript("document.getElementById('hf_currentdatetime').value;"));
            Assert.True(answer.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("", answer.Result);
        }

        [Fact]
        public void BookingForSomeoneElseIsACompanyBookingOfSeveralTests()
        {
            Open(cachedLookups: false);
            Step1("Riyadh Central Laboratory", "Employment Tests", "Personal Employment Test", "For someone else");
            var slot = Step2();
            // With an empty requester name and an email lacking a dotted domain, Next must show
            // two required-field errors and one format error.
            app.Phone.Type("EntryRequesterName", "");
            app.Phone.Type("EntryRequesterEmail", "sara@transport");
            app.Phone.Tap("Next");
            Assert.Equal((2, 1), (Count(Required), Count("The value entered is not in the correct format.")));

            app.Phone.Pick("PickerCompany", "Riyadh Transport Co.");
            // The number-of-tests entry is addressed by its screen number "2"; two tests give the
            // "2 appointments" message.
            app.Phone.Type("2", "2"); // number of tests
            app.Phone.Type("EntryRequesterName", "Sara Hassan");
            app.Phone.Type("EntryRequesterEmail", "sara@transport.example");
            app.Phone.Type("EntryRequesterContactNumber", "966511111111");
            app.Phone.Tap("Next");

            Assert.Equal("2 appointments have been booked successfully.", Submit("2 hours before"));
            // "2 hours before" becomes 120 minutes, and booking for someone else shows the service
            // as a company employment test.
            Assert.Matches(@"Company Employment Test\s+" + slot + @" .*\s+reminder 120 minutes before", app.Phone.Calendar());
            Assert.Equal("966511111111", Settings.RequesterContactNumber);
        }

        [Fact]
        public async Task EachStepHoldsTheUserUntilItsInputIsRightAndATakenSlotShowsTheServersMessage()
        {
            // The stored ID details are written on the main loop thread before Open, so the
            // confirmation page starts from them.
            MainLoop.Main.Invoke(() => { Settings.IDNumberType = 530; Settings.IDNumber = "1012345672"; Settings.FirstName = "Ahmed"; Settings.FourthName = "Alharbi"; });
            Open();
            // Next with nothing picked flags the three step-one pickers; after Step1, Next on the
            // calendar page without a slot flags one.
            app.Phone.Tap("Next");
            Assert.Equal(3, Count(Required));
            Step1("Al Olaya Sampling Center", "Employment Tests", "Personal Employment Test");
            app.Phone.Tap("Next");
            Assert.Equal(1, Count(Required));
            Step2();

            // The stored ID type is pre-selected with its rules.
            app.Phone.Type("EntryIDNumber", "2012345670");
            // "2012345670" breaks the starts-with-1 rule; "1012345678" passes that rule but is
            // refused as invalid in an alert; "1012345672" goes through.
            app.Phone.Tap("Next");
            Assert.Equal(1, Count("The National ID number must be 10 digits starting with 1."));
            app.Phone.Type("EntryIDNumber", "1012345678");
            app.Phone.Tap("Next");
            Assert.Equal("The National ID number you entered is not valid.", app.Phone.Screen().Alerts.Last().Message);
            app.Phone.Answer("Close");
            app.Phone.Type("EntryIDNumber", "1012345672");
            app.Phone.Tap("Next");

            // Someone else takes the slot (site capacity 1) before Submit.
            var at = DateTime.ParseExact(app.Phone.Screen().Items.Single(i => i.Name == "appointmentTimeLabel").Text, "dd-MM-yyyy hh:mm tt", CultureInfo.InvariantCulture);
            // Books that slot on a worker thread for a different person and mobile; once it is
            // full, Submit must show the taken message and keep the user on the confirmation page.
            var taken = await Task.Run(() => new AppointmentService().CreateAppointment(new NewAppointment
            {
                BusinessUnitID = 102, AppointmentTypeID = 1, AppointmentDateTime = at, AppointmentChannelID = 1296, NumberOfTests = 1,
                IDNumberType = 1045, IDNumber = "2012345670", FirstName = "Other", FourthName = "Person", MobileNumber = "966500000009",
            }));
            Assert.True(taken.IsSuccess);
            app.Phone.Tap("BtnSubmit");
            Assert.Equal("That time is already taken. Please choose another.", app.Phone.Screen().Alerts.Last().Message);
            app.Phone.Answer("Close");
            Assert.IsType<ConfirmNewAppointmentPage>(app.Phone.Screen().Page);
        }
    }
}
