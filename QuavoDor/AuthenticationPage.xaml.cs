/*
 * Checks a one-time code typed by the user against the transaction ID and mobile number given to
 * the constructor. Tapping validate rejects empty input, checks connectivity and calls the
 * authentication service. On success it saves the session and number in Settings and swaps the
 * app's main page for the dashboard. The view model's loading flag is set around the call.
 */
using QuavoDor.Helpers;
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationPage : ContentPage
    {
        private readonly AuthenticationService _service;
        /// <summary>
        /// Sent with the code to the service; the mobile number is stored only after a successful
        /// check.
        /// </summary>
        private int _transactionid;
        private string _mobileNumber;
        public AuthenticationPage(int transactionID, string mobileNumber)
        {
            InitializeComponent();

            // The click handler casts BindingContext back to this type, so binding another type
            // here would make that cast throw.
            BindingContext = new AuthenticationViewModel(); //Binding View Model
            _service = new AuthenticationService();
            _transactionid = transactionID;
            _mobileNumber = mobileNumber;
        }
        async void BtnValidate_Clicked(object sender, EventArgs e)
        {
            AuthenticationViewModel viewModel = (AuthenticationViewModel)this.BindingContext;

            // A null box gives null and spaces alone give an empty string, and both are rejected;
            // " 1234 " is sent as "1234".
            var mOTP = OTP.Text?.Trim();
            if (string.IsNullOrEmpty(mOTP))
            {
                await DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.MessageEntryOTP, Resx.AppResources.ButtonClose);
                return;
            }
            // The loading flag is set only after the empty check, so that early return needs no
            // reset.
            viewModel.IsLoading = true;
            //check internet connection
            try
            {
                if (!viewModel.IsInternetConnected())
                {
                    await DisplayAlert(Resx.AppResources.StringInternetUnavailable, Resx.AppResources.MessageInternetDisconnection, Resx.AppResources.ButtonClose);
                    // This return skips the reset at the end, so the flag is cleared here.
                    viewModel.IsLoading = false;
                    return;
                }
                var response = await _service.ValidateOTP(_transactionid, mOTP);
                if (response.IsSuccess)
                {
                    // The session and phone number are stored before the dashboard opens, so the
                    // dashboard can read them. The expiry is stored as ISO 8601 text, read alike in both languages.
                    Settings.SessionId = response.Data.SessionID;
                    Settings.SessionExpiryDate = response.Data.SessionExpiryDate.ToString("o");
                    Settings.MobileNumber = _mobileNumber;
                    Settings.RequesterContactNumber = _mobileNumber;

                    await DisplayAlert(Resx.AppResources.StringSuccess, Resx.AppResources.StringOTPSuccess, Resx.AppResources.ButtonClose);
                    // A new NavigationPage becomes the root, so this page is no longer on the
                    // navigation stack.
                    Application.Current.MainPage = new NavigationPage(new DashboardPage());
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.ErrorMessageService, Resx.AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                //capture exceptions
                Logger.Log(ex);
                await DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.StringError, Resx.AppResources.ButtonClose);
            }

            // Reached after success, a failed response or a caught exception, so the loading flag
            // is cleared on each of these paths.
            viewModel.IsLoading = false;

        }
    }
}
