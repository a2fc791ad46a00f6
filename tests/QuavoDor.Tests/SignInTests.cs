/*
 * Covers sign-in and the ways a session ends, each class with its own AppFixture. The first test
 * walks the mobile-number and SMS-code pages, with the wrong inputs first, and checks what
 * Settings stores. The others sign in through the fixture, then restart the app, tour the
 * dashboard tiles, move the stored expiry into the past, or swap in a new backend on the same
 * port. SessionEnd.AssertTimeout is shared by the last two cases: it checks the mobile-number page
 * and its alert, then closes every alert so the test ends on a clear screen.
 */
using System;
using System.Linq;
using QuavoDor.Backend;
using QuavoDor.Helpers;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

namespace QuavoDor.Tests
{
    public class SignInTests(AppFixture app) : IClassFixture<AppFixture>
    {
        [Fact]
        public void TheNumberAndTheSmsCodeSignInToTheDashboardAndStoreTheSession()
        {
            var phone = app.Phone;
            phone.Tap("btnEnglish");
            phone.Tap("BtnSubmit");
            Assert.Equal("Please enter your mobile number.", phone.Screen().Alerts.Single().Message);
            phone.Answer("Close");
            // Eleven digits is one short of the 9665XXXXXXXX form, so the input is rejected both
            // by an alert and by the field's error label.
            phone.Type("EntryMobile", "96650000000");
            phone.Tap("BtnSubmit");
            var screen = phone.Screen();
            Assert.Equal("Please enter a valid mobile number in the format 9665XXXXXXXX.", screen.Alerts.Single().Message);
            Assert.Equal("The value entered is not in the correct format.", screen.Items.Single(i => i.Name == "MobileNumberLabelErrors").Text);
            phone.Answer("Close");

            phone.Type("EntryMobile", "966500000001");
            phone.Tap("BtnSubmit");
            Assert.IsType<AuthenticationPage>(phone.Screen().Page);
            phone.Tap("BtnValidate");
            Assert.Equal("Please enter the verification code.", phone.Screen().Alerts.Single().Message);
            phone.Answer("Close");
            var code = app.Backend.LastSmsCode("966500000001");
            // The code sent last is read from the backend, and a different four-digit code is
            // chosen so this attempt surely fails.
            phone.Type("OTP", code == "0000" ? "1111" : "0000");
            phone.Tap("BtnValidate");
            screen = phone.Screen();
            Assert.Equal("Your request could not be processed. Please check your details and try again.", screen.Alerts.Single().Message);
            Assert.IsType<AuthenticationPage>(screen.Page);
            // A failed check leaves the stored session empty.
            Assert.Equal("", Settings.SessionId);
            phone.Answer("Close");

            phone.Type("OTP", code);
            phone.Tap("BtnValidate");
            Assert.Equal("You have signed in successfully.", phone.Screen().Alerts.Single().Message);
            phone.Answer("Close");
            screen = phone.Screen();

            Assert.IsType<DashboardPage>(screen.Page);
            // The dashboard becomes the root page, so there is no way back to the sign-in pages.
            Assert.False(screen.CanGoBack);
            Assert.NotEmpty(Settings.SessionId);
            Assert.Equal("966500000001", Settings.MobileNumber);
            // Success stores the number both as the mobile number and as the requester contact
            // number.
            Assert.Equal("966500000001", Settings.RequesterContactNumber);
        }
    }

    public class RestartTests(AppFixture app) : IClassFixture<AppFixture>
    {
        [Fact]
        public void ARestartWithAValidSessionOpensTheDashboard()
        {
            app.SignIn();
            app.Restart();
            var screen = app.Phone.Screen();

            Assert.IsType<DashboardPage>(screen.Page);
            Assert.False(screen.IsModal);
            // A stored, unexpired session skips both the welcome and the sign-in pages.
            Assert.Empty(screen.Alerts);
        }
    }

    public class DashboardTests(AppFixture app) : IClassFixture<AppFixture>
    {
        [Fact]
        public void TheSixTilesOpenTheirPagesAndTheLookupsAreCachedOnAppearing()
        {
            UISettings.LookupsList = null; // left by earlier tests
            app.SignIn();
            // The assertion proves that the dashboard's appearing filled the cache again after the
            // reset above.
            Assert.NotEmpty(UISettings.LookupsList.IDNumberTypes);

            foreach (var (icon, page) in new[]
            {
                ("new_appointment.png", typeof(NewAppointmentPage)), ("my_appointments.png", typeof(MyAppointmentsPage)),
                ("request_inquiry.png", typeof(RequestInquiryPage)), ("tdm_inquiry.png", typeof(TDMResultPage)),
                ("training_registration.png", typeof(TrainingRegistrationPage)), ("settings_button.png", typeof(SettingsPage)),
            })
            {
                // Tiles are tapped by their image file names; each one must open its page without
                // an alert and lead back to the dashboard.
                app.Phone.Tap(icon);
                var screen = app.Phone.Screen();
                Assert.IsType(page, screen.Page);
                Assert.Empty(screen.Alerts);
                app.Phone.Back();
                Assert.IsType<DashboardPage>(app.Phone.Screen().Page);
            }
        }
    }

    public class SessionEndTests(AppFixture app) : IClassFixture<AppFixture>
    {
        [Fact]
        public void AnExpiredThenEmptySessionOnAFeaturePageGoesToTheMobileNumberPageWithTheTimeoutAlert()
        {
            app.SignIn();
            // The phone's clock passes the stored expiry.
            MainLoop.Main.Invoke(() => Settings.SessionExpiryDate = DateTime.Now.AddMinutes(-1).ToString());

            app.Phone.Tap("request_inquiry.png");
            // pushed: true means the mobile-number page is pushed over the feature page, so it can
            // go back.
            app.AssertTimeout(pushed: true);
            Assert.Equal("", Settings.SessionId);

            // Back shows the feature page again, now with no session at all.
            app.Phone.Back();
            app.AssertTimeout(pushed: true);
        }
    }

    public class UnauthorizedTests(AppFixture app) : IClassFixture<AppFixture>
    {
        [Fact]
        public void A401FromARestartedServerResetsToTheMobileNumberPageWithTheTimeoutAlert()
        {
            app.SignIn();
            // The new server reuses the old port, so the app's stored URL reaches it, but the
            // session is unknown there and the call gets 401.
            var port = new Uri(app.Backend.BaseUrl).Port;
            app.Backend.Dispose();
            using var restarted = BackendServer.Start(port);

            app.Phone.Tap("my_appointments.png");
            // A 401 resets navigation instead of pushing, so there is nothing to go back to.
            app.AssertTimeout(pushed: false);
        }
    }

    static class SessionEnd
    {
        // The mobile-number page (pushed over the feature page, or reset) with the timeout alert first.
        public static void AssertTimeout(this AppFixture app, bool pushed)
        {
            var screen = app.Phone.Screen();
            Assert.IsType<MobileNumberPage>(screen.Page);
            Assert.Equal(pushed, screen.CanGoBack);
            Assert.Equal("Your session has expired. Please sign in again.", screen.Alerts.First().Message);
            // The loop stops only when no alert is left, so the calling test continues on a bare
            // page.
            while (app.Phone.Screen().Alerts.Count > 0)
            {
                app.Phone.Answer("Close");
            }
        }
    }
}
