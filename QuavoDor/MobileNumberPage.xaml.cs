/*
 * Takes a mobile number, checks it against the view model's validation rules and a fixed pattern,
 * then calls AuthenticationService and, on success, opens AuthenticationPage with the returned
 * transaction ID. OnAppearing rebuilds the view model and its rules each time the page shows, and
 * can open a welcome page once. BtnSubmit_Clicked drives the flow, setting IsLoading around the
 * checks and network call and reporting each failure in an alert.
 */
using System;
using System.Threading.Tasks;
using QuavoDor.Resx;
using System.Net.Http;
using QuavoDor.Helpers;
using System.Text.RegularExpressions;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileNumberPage: Xamarin.Forms.ContentPage
    {
        bool _showWelcome;

        private readonly AuthenticationService _service;

        public MobileNumberPage()
        {
            InitializeComponent();
            _service = new AuthenticationService();  
        }

        /// <summary>
        /// When sayWelcome is true, the next OnAppearing pushes the welcome page.
        /// </summary>
        public MobileNumberPage(bool sayWelcome)
        {
            InitializeComponent();
            _service = new AuthenticationService();  
            _showWelcome = sayWelcome;
        }

        /// <summary>
        /// Rules are added in this order: required first, then format.
        /// </summary>
        private void AddMobileNumberValidations(MobileNumberViewModel viewModel)
        {
            viewModel.MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
            ValidationMessage = AppResources.StringRequiredField
            });

            viewModel.MobileNumber.Validations.Add(new MobileNumberRule<string>
            {
            ValidationMessage = AppResources.StringInputValueIncorrectFormat 
            });
        }

        private bool ValidateMobileNumber()
        {
            return ((MobileNumberViewModel)BindingContext).MobileNumber.Validate();
        }

        public bool IsValidMobileNumber(string mobilenumber)
        {
            // Matches exactly 12 digits starting with 9665: "966512345678" passes, while
            // "0512345678" and "9665123456789" fail.
            Regex regex = new Regex(@"^(9665)[0-9]{8}$");
            return regex.IsMatch(mobilenumber);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance gets a fresh view model, so the validations must be attached again
            // right after.
            BindingContext = new MobileNumberViewModel();
            AddMobileNumberValidations((MobileNumberViewModel)BindingContext);

            if(_showWelcome)
            {
                // Cleared before pushing, so when the modal closes and OnAppearing runs again the
                // welcome page does not reopen.
                _showWelcome = false;
                Navigation.PushModalAsync(NavigationPageHelper.Create(new WelcomeStarterPage()));
            }
        }

        async void BtnSubmit_Clicked (object sender, EventArgs e)
        {
            MobileNumberViewModel viewModel = (MobileNumberViewModel)BindingContext;
            string mobileNumber = (EntryMobile.Text ?? string.Empty).Trim();

            // Empty input is rejected before IsLoading is set, so nothing needs resetting here.
            if (string.IsNullOrEmpty(mobileNumber)) {
                await DisplayAlert (AppResources.ErrorMessage, AppResources.MessageEntryMobile, AppResources.ButtonClose);
                return;
            }
                
            viewModel.IsLoading = true;
            
            try {
          
                // ValidateMobileNumber checks the bound view model value, while the regex checks
                // the trimmed entry text, and both must pass.
                if (ValidateMobileNumber() && IsValidMobileNumber(mobileNumber)) {
                    if (!viewModel.IsInternetConnected()) {
                        await DisplayAlert (AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                        // Reset here because the early return skips the reset at the end.
                        viewModel.IsLoading = false;
                        return;
                    }

                    ApiResponse<QuavoDor.Authenticator> response  = await _service.Authenticate(mobileNumber);

                    if(response.IsSuccess)
                    {
                        int transactionID = response.Data.TransactionID;
             
                        await Navigation.PushAsync (new AuthenticationPage (transactionID, mobileNumber));
                    }else{
                        await DisplayAlert (AppResources.ErrorMessage, AppResources.ErrorMessageService , AppResources.ButtonClose);
                    }
                } 
                else 
                {
                    await DisplayAlert (AppResources.ErrorMessage, AppResources.ErrorMessageMobile , AppResources.ButtonClose); 
                } 
            } catch (Exception ex) {
                // A failure in validation, the service call or navigation is logged and shown as a
                // generic error rather than escaping this async void handler.
                Logger.Log (ex);
                await DisplayAlert (AppResources.ErrorMessage, AppResources.StringError, AppResources.ButtonClose);
            }
            // Reached after success, a service error, a validation alert or a caught exception.
            viewModel.IsLoading = false; 
        }
    }
}
