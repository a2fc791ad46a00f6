using System;
using Plugin.Connectivity;
using QuavoDor.Helpers;
using QuavoDor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    /// <summary>
    /// Rates a completed appointment: six star scores for the clinic and the reception, plus a
    /// free-text complaint and suggestion. The page has no view model; it reads its controls
    /// directly when the user submits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppointmentFeedbackPage : ContentPage
    {
        int _appointmentID;

        public MyAppointmentFeedbackPage(int appointmentID)
        {
            InitializeComponent();

            _appointmentID = appointmentID;
        }

        /// <summary>
        /// Runs on every appearance, so the session is rechecked each time the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            DateTime sessionExpiryDate;
            var sessionExpiryDateParsed = DateTime.TryParse(Settings.SessionExpiryDate, out sessionExpiryDate);
            // A missing session id always forces sign-in; an unparsable expiry date counts as not
            // expired.
            if (string.IsNullOrEmpty(Settings.SessionId) || (sessionExpiryDateParsed && DateTime.Now > sessionExpiryDate))
            {
                // Both settings are cleared before leaving so a later page does not reuse the
                // stale session.
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;

                DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
                // The alert is not awaited, so navigation starts while it is still showing.
                Navigation.PushAsync(new MobileNumberPage());
            }
        }

        /// <summary>
        /// Triggered when the Submit button is tapped. A star rating left untouched is sent as 0.
        /// </summary>
        async void OnBtnSubmitTapped(object sender, EventArgs e)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(AppResources.StringInternetUnavailable,
                                       AppResources.MessageInternetDisconnection,
                                       AppResources.ButtonClose);
                    return;
                }

                //Show Loading
                SetLoading(true);

                var response = await new AppointmentService().CreateAppointmentFeedback(new AppointmentFeedback
                {
                    AppointmentID = _appointmentID,
                    PCCClinicEfficiency = (short)RatingPCCClinicEfficiency.Score,
                    PCCClinicCompletionSpeed = (short)RatingPCCClinicCompletionSpeed.Score,
                    PCCClinicProfessionalism = (short)RatingPCCClinicProfessionalism.Score,
                    PCCReceptionEfficiency = (short)RatingPCCReceptionEfficiency.Score,
                    PCCReceptionCompletionSpeed = (short)RatingPCCReceptionCompletionSpeed.Score,
                    PCCReceptionProfessionalism = (short)RatingPCCReceptionProfessionalism.Score,
                    Complaint = EditorComplaint.Text,
                    Suggestion = EditorSuggestion.Text
                });

                if (response.IsSuccess)
                {
                    await DisplayAlert(AppResources.ButtonRate,
                                       AppResources.MessageFeedbackSent,
                                       AppResources.ButtonClose);

                    // Navigating back to root page: the details page behind this one still shows
                    // the appointment as not rated.
                    await Navigation.PopToRootAsync(true);
                }
                else
                {
                    await DisplayAlert(AppResources.StringError,
                                       response.ErrorMessage,
                                       AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(AppResources.ErrorMessage,
                                   AppResources.ErrorMessageService,
                                   AppResources.ButtonClose);
            }

            //Loading Stop
            SetLoading(false);
        }

        void SetLoading(bool isLoading)
        {
            actIndBackground.IsVisible = isLoading;
            actInd.IsVisible = isLoading;
            actInd.IsRunning = isLoading;
        }
    }
}
