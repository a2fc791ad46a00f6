/*
 * Runs a result inquiry screen: each time it appears it checks the stored session, loads the bound
 * TDMResultViewModel's data once, adds its base validation rules and subscribes handlers that
 * revalidate fields as the user edits them. Picking an ID type swaps the ID number rules and the
 * entry's length behavior, so the rules always follow the current selection. Submitting validates
 * every field, checks the ID number for National ID and Iqama, checks connectivity, then calls
 * TDMInquiryService and shows its outcome in an alert. The handlers are removed on disappearing,
 * so the page can appear again without duplicate subscriptions.
 */
using System;
using QuavoDor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TDMResultPage : ContentPage {
        /// <summary>
        /// Handler delegates are kept in fields so OnDisappearing can unsubscribe the same
        /// instances that OnAppearing subscribed; new lambdas built there would not match and would
        /// not be removed.
        /// </summary>
        private EventHandler _PickerIDTypeHandler;
        private EventHandler<TextChangedEventArgs> _EntryIDNumberHandler;
        private EventHandler<TextChangedEventArgs> _EntryRequestNumberHandler;
        
        public TDMResultPage() {
            InitializeComponent();
            // The view model is created once per page instance, so its loaded data and validation
            // rules persist across repeated appearances.
            this.BindingContext = new TDMResultViewModel();
        }
        
        /// <summary>
        /// Triggered when page navigated to and fully visible on page, we binded delegates of methods for each control
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // An expiry that does not parse, such as an empty one, leaves sessionExpiryDateParsed
                // false. In that case only a missing SessionId ends the session.
                bool sessionExpiryDateParsed = DateTime.TryParse(Settings.SessionExpiryDate, out DateTime sessionExpiryDate);
                // For example, an expiry that parses to a moment before DateTime.Now ends the
                // session even when SessionId is set.
                if (string.IsNullOrEmpty(Settings.SessionId) || (sessionExpiryDateParsed && DateTime.Now > sessionExpiryDate))
                {
                    Settings.SessionId = string.Empty;
                    Settings.SessionExpiryDate = string.Empty;
                    // The alert is not awaited, so the push to MobileNumberPage starts at once
                    // instead of waiting for the alert to close.
                    DisplayAlert(Resx.AppResources.StringError, Resx.AppResources.MessageTimeout, Resx.AppResources.ButtonClose);
                    Navigation.PushAsync(new MobileNumberPage());
                }
                else
                {
                    var vm = BindingContext as TDMResultViewModel;
                    // isDataLoaded keeps LoadData from running again when the user returns to this
                    // page.
                    if (!vm.isDataLoaded)
                    {
                        vm.LoadData();
                    }

                    if (!vm.IsInternetConnected())
                    {
                        DisplayAlert(Resx.AppResources.StringInternetUnavailable, Resx.AppResources.MessageInternetDisconnection, Resx.AppResources.ButtonClose);
                    }

                    // Rules for the request number and ID type are added here; the ID number rules
                    // depend on the chosen type and are added by AddIDNumberValidations.
                    AddValidations(vm);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.ErrorMessagePage, Resx.AppResources.ButtonClose);
            }

            // Handlers are subscribed after the try/catch, so they are attached even when the
            // session has expired or an exception was logged.
            _PickerIDTypeHandler = (sender, args) =>
            {
                // Rules are swapped before validating, so the next ID number check uses the rules
                // for the new type; only the type itself is validated here.
                AddIDNumberValidations();
                ValidateIDType();
            };

            PickerIDType.SelectedIndexChanged += _PickerIDTypeHandler;

            _EntryRequestNumberHandler = (sender, args) =>
            {
                ValidateRequestNumber();
            };

            EntryRequestNumber.TextChanged += _EntryRequestNumberHandler;

            _EntryIDNumberHandler = (sender, args) =>
            {
                // SelectedIndex is -1 while no type is chosen, and then no ID number rules are
                // set, so typing is not validated yet.
                if(PickerIDType.SelectedIndex > -1)
                {
                    ValidateIDTypeAndIDNumber();
                }
            };

            EntryIDNumber.TextChanged += _EntryIDNumberHandler;
        }

        /// <summary>
        /// Triggered once user navigated away from page, we use it to remove delegates
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PickerIDType.SelectedIndexChanged -= _PickerIDTypeHandler;
            EntryRequestNumber.TextChanged -= _EntryRequestNumberHandler;
            EntryIDNumber.TextChanged -= _EntryIDNumberHandler;
        }

        /// <summary>
        /// Submit button tapped, we validate the input before the result is requested
        /// </summary>
        async void OnBtnSubmitTapped(object sender, EventArgs e)
        {
            var viewModel = BindingContext as TDMResultViewModel;
            try
            {
                if (Validate())
                {
                    // National ID and Iqama both go through IsValidSaudiID but show different
                    // messages; GCC and Passport numbers rely only on their field rules.
                    if (viewModel.SelectedIDNumberType.Value.ID == (int)IDType.NationalID)
                    {
                        if (!viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                        {
                            await DisplayAlert(Resx.AppResources.DashboardTDMResult, Resx.AppResources.MessageIDValidation, Resx.AppResources.ButtonClose);
                            return;
                        }
                    }
                    else if(viewModel.SelectedIDNumberType.Value.ID == (int)IDType.Iqama)
                    {
                        if (!viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                        {
                            await DisplayAlert(Resx.AppResources.DashboardTDMResult, Resx.AppResources.MessageIqamaValidation, Resx.AppResources.ButtonClose);
                            return;
                        }
                    }

                    if (!viewModel.IsInternetConnected())
                    {
                        await DisplayAlert(Resx.AppResources.StringInternetUnavailable, Resx.AppResources.MessageInternetDisconnection, Resx.AppResources.ButtonClose);
                        return;
                    }

                    // IsLoading is set only after the early returns above, so those returns never
                    // leave it true; the reset after the try/catch covers both the success path
                    // and the caught exception path.
                    viewModel.IsLoading = true;
                    var client = new TDMInquiryService();
                    // The request number, the numeric ID type and the ID number are all sent; a
                    // failed response shows the service's own ErrorMessage.
                    var response = await client.GetTDMResult(viewModel.RequestNumber.Value, viewModel.SelectedIDNumberType.Value.ID, viewModel.IDNumber.Value);
                    if (!response.IsSuccess)
                    {
                        await DisplayAlert(Resx.AppResources.DashboardTDMResult, response.ErrorMessage, Resx.AppResources.ButtonClose);
                    }
                    else
                    {
                        await DisplayAlert(Resx.AppResources.DashboardTDMResult, Resx.AppResources.MessageTDMReportFound, Resx.AppResources.ButtonClose);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(Resx.AppResources.ErrorMessage, Resx.AppResources.ErrorMessageTDMResult, Resx.AppResources.ButtonClose);
            }
            viewModel.IsLoading = false;
        }

        private void AddValidations(TDMResultViewModel viewModel)
        {
            // The view model keeps its rules when the page appears again.
            if (viewModel.RequestNumber.Validations.Count > 0)
                return;
            viewModel.SelectedIDNumberType.Validations.Add(new IsNotNullRule<LookupResponse>() { ValidationMessage = Resx.AppResources.StringRequiredField });
            viewModel.RequestNumber.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = Resx.AppResources.StringRequiredField });
        }

        /// <summary>
        /// Validate all fields on the pages and mark invalid fields
        /// </summary>
        /// <returns>True,False</returns>
        private bool Validate()
        {
            // Both checks run before combining, unlike a single && expression, so every invalid
            // field is marked at once.
            bool isValidType = ValidateIDTypeAndIDNumber();
            bool isValidRequestNumber = ValidateRequestNumber();
            return isValidType && isValidRequestNumber;
        }

        private bool ValidateIDType()
        {
            return (BindingContext as TDMResultViewModel).SelectedIDNumberType.Validate();
        }

        private bool ValidateIDTypeAndIDNumber()
        {
            // The ID number is only validated when a type is valid; otherwise false is returned
            // and the ID number field is left unmarked.
            bool isValidType = (BindingContext as TDMResultViewModel).SelectedIDNumberType.Validate();
            if (isValidType)
            {
                return ValidateIDNumber();
            }
            return isValidType;
        }

        private bool ValidateIDNumber()
        {
            return (BindingContext as TDMResultViewModel).IDNumber.Validate();
        }

        private bool ValidateRequestNumber()
        {
            return (BindingContext as TDMResultViewModel).RequestNumber.Validate();
        }

        private void AddIDNumberValidations()
        {
            var vm = BindingContext as TDMResultViewModel;
            // Each known type clears both the view model rules and the entry behaviors first, so
            // rules from an earlier selection do not pile up; an unknown ID falls to default and
            // keeps the current rules.
            switch (vm.SelectedIDNumberType.Value.ID)
            {
                case (int)IDType.GccId:
                    vm.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    vm.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = Resx.AppResources.StringRequiredField });
                    vm.IDNumber.Validations.Add(new GCCCitizenIDRule<string>() { ValidationMessage = Resx.AppResources.StringInputValueIncorrectFormat });
                    break;
                case (int)IDType.NationalID:
                    vm.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    vm.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = Resx.AppResources.StringRequiredField });
                    vm.IDNumber.Validations.Add(new NationalIDRule<string>() { ValidationMessage = Resx.AppResources.StringNationalIDFieldValidation });
                    // The length behavior caps National ID entry at 10 characters; GCC and
                    // Passport entries get no such limit.
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.Iqama:
                    vm.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    vm.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = Resx.AppResources.StringRequiredField });
                    vm.IDNumber.Validations.Add(new IqamaRule<string>() { ValidationMessage = Resx.AppResources.StringIqamaFieldValidation });
                    // Iqama shares the 10 character limit with National ID but is checked with its
                    // own rule and message.
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.Passport:
                    vm.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    vm.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = Resx.AppResources.StringRequiredField });
                    vm.IDNumber.Validations.Add(new PassportRule<string>() { ValidationMessage = Resx.AppResources.StringInputValueIncorrectFormat });
                    break;
                default:
                    break;
            }
        }
    }
}
