/*
 * Drives the signed-in app through the settings page and checks the results on other screens. The
 * first test switches the language to Arabic and back, with a restart in between. The second saves
 * personal details and sees them come back. The third opens the hidden developer panel and saves
 * server URLs. The last shows a HybridWebView date picker and inspects its page by running jQuery
 * in the renderer's Android WebView. Each class shares one AppFixture, whose phone, backend and
 * stored Settings carry over from step to step within a test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Webkit;
using QuavoDor.Backend;
using QuavoDor.Droid;
using QuavoDor.Helpers;
using QuavoDor.Phone;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

// Settings (language, personal information, developer panel) and the HybridWebView date picker.
namespace QuavoDor.Tests
{
    public class LanguageTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public LanguageTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void ArabicTurnsStringsThemeLookupsAndServerTextsArabicAcrossARestartUntilEnglishIsPicked()
        {
            // The view model is captured while English is active, so the next assertions show that
            // an existing binding context is retitled in place and not rebuilt.
            app.SignIn();
            var tiles = (DashboardViewModel)app.Phone.Screen().Page.BindingContext;
            // Tile "6" opens the settings page, as the developer panel test also relies on.
            app.Phone.Tap("6");
            app.Phone.Pick("PickerLanguage", "العربية");

            // The dashboard's view model bound before the switch hears the culture change.
            Assert.Equal("موعد جديد", tiles.DashboardList[0].Title);
            // An Arabic culture swaps the merged resource dictionary to the right-to-left theme;
            // picking English later puts MyAppTheme back.
            Assert.Equal(typeof(MyAppRtlTheme), Application.Current.Resources.MergedWith);
            app.Phone.Tap("BtnUpdate");
            Assert.Equal("معلوماتي الشخصية", app.Phone.Screen().Title);
            Assert.Contains("الهوية الوطنية", app.Phone.Screen().Find("PickerIDType").Options);
            app.Phone.Back();
            app.Phone.Back();
            // The second tile's list shows item rows whose status text is now the server's Arabic
            // wording.
            app.Phone.Tap("2");
            Assert.Contains(app.Phone.Screen().Items, i => i.Kind == "item" && i.Text.EndsWith("محجوز"));

            // After the restart the language comes from stored settings, and the dashboard page is
            // new, so its view model is fetched again before switching back.
            app.Restart();
            Assert.Contains(app.Phone.Screen().Items, i => i.Text == "موعد جديد");
            Assert.Equal(typeof(MyAppRtlTheme), Application.Current.Resources.MergedWith);
            tiles = (DashboardViewModel)app.Phone.Screen().Page.BindingContext;
            app.Phone.Tap("6");
            app.Phone.Pick("PickerLanguage", "English");

            Assert.Equal("New Appointment", tiles.DashboardList[0].Title);
            Assert.Equal(typeof(MyAppTheme), Application.Current.Resources.MergedWith);
            Assert.Equal("en-US", Settings.Language);
        }
    }

    public class PersonalInformationTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public PersonalInformationTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void DetailsAreCheckedByIdTypeSavedShownAgainAndFillStepThreeOfANewBooking()
        {
            app.SignIn();
            app.Phone.Tap("6");
            app.Phone.Tap("BtnUpdate");
            var mobile = app.Phone.Screen().Items.Single(i => i.Name == "EntryMobile");
            // The mobile field is filled from the signed-in number and is not typed by the user.
            Assert.Equal(("966500000001", 0), (mobile.Text, mobile.Number));
            app.Phone.Tap("BtnSave");
            // Saving an empty form flags three required fields at once.
            Assert.Equal(3, app.Phone.Screen().Items.Count(i => i.Text == "This field is required."));

            app.Phone.Pick("PickerIDType", "National ID");
            app.Phone.Type("EntryIDNumber", "2012345670");
            // The format check runs while typing: a National ID has ten digits starting with 1, so
            // a number starting with 2 fails here before any save.
            Assert.Equal("The National ID number must be 10 digits starting with 1.", app.Phone.Screen().Items.Single(i => i.Name == "IDNumberLabelErrors").Text);
            app.Phone.Type("EntryIDNumber", "101234567399");
            app.Phone.Type("EntryFirstName", "Ali");
            app.Phone.Type("EntryFourthName", "Omar");
            app.Phone.Tap("BtnSave");
            // This value passes the typing check but fails on save with an alert instead of the
            // label.
            Assert.Equal("The National ID number you entered is not valid.", app.Phone.Screen().Alerts.Single().Message);
            app.Phone.Answer("Close");
            app.Phone.Type("EntryIDNumber", "1012345672");
            app.Phone.Tap("BtnSave");
            Assert.Equal("Your information has been updated successfully.", app.Phone.Screen().Alerts.Single().Message);
            app.Phone.Answer("Close");
            // Leaving and reopening the form shows the saved fourth name, so the save was stored
            // and not only kept on screen.
            app.Phone.Back();
            app.Phone.Tap("BtnUpdate");
            Assert.Equal("Omar", app.Phone.Screen().Find("EntryFourthName").Text);

            app.Phone.Back();
            app.Phone.Back();
            app.Phone.Tap("1");
            app.Phone.Pick("PickerBusinessUnit", "1");
            app.Phone.Pick("PickerAppointmentCategory", "1");
            app.Phone.Pick("PickerServiceType", "1");
            app.Phone.Tap("Next");
            // Web buttons have no name and are tapped by their Number as text; the first one picks
            // a time slot.
            app.Phone.Tap(app.Phone.Screen().Items.First(i => i.Kind == "web button").Number.ToString());
            app.Phone.Tap("Next");
            app.Phone.Answer("Confirm");
            var step3 = app.Phone.Screen();
            Assert.Equal("National ID", step3.Find("PickerIDType").Text);
            // Step three of the booking is filled with the ID type and the three values saved
            // above.
            Assert.Equal(new[] { "1012345672", "Ali", "Omar" }, new[] { "EntryIDNumber", "EntryFirstName", "EntryFourthName" }.Select(e => step3.Find(e).Text));
        }
    }

    public class DeveloperPanelTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public DeveloperPanelTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void EightQuickTapsShowThePanelWhosePresetsFillTheUrlsAndWhoseSavedUrlTheAppThenCalls()
        {
            app.SignIn();
            app.Phone.Tap("6");
            // Seven taps on the page's outer stack are not enough; the panel stays hidden.
            for (var tap = 0; tap < 7; tap++)
            {
                app.Phone.Tap("outerStack");
            }
            Assert.DoesNotContain(app.Phone.Screen().Items, i => i.Name == "EntryBaseUrl");
            app.Phone.Tap("outerStack");
            // The eighth tap reveals the panel, and its base URL entry starts with the URL of the
            // backend the app is using.
            Assert.Equal(app.Backend.ApiUrl, app.Phone.Screen().Find("EntryBaseUrl").Text);

            // Each preset button fills both the API and the calendar URL entries together.
            app.Phone.Tap("BtnSITUrl");
            Assert.Equal(("https://10.0.216.45/OTARRSITEasyAccessBackend/api/", "https://10.0.216.45/OTARRSIT/"), Urls());
            app.Phone.Tap("BtnVMRUrl");
            Assert.Equal(("https://vmr-server.example/QuavoDorBackend/api/", "https://vmr-server.example/ZALSALIN/"), Urls());
            // A second backend is started so the saved URLs point at a live server that has none
            // of this session's state.
            using (var other = BackendServer.Start())
            {
                app.Phone.Type("EntryBaseUrl", other.ApiUrl);
                app.Phone.Type("EntryBaseCalendarUrl", other.CalendarUrl);
                app.Phone.Tap("BtnUpdateUrl");
                Assert.Equal("Saved successfully", app.Phone.Screen().Alerts.Single().Title);
                app.Phone.Answer("Close");

                // Back on the dashboard the lookups go to the other server, which knows no such session.
                app.Phone.Back();
                // That server rejects the session, so the app lands on the mobile-number page.
                Assert.IsType<MobileNumberPage>(app.Phone.Screen().Page);
            }
        }

        (string, string) Urls()
        {
            var screen = app.Phone.Screen();
            return (screen.Find("EntryBaseUrl").Text, screen.Find("EntryBaseCalendarUrl").Text);
        }
    }

    public class HybridWebViewTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public HybridWebViewTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void ThePickerPageCarriesTheLocaleAndLimitsAndHandsAPickedDateToTheActionUntilCleanup()
        {
            var today = DateTime.Today;
            var picked = new List<string>();
            // Locale, limits and the lists are set before the element is shown, so they are read
            // into its page from the start; the disabled date and the time slots use quoted,
            // comma-separated JavaScript literals.
            var picker = new HybridWebView
            {
                Locale = "ar", MinDate = Day(today), MaxDate = Day(today.AddDays(20)), DisabledWeekDays = "",
                DisabledDates = "'" + Day(today.AddDays(1)) + "'", AvailableTimeSlots = "'08:00','10:30'",
            };
            // Each date the page reports is appended to picked, which lets the test count the
            // deliveries.
            picker.RegisterAction(picked.Add);
            // The modal is pushed on the main loop, and WaitIdle lets the renderer build its web
            // view before it is fetched.
            MainLoop.Main.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(new ContentPage { Content = picker }));
            app.Phone.WaitIdle();
            var page = ((HybridWebViewRenderer)HeadlessPlatform.Current.GetRenderer(picker)).Control;

            // The month in the element's locale, its allowed times, its disabled date.
            var shown = Run(page, "jQuery('.xdsoft_month span').text() + '|' + jQuery('.xdsoft_time').map(function () { return jQuery(this).text(); }).get()" +
                " + '|' + jQuery('td.xdsoft_disabled" + Cell(today.AddDays(1)) + "').length");
            // The answer is JSON, so the whole string is quoted: an Arabic month name, the two
            // slots shown as "8:00 am,10:30 am", and one disabled cell for tomorrow.
            Assert.Matches(@"^""\p{IsArabic}+\|8:00 am,10:30 am\|1""$", shown);
            Run(page, "jQuery('td" + Cell(today.AddDays(2)) + "')[0].dispatchEvent(new MouseEvent('click', {bubbles: true}))");
            // Clicking the day after tomorrow delivers one value that begins with that date in
            // dd.MM.yyyy form and then a space.
            Assert.StartsWith(Day(today.AddDays(2)) + " ", Assert.Single(picked));

            // After Cleanup a click still changes the input's value, but no further value reaches
            // the action, so picked keeps a single entry.
            picker.Cleanup();
            Assert.StartsWith("\"" + Day(today.AddDays(3)), Run(page, "jQuery('td" + Cell(today.AddDays(3)) + "')[0].dispatchEvent(new MouseEvent('click', {bubbles: true})); jQuery('#datetimepicker3').val()"));
            Assert.Single(picked);
        }

        /// <summary>
        /// Matches the dd.MM.yyyy format the picker is given and reports back; for 5 March 2024 it
        /// yields "05.03.2024".
        /// </summary>
        static string Day(DateTime day) => day.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// The cell selector uses a zero-based month, so 5 March becomes
        /// "[data-date=5][data-month=2]".
        /// </summary>
        static string Cell(DateTime day) => "[data-date=" + day.Day + "][data-month=" + (day.Month - 1) + "]";

        // The page's script, evaluated by the renderer's web view as Android does: its JSON answer.
        string Run(Android.Webkit.WebView page, string script)
        {
            // EvaluateJavascript answers through a callback, so WaitIdle has to run before Text is
            // read.
            var answer = new Answer();
            page.EvaluateJavascript(script, answer);
            app.Phone.WaitIdle();
            return answer.Text;
        }

        /// <summary>
        /// Implementing the Java IValueCallback interface from C# requires deriving from
        /// Java.Lang.Object.
        /// </summary>
        sealed class Answer : Java.Lang.Object, IValueCallback
        {
            public string Text { get; private set; }

            public void OnReceiveValue(Java.Lang.Object value) => Text = value.ToString();
        }
    }
}
