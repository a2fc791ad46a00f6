using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuavoDor.Helpers;
using Microsoft.AppCenter.Analytics;

namespace QuavoDor
{
    public partial class WelcomeStarterPage : ContentPage
    {
        public WelcomeStarterPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            ResetAnimation();
        }

        private void OnArabicButtonTapped(object sender, EventArgs e)
        {
            UISettings.SetCulture("ar-EG");
            Settings.Language = "ar-EG";
            Settings.ShowOnBoardingScreenForFirstTime = "false";

            // The pop is not awaited, so the analytics event is sent while the page is still
            // closing.
            Navigation.PopModalAsync();
            Analytics.TrackEvent("Arabic Selected");
        }

        private void OnEnglishButtonTapped(object sender, EventArgs e)
        {
            UISettings.SetCulture("en-US");
            Settings.Language = "en-US";
            Settings.ShowOnBoardingScreenForFirstTime = "false";

            Navigation.PopModalAsync();
            Analytics.TrackEvent("English Selected");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await AnimateIn();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Opacity is zeroed here so the next appearance fades in again; scale is not reset.
            ResetAnimation();
        }

        public async Task AnimateIn()
        {
            await Task.WhenAll(
                AnimateItem(StarterLogo, 500),
                AnimateItem(LangButtons, 500),
                AnimateItem(CopyRights, 500)
            );


        }
        /// <summary>
        /// With duration 500, the view fades in over 250 ms while growing toward 1.5; after the
        /// fade, an unawaited scale back to 1 runs over another 500 ms, so the returned task can
        /// complete before the view settles.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            await Task.WhenAll(
                uiElement.ScaleTo(1.5, duration, Easing.CubicIn),
                uiElement.FadeTo(1, duration / 2, Easing.CubicInOut).ContinueWith(_ =>
                {
                    // ContinueWith may run off the UI thread, so the return scale is dispatched to
                    // the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        uiElement.ScaleTo(1, duration, Easing.CubicOut);
                    });
                })
            );
        }

        void ResetAnimation()
        {
            StarterLogo.Opacity = 0;
            LangButtons.Opacity = 0;
            CopyRights.Opacity = 0;
        }

        #region CachedData
        void LoadCachedData()
        {
            var baseViewModel = new BaseViewModel();
            baseViewModel.CacheLookups();
        }
        #endregion
    }
}
