/*
 * Picks the app's first screen from the stored session: an absent or expired session is cleared
 * and opens mobile-number entry, otherwise the dashboard opens. App Center analytics, crash and
 * distribution services start when the app launches.
 */
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using QuavoDor.Helpers;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    public partial class App : Application
	{
		public static int ScreenWidth;
		public App()
        {
            InitializeComponent();
            UISettings.Initialize(new[] { "en-US", "ar-EG" });
            // An expiry string that fails to parse counts as not expired, so only an empty id or a
            // parsed past date forces sign-in.
            if (String.IsNullOrEmpty(Settings.SessionId) || (DateTime.TryParse(Settings.SessionExpiryDate, out DateTime dt) && DateTime.Now > dt))
            {
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;
                MainPage = GetMobileNumberPage();
            }
            else
            {
                MainPage = GetMainPage();
            }
            RtlSwapHelper.Initialize(MainPage);
        }
        public static Page GetMainPage()
        {
            return new NavigationPage(new DashboardPage());
        }

        public static Page GetMobileNumberPage()
        {
            // bool.Parse throws unless the stored flag reads as true or false, ignoring case.
            return new NavigationPage(new MobileNumberPage(bool.Parse(Settings.ShowOnBoardingScreenForFirstTime)));
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            base.OnStart();
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;" +
                 "android=YOUR_ANDROID_APP_SECRET", typeof(Analytics), typeof(Crashes), typeof(Distribute));
        }

    }
}
