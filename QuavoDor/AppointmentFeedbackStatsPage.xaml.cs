/*
 * Shows feedback statistics for one appointment through a view model built from its ID. Each time
 * the page appears it checks the stored session, sending the user to the mobile-number page if the
 * session is missing or expired, and otherwise loads data once.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;
using QuavoDor.Helpers;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentFeedbackStatsPage : ContentPage
    {
        int _appointmentID;
        public AppointmentFeedbackStatsPage(int appointmentID)
        {
            InitializeComponent();

            _appointmentID = appointmentID;

            BindingContext = new AppointmentFeedbackStatsViewModel(_appointmentID);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (AppointmentFeedbackStatsViewModel)BindingContext;

            DateTime sessionExpiryDate;
            var sessionExpiryDateParsed = DateTime.TryParse(Settings.SessionExpiryDate, out sessionExpiryDate);
            // A session ID with an expiry string that fails to parse still counts as valid.
            if (string.IsNullOrEmpty(Settings.SessionId) || (sessionExpiryDateParsed && DateTime.Now > sessionExpiryDate))
            {
                // Clearing both settings makes later checks also find no session.
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;

                DisplayAlert(Resx.AppResources.StringError, Resx.AppResources.MessageTimeout, Resx.AppResources.ButtonClose);
                Navigation.PushAsync(new MobileNumberPage());

                return;
            }

            // Reappearing reuses loaded data rather than loading again.
            if (!viewModel.isDataLoaded)
                viewModel.LoadData();
        }
    }
}
