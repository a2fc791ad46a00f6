/*
 * Settings screen that lets the user pick the app language and view or change the two server base
 * addresses kept in Settings. OnAppearing fills the language picker and both address entries from
 * Settings, and choosing a language applies the culture and stores its code. A panel for the
 * addresses stays hidden until eight quick taps on the screen reveal it. From the panel the user
 * can save the typed addresses or load one of two preset pairs, which are written both to Settings
 * and to the entries.
 */
using QuavoDor.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using QuavoDor.Helpers;
using UXDivers.Artina.Shared;

namespace QuavoDor
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Number of taps in the current run; each new run starts it at 1.
        /// </summary>
        private int count;
        /// <summary>
        /// Clock reading in whole seconds at the first tap of the current run.
        /// </summary>
        private long startSeconds;
        /// <summary>
        /// Kept so that the next OnAppearing can detach the same delegate before attaching a new
        /// one.
        /// </summary>
        private EventHandler<ToggledEventArgs> _developerOptionsHandler;

        #region Constructors
        public SettingsPage()
        {
            InitializeComponent();
            // The panel stays hidden until OnScreenTapped counts eight taps.
            innerStack.IsVisible = false;
        }
        #endregion
        #region Override Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The list order fixes the index mapping used here and in
                // OnPickerLanguageSelectedIndexChanged: index 0 is en-US and index 1 is ar-EG.
                var languages = new List<string> { AppResources.LanguageEn, AppResources.LanguageAr };

                PickerLanguage.ItemsSource = languages;
                var language = Settings.Language;
                EntryBaseUrl.Text = Settings.BaseUrl;
                EntryBaseCalendarUrl.Text = Settings.BaseCalendarUrl;

                // A stored code that is empty or matches neither language leaves the picker
                // without a selection.
                if (!string.IsNullOrEmpty(language))
                {
                    if (language == "en-US")
                        PickerLanguage.SelectedIndex = 0;
                    else if (language == "ar-EG")
                        PickerLanguage.SelectedIndex = 1;
                }

                // Flipping the developer switch hides the panel again. The handler of an earlier
                // appearance is removed first, so only one is attached.
                DeveloperOptions.Toggled -= _developerOptionsHandler;
                _developerOptionsHandler = (sender, e) =>
                {
                    innerStack.IsVisible = false;
                };
                DeveloperOptions.Toggled += _developerOptionsHandler;
            }
            catch (Exception ex)
            {
                // Errors are logged and a generic alert is shown; the page stays open.
                Logger.Log(ex);
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePage, AppResources.ButtonClose);
            }

        }
        #endregion

        /// <summary>
        /// Maps the picker index to a culture code, which is applied to the UI and then stored; any
        /// other index, such as -1 for no selection, changes nothing.
        /// </summary>
        private void OnPickerLanguageSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            if (selectedIndex == 0)
            {
                UISettings.SetCulture("en-US");
                Settings.Language = "en-US";

            }
            else if (selectedIndex == 1)
            {
                UISettings.SetCulture("ar-EG");
                Settings.Language = "ar-EG";
            }
        }



        private void OnBtnUpdateTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PersonalInformationPage(false));
        }

        private void ResetNavigationStack()
        {
            if (Navigation != null && Navigation.NavigationStack.Count() > 0)
            {
                foreach (var page in Navigation.NavigationStack.ToList())
                {
                    if (!(page is DashboardPage) && !(page is SettingsPage))
                        Navigation.RemovePage(page);
                }
            }
        }

        /// <summary>
        /// The window is measured from the first tap of a run, not from the previous tap. With a
        /// start at second 100, taps up to second 103 are counted, and a tap at 104 starts a new
        /// run with count 1.
        /// </summary>
        private void OnScreenTapped(object sender, EventArgs e)
        {
            try
            {
                // The clock in whole seconds, so a run may cross a minute. A startSeconds of 0
                // means no run of taps has begun.
                var seconds = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                if ((startSeconds) == 0 || ((seconds) - (startSeconds)) > 3)
                {
                    startSeconds = seconds;
                    count = 1;
                }
                else
                {
                    count++;
                }
                // Only the eighth tap shows the panel; later taps keep raising count and leave it
                // visible.
                if (count == 8)
                {
                    innerStack.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed tap does nothing visible.
                Logger.Log(ex);
            }
        }

        private void OnBtnUpdateUrlTapped(object sender, EventArgs e)
        {
            try
            {
                // A null editor text is saved as empty, which means the built-in address.
                Settings.BaseUrl = (EntryBaseUrl.Text ?? string.Empty).Trim();
                Settings.BaseCalendarUrl = (EntryBaseCalendarUrl.Text ?? string.Empty).Trim();
                DisplayAlert(AppResources.StringSuccessfulSave, AppResources.StringSuccessfulSave, AppResources.ButtonClose);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        private void OnBtnSITUrlTapped(object sender, EventArgs e)
        {
            // First preset pair; it is saved at once and copied into the entries, so the panel
            // shows the stored values.
            var baseUrl = "https://10.0.216.45/OTARRSITEasyAccessBackend/api/";
            var baseCalendarUrl = "https://10.0.216.45/OTARRSIT/";

            try
            {
                Settings.BaseUrl = baseUrl;
                Settings.BaseCalendarUrl = baseCalendarUrl;
                EntryBaseUrl.Text = baseUrl;
                EntryBaseCalendarUrl.Text = baseCalendarUrl;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        private void OnBtnVMRUrlTapped(object sender, EventArgs e)
        {
            // Second preset pair, saved and shown the same way as the first.
            var baseUrl = "https://vmr-server.example/QuavoDorBackend/api/";
            var baseCalendarUrl = "https://vmr-server.example/ZALSALIN/";
            try
            {
                Settings.BaseUrl = baseUrl;
                Settings.BaseCalendarUrl = baseCalendarUrl;
                EntryBaseUrl.Text = baseUrl;
                EntryBaseCalendarUrl.Text = baseCalendarUrl;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
