/*
 * Collects a user's ID type and number, names and mobile number, checks them, and stores them in
 * Settings. Each appearance binds a new PersonalInformationViewModel, wires the field handlers and
 * attaches the rules. OnDisappearing detaches the same handler instances. Picking an ID type swaps
 * the ID number's rules, and each text change rechecks its own field. Save rechecks every field,
 * tests national and Iqama IDs further, writes the values and a composed requester name, and pops
 * the page when it was opened from the appointments flow.
 */
using QuavoDor.Helpers;
using QuavoDor.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalInformationPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; decides both the opening alert and whether a successful
        /// save pops the page.
        /// </summary>
        private bool _isCalledFromMyAppointmentsPage;
        /// <summary>
        /// Event Handlers when using MVVM
        /// </summary>
        private EventHandler _PickerIDTypeHandler;
        /// <summary>
        /// Handlers are kept in fields so that OnDisappearing can remove the same delegate
        /// instances. A lambda written again in the -= line would be a new object and would not
        /// unsubscribe anything.
        /// </summary>
        private EventHandler<TextChangedEventArgs> _EntryIDNumberHandler;
        private EventHandler<TextChangedEventArgs> _EntryFirstNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryFourthNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryMobileHandler;
        public PersonalInformationPage(bool isCalledFromMyAppointmentsPage)
        {
            InitializeComponent();
            _isCalledFromMyAppointmentsPage = isCalledFromMyAppointmentsPage;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                //Display instructions for user
                if (_isCalledFromMyAppointmentsPage)
                {
                    // The alert is not awaited, so binding and wiring go on while it is shown.
                    DisplayAlert(AppResources.DashboardMyAppointments, AppResources.MessageNoAppointmentsOrPersonalInfo, AppResources.ButtonClose);
                }

                // Set bindingContext for data binding (MVVM)
                this.BindingContext = new PersonalInformationViewModel();
                //Store it in local object to use it as shorthand
                var VM = (PersonalInformationViewModel)this.BindingContext;
                //Wire event handlers
                ManageEventHandlers();
                //Add validations
                AddValidations(VM);

                // Disable mobile number field if mobile number is already set
                if (!string.IsNullOrEmpty(Settings.MobileNumber))
                {
                    // Once a mobile number is stored, and the save below stores one, later
                    // appearances show the field read-only.
                    EntryMobile.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Any failure while binding or wiring leaves the page without the full set of
                // handlers or rules, so the user is told the page had an error.
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePage, AppResources.ButtonClose);
            }
        }

        private void ManageEventHandlers()
        {
            // A type change rebuilds the ID number rules and then checks only the type. The number
            // already typed is not checked against the new rules until its text changes or Save
            // runs.
            _PickerIDTypeHandler = (sender, args) =>
            {
                AddIDNumberValidations();
                ValidateIDType();
            };

            PickerIDType.SelectedIndexChanged += _PickerIDTypeHandler;

            _EntryIDNumberHandler = (sender, args) =>
            {
                // SelectedIndex is -1 while no type is picked, so no type-specific rules exist
                // yet. Checking the number then would report against whatever rules are left over,
                // so it waits.
                if (PickerIDType.SelectedIndex > -1)
                {
                    ValidateIDTypeAndIDNumber();
                }
            };

            EntryIDNumber.TextChanged += _EntryIDNumberHandler;

            _EntryFirstNameHandler = (sender, args) =>
            {
                ValidateFirstName();
            };

            EntryFirstName.TextChanged += _EntryFirstNameHandler;

            _EntryFourthNameHandler = (sender, args) =>
            {
                ValidateFourthName();
            };

            EntryFourthName.TextChanged += _EntryFourthNameHandler;

            _EntryMobileHandler = (sender, args) =>
            {
                ValidateMobileNumber();
            };

            // Together with OnAppearing and OnDisappearing, each appearance subscribes every
            // handler once and each disappearance removes it, so events do not fire twice after
            // the page is shown again.
            EntryMobile.TextChanged += _EntryMobileHandler;
        }

        /// <summary>
        /// Remove all handler to avoid memory leaks
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PickerIDType.SelectedIndexChanged -= _PickerIDTypeHandler;
            EntryIDNumber.TextChanged -= _EntryIDNumberHandler;
            EntryFirstName.TextChanged -= _EntryFirstNameHandler;
            EntryFourthName.TextChanged -= _EntryFourthNameHandler;
            EntryMobile.TextChanged -= _EntryMobileHandler;
        }

        /// <summary>
        /// Add validations to Binded Entites
        /// </summary>
        /// <param name="viewModel"></param>
        private void AddValidations(PersonalInformationViewModel viewModel)
        {
            // These rules go onto the view model that OnAppearing has just created. The ID number
            // gets none here, because its rules depend on the chosen type and are added when the
            // picker changes.
            viewModel.SelectedIDNumberType.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.FirstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.FourthName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            // The mobile number carries two rules: required first, then format, each with its own
            // message.
            viewModel.MobileNumber.Validations.Add(new MobileNumberRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });

        }

        /// <summary>
        /// Add ID number validations based on ID number type
        /// </summary>
        private void AddIDNumberValidations()
        {
            // The picker handler runs only after a selection, so SelectedIDNumberType.Value is
            // expected to hold the chosen lookup item here.
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // The rule set is rebuilt on every type change. Clearing both the validations and the
            // entry behaviors first keeps rules from an earlier type from stacking up. Any other
            // type leaves the previous type's rules in place.
            if (VM.SelectedIDNumberType.Value.ID == (int)IDType.Passport)
            {
                VM.IDNumber.Validations.Clear();
                EntryIDNumber.Behaviors.Clear();
                VM.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                VM.IDNumber.Validations.Add(new PassportRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
            }
            else if (VM.SelectedIDNumberType.Value.ID == (int)IDType.NationalID)
            {
                VM.IDNumber.Validations.Clear();
                EntryIDNumber.Behaviors.Clear();
                VM.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                VM.IDNumber.Validations.Add(new NationalIDRule<string> { ValidationMessage = AppResources.StringNationalIDFieldValidation });
                // National ID and Iqama also limit the entry to 10 characters through a behavior.
                // Passport and GCC ID set no length limit, and the Clear above removes any earlier
                // limit.
                EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
            }
            else if (VM.SelectedIDNumberType.Value.ID == (int)IDType.Iqama)
            {
                VM.IDNumber.Validations.Clear();
                EntryIDNumber.Behaviors.Clear();
                VM.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                VM.IDNumber.Validations.Add(new IqamaRule<string> { ValidationMessage = AppResources.StringIqamaFieldValidation });
                EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
            }
            else if (VM.SelectedIDNumberType.Value.ID == (int)IDType.GccId)
            {
                VM.IDNumber.Validations.Clear();
                EntryIDNumber.Behaviors.Clear();
                VM.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                VM.IDNumber.Validations.Add(new GCCCitizenIDRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
            }
        }

        private async void OnBtnSaveClicked(object sender, EventArgs e)
        {
            // Event handlers must return void, so this wrapper awaits the Task version, whose own
            // try/catch handles failures during saving.
            await OnBtnSaveClickedAsync();
        }

        private async Task OnBtnSaveClickedAsync()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            try
            {
                // If any field fails, nothing is saved and the field errors shown by the rules are
                // the only feedback.
                if (Validate())
                {
                    if (VM.SelectedIDNumberType.Value.ID == (int)IDType.NationalID)
                    {
                        // National ID and Iqama numbers get this further check after the rules
                        // pass. They share the same view model test but show different messages,
                        // and a failure returns before anything is written.
                        if (!VM.IsValidSaudiID(VM.IDNumber.Value))
                        {
                            await this.DisplayAlert(AppResources.StringMyPersonalInformation, AppResources.MessageIDValidation, AppResources.ButtonClose);
                            return;
                        }
                    }
                    else if (VM.SelectedIDNumberType.Value.ID == (int)IDType.Iqama)
                    {
                        if (!VM.IsValidSaudiID(VM.IDNumber.Value))
                        {
                            await this.DisplayAlert(AppResources.StringMyPersonalInformation, AppResources.MessageIqamaValidation, AppResources.ButtonClose);
                            return;
                        }
                    }

                    var secondName = string.IsNullOrEmpty(VM.SecondName.Trim()) ? "" : VM.SecondName.Trim() + " ";
                    var thirdName = string.IsNullOrEmpty(VM.ThirdName.Trim()) ? "" : VM.ThirdName.Trim() + " ";
                    
                    Settings.IDNumberType = VM.SelectedIDNumberType.Value.ID;
                    Settings.IDNumber = VM.IDNumber.Value;
                    Settings.FirstName = VM.FirstName.Value;
                    // Second and third names are plain strings on the view model with no
                    // validation wrapper. They are stored as typed, while the requester name uses
                    // their trimmed forms.
                    Settings.SecondName = VM.SecondName;
                    Settings.ThirdName = VM.ThirdName;
                    Settings.FourthName = VM.FourthName.Value;
                    Settings.MobileNumber = VM.MobileNumber.Value;
                    // The same mobile value is stored both as the user's number and as the
                    // requester contact number.
                    Settings.RequesterContactNumber = VM.MobileNumber.Value;

                    Settings.RequesterName = VM.FirstName.Value.Trim() + " " + secondName + thirdName + VM.FourthName.Value.Trim();
                   
                    await this.DisplayAlert(AppResources.StringMyPersonalInformation, AppResources.MessageUpdateSuccessfully, AppResources.ButtonClose);

                    //Go back to MyAppointment page after saving the info
                    if (_isCalledFromMyAppointmentsPage)
                    {
                        // When the page was reached another way, it stays open after the success
                        // alert.
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // The catch also covers failures inside the alerts and the navigation, not only
                // the Settings writes.
                await this.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageSaveInformation, AppResources.ButtonClose);
            }
        }

        /// <summary>
        /// Validate all the entries that have validations
        /// </summary>
        /// <returns></returns>
        private bool Validate()
        {
            // Every check runs before the results are combined. The && happens only at the return,
            // so all invalid fields show their errors at once instead of stopping at the first.
            var isValidIDTypeAndIDNumber = ValidateIDTypeAndIDNumber();
            var isValidFirst = ValidateFirstName();
            var isValidFourth = ValidateFourthName();
            var isValidMobile = ValidateMobileNumber();

            return isValidIDTypeAndIDNumber && isValidFirst && isValidFourth && isValidMobile;
        }

        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateIDType()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // Only the type's own rule, which is not null, is applied here. The picker handler
            // uses it to clear or show the type error right after a change.
            return VM.SelectedIDNumberType.Validate();
        }

        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateIDTypeAndIDNumber()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            var isValidIDType = VM.SelectedIDNumberType.Validate();
            if(isValidIDType)
            {
                // The number is checked only once a type is valid, because its rules are set per
                // type.
                return ValidateIDNumber();
            }
            // This is reached only when the type is invalid, so it returns false without running
            // the number rules. The number's error state stays as it was.
            return isValidIDType;
        }
        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateIDNumber()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // The result depends on whichever rules AddIDNumberValidations last installed.
            return VM.IDNumber.Validate();
        }
        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateFirstName()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // Only the required rule added in AddValidations applies to the first name.
            return VM.FirstName.Validate();
        }
        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateFourthName()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // The fourth name has the same single required rule as the first name.
            return VM.FourthName.Validate();
        }
        /// <summary>
        /// Call ValidationRule.Validate function
        /// </summary>
        /// <returns></returns>
        private bool ValidateMobileNumber()
        {
            var VM = (PersonalInformationViewModel)this.BindingContext;
            // Both the required and the format rule apply here, so the field is valid only when it
            // is non-empty and well formed.
            return VM.MobileNumber.Validate();
        }
    }
}
