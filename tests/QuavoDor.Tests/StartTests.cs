using Xamarin.Forms;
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
}
