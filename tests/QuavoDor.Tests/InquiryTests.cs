/*
 * Drives three dashboard tiles on the headless phone: request status, TDM result and training
 * registration. Open returns to the signed-in dashboard and clears the phone's notices before
 * tapping a tile. Alert taps a button, dismisses the last alert and returns its "title: message",
 * which most assertions compare. FailingServer, used in using blocks, makes the backend answer
 * with a given status and body, to check how pages report HTTP errors.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace QuavoDor.Tests
{
    /// <summary>Request status, TDM result and training registration, signed in.</summary>
    public class InquiryTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// Counted on screen to tell how many fields show the required-field error.
        /// </summary>
        const string Required = "This field is required.";
        readonly AppFixture app;

        public InquiryTests(AppFixture app)
        {
            this.app = app;
        }

        // From wherever the last test left the phone: signed in, on the dashboard, then the tile.
        void Open(string tile)
        {
            if (app.Phone.Screen().Page is WelcomeStarterPage)
            {
                app.SignIn();
            }
            while (app.Phone.Screen().Alerts.Count > 0 || app.Phone.Screen().CanGoBack)
            {
                app.Phone.Back();
            }
            // Notices are cleared so download assertions see only what this test caused.
            app.Phone.Notices.Clear();
            app.Phone.Tap(tile);
        }

        string Alert(string tapped)
        {
            app.Phone.Tap(tapped);
            var alert = app.Phone.Screen().Alerts.Last();
            app.Phone.Answer("Close");
            // For example, "Request Status: Please enter the request number."
            return alert.Title + ": " + alert.Message;
        }

        int Count(string text) => app.Phone.Screen().Items.Count(i => i.Text == text);

        [Fact]
        public void RequestStatusShowsTheStatusOfAKnownRequest()
        {
            Open("request_inquiry.png");
            app.Phone.Type("EntryRequestNumber", "500101");
            Assert.Equal("Request Status: The status of request number 500101 is: Approved", Alert("BtnCheckRequestStatus"));
        }

        [Fact]
        public void RequestStatusAsksForANumberAndShowsTheServersMessageForAnUnknownOne()
        {
            Open("request_inquiry.png");
            // A number made only of spaces gets the ask-for-a-number message, just as an empty one
            // would.
            app.Phone.Type("EntryRequestNumber", "  ");
            Assert.Equal("Request Status: Please enter the request number.", Alert("BtnCheckRequestStatus"));
            app.Phone.Type("EntryRequestNumber", "999999");
            Assert.Equal("Request Status: No request with the number 999999 was found.", Alert("BtnCheckRequestStatus"));
        }

        [Fact]
        public void TdmResultFoundOpensTheReportOnThePhone()
        {
            Open("tdm_inquiry.png");
            app.Phone.Pick("PickerIDType", "National ID");
            app.Phone.Type("EntryIDNumber", "1012345672");
            app.Phone.Type("EntryRequestNumber", "700100");
            Assert.Equal("TDM Result: The TDM result report was found and is being opened.", Alert("BtnSubmit"));
            // The download notice names the file after the request number, TDM-700100.html, with
            // type text/html.
            Assert.Contains(app.Phone.Notices, n => n.StartsWith("[phone] downloaded ") && n.Contains("TDM-700100.html (text/html, "));
        }

        [Fact]
        public void TdmResultChecksItsFieldsAndShowsTheServersRefusals()
        {
            Open("tdm_inquiry.png");
            app.Phone.Tap("BtnSubmit");
            Assert.Equal(2, Count(Required));

            app.Phone.Pick("PickerIDType", "National ID");
            // Eleven digits typed keep ten, and "2012345670" under National ID breaks the
            // starts-with-1 rule.
            app.Phone.Type("EntryIDNumber", "20123456701");
            Assert.Equal("2012345670", app.Phone.Screen().Find("EntryIDNumber").Text);
            Assert.Equal(1, Count("The National ID number must be 10 digits starting with 1."));
            // "1012345673" passes the format rule but is refused in an alert; the Iqama pair with
            // request 700101 then gets the not-ready message and must trigger no download.
            app.Phone.Type("EntryIDNumber", "1012345673");
            app.Phone.Type("EntryRequestNumber", "700100");
            Assert.Equal("TDM Result: The National ID number you entered is not valid.", Alert("BtnSubmit"));

            app.Phone.Pick("PickerIDType", "Iqama");
            app.Phone.Type("EntryIDNumber", "2012345670");
            app.Phone.Type("EntryRequestNumber", "700101");
            Assert.Equal("TDM Result: The result is not ready yet. Please try again later.", Alert("BtnSubmit"));
            Assert.Empty(app.Phone.Notices);

            // No message at all: the status is shown.
            using (new FailingServer(HttpStatusCode.NotFound, ""))
            {
                // An empty body with status 404 leaves the reason phrase "Not Found" as the
                // message.
                Assert.Equal("TDM Result: Not Found", Alert("BtnSubmit"));
            }
        }

        // PCC/job/level 1/1/1 offers programme 1 only; the mobile number is filled from the sign-in.
        void FillRegistration(string idNumber, int fromDay, int toDay)
        {
            app.Phone.Pick("PickerPCC", "1");
            app.Phone.Pick("PickerJobTitle", "1");
            app.Phone.Pick("PickerExperienceLevel", "1");
            app.Phone.Pick("PickerTrainingProgram", "Sample Collection and Handling");
            app.Phone.Pick("PickerIDType", "Iqama");
            app.Phone.Type("EntryIDNumber", idNumber);
            app.Phone.Type("EntryName", "Sara Ahmed");
            app.Phone.Type("EntryEmail", "sara@example.com");
            // Dates are offsets from today, so a fromDay larger than toDay gives a start after the
            // end.
            app.Phone.Date("DatePickerDateFrom", System.DateTime.Today.AddDays(fromDay).ToString("yyyy-MM-dd"));
            app.Phone.Date("DatePickerDateTo", System.DateTime.Today.AddDays(toDay).ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void TrainingRegistrationIsStoredOnceForAPersonAndProgramme()
        {
            Open("training_registration.png");
            // The programme picker starts at Number 0 before anything is filled.
            Assert.Equal(0, app.Phone.Screen().Items.Single(i => i.Name == "PickerTrainingProgram").Number);
            FillRegistration("2012345670", 10, 40);
            // Once the programme is picked, exactly one item shows "1500" and one shows "24".
            Assert.Equal(1, Count("1500"));
            Assert.Equal(1, Count("24"));
            // With this switch on, submission goes ahead without a reference number; the second
            // registration below adds one and is still refused because the same ID and programme
            // are already stored.
            app.Phone.Toggle("SwitchAcademicAffairs");
            Assert.Equal("Training Registration: Your training registration has been submitted successfully.", Alert("BtnSubmit"));
            Assert.IsType<DashboardPage>(app.Phone.Screen().Page);

            Open("training_registration.png");
            FillRegistration("2012345670", 10, 40);
            app.Phone.Type("EntryReferenceNumber", "TD-42");
            Assert.Equal("An error occurred: This person is already registered for this programme.", Alert("BtnSubmit"));
        }

        [Fact]
        public void TrainingRegistrationNeedsTheReferenceNumberWhileByTheDepartmentAndSendsTheDates()
        {
            Open("training_registration.png");
            // The start falls 50 days out and the end 40. With the switch off, Next flags the
            // missing reference number; with it on, the Iqama number is refused before the dates
            // are ever checked.
            FillRegistration("2012345671", 50, 40);
            app.Phone.Tap("BtnSubmit");
            Assert.Equal(1, Count(Required));
            app.Phone.Toggle("SwitchAcademicAffairs");
            Assert.Equal("Training Registration: The Iqama number you entered is not valid.", Alert("BtnSubmit"));

            // This second toggle turns the switch back off, so the reference number is required
            // again.
            app.Phone.Toggle("SwitchAcademicAffairs");
            app.Phone.Type("EntryIDNumber", "2012345688");
            app.Phone.Tap("BtnSubmit");
            Assert.Equal(1, Count(Required));
            app.Phone.Type("EntryReferenceNumber", "TD-7");
            Assert.Equal("An error occurred: The suggested start must not be after the suggested end.", Alert("BtnSubmit"));
        }

        [Fact]
        public void TrainingRegistrationShowsTheStatusOfAServerErrorPage()
        {
            Open("training_registration.png");
            FillRegistration("2012345670", 10, 40);
            app.Phone.Toggle("SwitchAcademicAffairs");
            using (new FailingServer(HttpStatusCode.InternalServerError, FailingServer.ErrorPage))
            {
                Assert.Equal("An error occurred: Internal Server Error", Alert("BtnSubmit"));
                // While the server still fails, changing the experience level also raises the same
                // error, and it must be the only alert on screen.
                app.Phone.Pick("PickerExperienceLevel", "2");
                var alert = app.Phone.Screen().Alerts.Single();
                Assert.Equal("An error occurred: Internal Server Error", alert.Title + ": " + alert.Message);
                app.Phone.Answer("Close");
            }
        }
    }
}
