/*
 * Checks what a fresh install shows and how the welcome page's language choice lasts. A first run
 * shows a modal welcome over a NavigationPage whose current page is the mobile-number page.
 * Choosing Arabic stores "ar-EG" in both the culture service and Settings, and after a restart the
 * app opens straight on the Arabic sign-in page. Dispose resets the culture so the next fixture
 * does not inherit Arabic.
 */
using System;
using QuavoDor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.Headless;
using Xunit;

namespace QuavoDor.Tests
{
    public class StartTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void FirstRunShowsTheLanguageWelcomeOverTheMobileNumberPage()
        {
            var screen = app.Phone.Screen();

            Assert.IsType<WelcomeStarterPage>(screen.Page);
            Assert.True(screen.IsModal);
            Assert.Equal("button", screen.Find("btnEnglish").Kind);
            Assert.Empty(screen.Alerts);
            Assert.IsType<MobileNumberPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);
        }
    }

    public class WelcomeTests(AppFixture app) : IClassFixture<AppFixture>, IDisposable
    {
        [Fact]
        public void ArabicChosenOnTheWelcomeIsStoredAndTheWelcomeIsNotShownAgain()
        {
            app.Phone.Tap("btnArabic");
            var screen = app.Phone.Screen();

            Assert.IsType<MobileNumberPage>(screen.Page);
            Assert.False(screen.IsModal);
            // The Arabic button picks the "ar-EG" culture, which is different from the plain "ar"
            // locale the date picker is given.
            Assert.Equal("ar-EG", UISettings.CultureService.CurrentCulture.Name);
            Assert.Equal("ar-EG", Settings.Language);

            app.Restart();
            screen = app.Phone.Screen();

            Assert.IsType<MobileNumberPage>(screen.Page);
            Assert.False(screen.IsModal);
            // The welcome is skipped after the restart, and the page title is already in Arabic.
            Assert.Equal("تسجيل الدخول", screen.Title);
        }

        // The next test's fresh phone starts in the device language again.
        public void Dispose() => MainLoop.Main.Invoke(() => UISettings.SetCulture("en-US"));
    }
}
