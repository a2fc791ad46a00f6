/*
 * Gates a request-status lookup page behind a stored session. Each time the page appears, the
 * session in Settings is checked; if it is missing or past its expiry, it is cleared and the user
 * is sent to MobileNumberPage. The tap handler validates the entered number, checks connectivity,
 * queries the service and shows the result or error in an alert, toggling the view model's
 * IsLoading flag around the work.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoDor.Helpers;
using QuavoDor.Resx;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestInquiryPage : ContentPage
    {
        private readonly RequestInquiryService _service;
        public RequestInquiryPage()
        {
            InitializeComponent();
            BindingContext = new RequestStatusViewModel();
            _service = new RequestInquiryService();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DateTime dateTime;
            var containsExpiryDateTime = DateTime.TryParse(Settings.SessionExpiryDate, out dateTime);
            // && binds tighter than ||, so the session counts as expired when the id is empty, or
            // when the expiry parses and is already past; an expiry string that fails to parse
            // never expires a non-empty session.
            if (string.IsNullOrEmpty(Settings.SessionId) || containsExpiryDateTime && DateTime.Now > dateTime)
            {
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;
                // The alert is not awaited, so the push to MobileNumberPage starts without waiting
                // for the user to close it.
                DisplayAlert(AppResources.StringError, AppResources.MessageTimeout,
                    AppResources.ButtonClose);
                Navigation.PushAsync(new MobileNumberPage());
            }
        }

        public async void OnBtnCheckRequestStatusTapped(object sender, EventArgs e)
        {
            var viewModel = (RequestStatusViewModel)BindingContext;
            var requestNumber = EntryRequestNumber.Text.Trim();
            if (string.IsNullOrEmpty(requestNumber))
            {
                await DisplayAlert(AppResources.DashboardRequestStatus, AppResources.MessageEnterRequestNumber, AppResources.ButtonClose);
                return;
            }
            
            // Every exit after this point clears IsLoading: the offline branch resets it before
            // returning, and the catch falls through to the final reset.
            viewModel.IsLoading = true;

            try
            {
                if (!viewModel.IsInternetConnected())
                {
                    await DisplayAlert(AppResources.StringInternetUnavailable,
                        AppResources.MessageInternetDisconnection,
                        AppResources.ButtonClose);
                    viewModel.IsLoading = false;
                    return;
                }

                // A non-success response is shown through its ErrorMessage; only thrown exceptions
                // reach the generic error alert.
                var response = await _service.GetRequestStatus(requestNumber);
                if (response.IsSuccess)
                {
                    await DisplayAlert(
                        AppResources.DashboardRequestStatus,
                        string.Format(AppResources.MessageRequestStatus, requestNumber, response.Data),
                        AppResources.ButtonClose);
                }
                else
                {
                    await DisplayAlert(AppResources.DashboardRequestStatus, response.ErrorMessage,
                        AppResources.ButtonClose);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(exception);
                await DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageRequestInquiry, AppResources.ButtonClose);
            }
            viewModel.IsLoading = false;

        }
    }
}
