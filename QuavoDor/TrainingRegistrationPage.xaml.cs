/*
 * Drives the training registration form. On appearing it checks the stored session and returns the
 * user to MobileNumberPage if the session is missing or expired. Otherwise it loads the lookup
 * data once, wires control events and attaches validation rules to the view model's fields. Picker
 * handlers reload the training programs once job title, experience level and PCC all have values,
 * and text entries validate as the user types. Handlers are kept in fields so OnDisappearing can
 * detach the same delegates, and submit runs every validation, checks the ID and the connection,
 * then posts the registration.
 */
using QuavoDor.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoDor.Helpers;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingRegistrationPage : ContentPage
    {
        /// <summary>
        /// Each handler is stored so that OnDisappearing can unsubscribe the exact delegate
        /// instance that ManageEventHandlers subscribed. Writing a new lambda at removal time would
        /// create a different instance, and the removal would silently do nothing.
        /// </summary>
        private EventHandler<ToggledEventArgs> _SwitchAcademicAffairsHandler;
        private EventHandler _PickerJobTitleHandler;
        private EventHandler _PickerExperienceLevelHandler;
        private EventHandler _PickerPCCHandler;
        private EventHandler _PickerTrainingProgramHandler;
        private EventHandler _PickerIDTypeHandler;
        private EventHandler<TextChangedEventArgs> _EntryIDNumberHandler;
        private EventHandler<TextChangedEventArgs> _EntryReferenceNumberHandler;
        private EventHandler<TextChangedEventArgs> _EntryNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryMobileHandler;
        private EventHandler<TextChangedEventArgs> _EntryEmailHandler;

        public TrainingRegistrationPage()
        {
            // InitializeComponent must run first, because the date pickers used below are created
            // by it.
            InitializeComponent();
            BindingContext = new TrainingRegistrationViewModel();
            // Both date pickers start at the current moment and accept dates from now up to two
            // years ahead. MinimumDate is set before Date, so the initial value already lies
            // inside the allowed range.
            DatePickerDateTo.MinimumDate = DateTime.Now;
            DatePickerDateTo.Date = DateTime.Now;
            DatePickerDateTo.MaximumDate = DateTime.Now.AddYears(2);
            DatePickerDateFrom.MinimumDate = DateTime.Now;
            DatePickerDateFrom.Date = DateTime.Now;
            DatePickerDateFrom.MaximumDate = DateTime.Now.AddYears(2);
        }

        protected override void OnAppearing()
        {
            // The session check runs on every appearance, not only the first one, so returning to
            // this page after expiry also sends the user back.
            base.OnAppearing();
            try
            {
                DateTime sessionExpiryDate;
                // If SessionExpiryDate is empty or cannot be parsed, the parse flag is false and
                // only an empty SessionId ends the session. For example, SessionId "abc" with
                // unparseable expiry text lets the page continue.
                bool sessionExpiryDateParsed = DateTime.TryParse(Settings.SessionExpiryDate, out sessionExpiryDate);
                if (string.IsNullOrEmpty(Settings.SessionId) || (sessionExpiryDateParsed && DateTime.Now > sessionExpiryDate))
                {
                    // Both settings are cleared, so an empty SessionId makes this same check fail
                    // again on any later appearance until a new session is stored.
                    Settings.SessionId = string.Empty;
                    Settings.SessionExpiryDate = string.Empty;
                    DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
                    Navigation.PushAsync(new MobileNumberPage());
                    // Returning here skips loading and handler wiring. The later OnDisappearing
                    // then removes handler fields that are null or not attached, and removing such
                    // a delegate from an event has no effect.
                    return;
                }

                TrainingRegistrationViewModel viewModel = (TrainingRegistrationViewModel)BindingContext;
                // The flag keeps the lookups from loading again when the page reappears, for
                // example after a pushed page is popped.
                if (!viewModel.isDataLoaded)
                {
                    viewModel.LoadData();
                }

                // Handlers are recreated on each appearance to match OnDisappearing, which
                // detaches them each time the page leaves.
                ManageEventHandlers();
                AddValidations();
            }
            catch(Exception ex)
            {
                // Any failure in the session check, data loading or wiring is logged and shown as
                // a generic page error, and the page stays open.
                Logger.Log(ex);
                DisplayAlert(AppResources.StringError, AppResources.ErrorMessagePage, AppResources.ButtonClose);
            }
            
        }

        private void ManageEventHandlers()
        {
            // All lambdas below capture this view model instance, which is read from
            // BindingContext when the handlers are wired.
            TrainingRegistrationViewModel viewModel = (TrainingRegistrationViewModel)BindingContext;

            _SwitchAcademicAffairsHandler = (sender, e) =>
            {
                // With the switch off, every rule on the reference number is cleared. Turning it
                // on adds a required-field rule, so the reference number is mandatory only while
                // the switch is on.
                if (!SwitchAcademicAffairs.IsToggled)
                {
                    viewModel.TrainingDeptReferenceNumber.Validations.Clear();
                    return;
                }
                viewModel.TrainingDeptReferenceNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                
            };
            SwitchAcademicAffairs.Toggled += _SwitchAcademicAffairsHandler;

            _PickerJobTitleHandler = (sender, args) =>
            {
                try
                {
                    // Training programs need all three lookups, so this job title handler loads
                    // only when PCC and experience level are already chosen. For example, if the
                    // job title is picked first nothing loads yet, and the handler of the last of
                    // the three pickers does the load.
                    int? PCCId = viewModel.SelectedPCC.Value?.ID;
                    int? ExperienceLevelId = viewModel.SelectedExperienceLevel.Value?.ID;
                    if (PCCId != null && ExperienceLevelId != null)
                    {
                        viewModel.LoadTrainingPrograms(viewModel.SelectedJobTitle.Value.ID, (int)ExperienceLevelId, (int)PCCId);
                        // The program picker is enabled only after a load has been requested with
                        // a full set of three ids.
                        PickerTrainingProgram.IsEnabled = true;
                    }
                    // Validation runs whether or not programs were loaded, so the job title's
                    // message updates immediately.
                    ValidateJobTitle();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageJobTitles, AppResources.ButtonClose);
                }                

            };
            PickerJobTitle.SelectedIndexChanged += _PickerJobTitleHandler;

            // Follows the job title handler, but here experience level is the changed field and
            // the other two must already be set.
            _PickerExperienceLevelHandler = (sender, args) =>
            {
                try
                {
                    int? PCCId = viewModel.SelectedPCC.Value?.ID;
                    int? JobTitleId = viewModel.SelectedJobTitle.Value?.ID;
                    if (PCCId != null && JobTitleId != null)
                    {
                        viewModel.LoadTrainingPrograms((int)JobTitleId, viewModel.SelectedExperienceLevel.Value.ID, (int)PCCId);
                        PickerTrainingProgram.IsEnabled = true;
                    }
                    ValidateExperienceLevel();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageExperienceLevels, AppResources.ButtonClose);
                }                

            };
            PickerExperienceLevel.SelectedIndexChanged += _PickerExperienceLevelHandler;

            // Follows the job title handler, but here PCC is the changed field and job title plus
            // experience level must already be set.
            _PickerPCCHandler = (sender, args) =>
            {
                try
                {
                    int? ExperienceLevelId = viewModel.SelectedExperienceLevel.Value?.ID;
                    int? JobTitleId = viewModel.SelectedJobTitle.Value?.ID;
                    if (ExperienceLevelId != null && JobTitleId != null)
                    {
                        viewModel.LoadTrainingPrograms((int)JobTitleId, (int)ExperienceLevelId, viewModel.SelectedPCC.Value.ID);
                        PickerTrainingProgram.IsEnabled = true;
                    }
                    ValidatePCC();
                }
                catch(Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);
                }                

            };
            PickerPCC.SelectedIndexChanged += _PickerPCCHandler;

            _PickerTrainingProgramHandler = (sender, args) =>
            {
                try
                {
                    // Price and duration are copied only when a program is selected. If the
                    // selection becomes null, the previously shown values are left unchanged.
                    if (viewModel.SelectedTrainingProgram.Value != null)
                    {
                        viewModel.TotalPrice = viewModel.SelectedTrainingProgram.Value.TotalPrice;
                        viewModel.OverallDuration = viewModel.SelectedTrainingProgram.Value.OverallDuration;
                    }
                    ValidateTrainingProgram();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageTrainingProgram, AppResources.ButtonClose);
                }                

            };
            PickerTrainingProgram.SelectedIndexChanged += _PickerTrainingProgramHandler;

            _PickerIDTypeHandler = (sender, args) =>
            {
                try
                {
                    // Changing the type replaces the ID number's rules and length behavior. Only
                    // the type selection itself is validated here, so a number already typed is
                    // rechecked on its next text change or on submit.
                    AddIDNumberValidations();
                    ValidateIDType();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageIDNumberTypes, AppResources.ButtonClose);
                }                

            };
            PickerIDType.SelectedIndexChanged += _PickerIDTypeHandler;

            _EntryIDNumberHandler = (sender, args) =>
            {
                // A SelectedIndex of -1 means no type is chosen. The number is not validated then,
                // because its rules come from the type.
                if (PickerIDType.SelectedIndex > -1)
                {
                    ValidateIDTypeAndIDNumber();
                }
            };
            EntryIDNumber.TextChanged += _EntryIDNumberHandler;

            // Each text entry revalidates its own field on every keystroke, so its message appears
            // or clears as the user types.
            _EntryReferenceNumberHandler = (sender, args) =>
            {
                ValidateReferenceNumber();
            };
            EntryReferenceNumber.TextChanged += _EntryReferenceNumberHandler;

            _EntryNameHandler = (sender, args) =>
            {
                ValidateName();
            };
            EntryName.TextChanged += _EntryNameHandler;

            _EntryMobileHandler = (sender, args) =>
            {
                ValidateMobileNumber();
            };
            EntryMobile.TextChanged += _EntryMobileHandler;

            _EntryEmailHandler = (sender, args) =>
            {
                ValidateEmail();
            };
            EntryEmail.TextChanged += _EntryEmailHandler;
        }

        protected override void OnDisappearing()
        {
            // Every handler that ManageEventHandlers attached is detached here, so the next
            // appearance does not add a second copy of each handler.
            base.OnDisappearing();
            SwitchAcademicAffairs.Toggled -= _SwitchAcademicAffairsHandler;
            PickerJobTitle.SelectedIndexChanged -= _PickerJobTitleHandler;
            PickerExperienceLevel.SelectedIndexChanged -= _PickerExperienceLevelHandler;
            PickerPCC.SelectedIndexChanged -= _PickerPCCHandler;
            PickerTrainingProgram.SelectedIndexChanged -= _PickerTrainingProgramHandler;
            PickerIDType.SelectedIndexChanged -= _PickerIDTypeHandler; 
            EntryIDNumber.TextChanged -= _EntryIDNumberHandler;
            EntryReferenceNumber.TextChanged -= _EntryReferenceNumberHandler;
            EntryName.TextChanged -= _EntryNameHandler;
            EntryMobile.TextChanged -= _EntryMobileHandler;
            EntryEmail.TextChanged -= _EntryEmailHandler;
        }

        /// <summary>
        /// Submit runs in this order: field validation, the extra ID check, the connectivity check,
        /// then the request. Each check that fails shows an alert and stops before the network
        /// call.
        /// </summary>
        async void OnBtnSubmitTapped(object sender, EventArgs e)
        {
            TrainingRegistrationViewModel viewModel = (TrainingRegistrationViewModel)BindingContext;
            try
            {
                if (Validate())
                {
                    // National ID and iqama numbers both go through IsValidSaudiID after the field
                    // rules pass, and each type shows its own failure message. Passport and GCC ID
                    // numbers skip this extra check.
                    if (viewModel.SelectedIDNumberType.Value.ID == (int)IDType.NationalID)
                    {
                        if(!viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                        {
                            await DisplayAlert(AppResources.DashboardTrainingRegistration, AppResources.MessageIDValidation, AppResources.ButtonClose);
                            return;
                        }
                    }
                    else if (viewModel.SelectedIDNumberType.Value.ID == (int)IDType.Iqama && !viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                    {
                        await DisplayAlert(AppResources.DashboardTrainingRegistration, AppResources.MessageIqamaValidation, AppResources.ButtonClose);
                        return;
                    }

                    // Connectivity is checked only after local validation, so field errors are
                    // shown even when the device is offline.
                    if (!viewModel.IsInternetConnected())
                    {
                        await DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                        return;
                    }

                    // IsLoading is set only after all the early returns, so those returns never
                    // leave it on. The reset after the catch block runs after success, server
                    // error or exception alike.
                    viewModel.IsLoading = true;
                    // The view model itself is passed as the source of the registration data.
                    ApiResponse<TrainingProgramDetail> response = await viewModel.CreateNewTrainingRegisteration(viewModel);
                    if(response.IsSuccess)
                    {
                        await DisplayAlert(AppResources.DashboardTrainingRegistration, AppResources.MessageTrainingRegistrationCreated, AppResources.ButtonClose);
                        // Because the alert is awaited, navigation back to the root waits until
                        // the user closes the confirmation.
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        // The server's own error text is shown, and the form keeps its values for
                        // another attempt.
                        await DisplayAlert(AppResources.StringError, response.ErrorMessage, AppResources.ButtonClose);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Unexpected failures during submit are logged and reported with a
                // registration-specific message.
                await DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageRegisteration, AppResources.ButtonClose);
            }

            viewModel.IsLoading = false;
        }

        private bool Validate()
        {
            // Each group is evaluated into its own local before the results are combined. This way
            // every field runs its validation and shows its message, whereas a single && chain
            // would stop at the first failure.
            bool isTraineeInformationValid = ValidateTraineeInformation();
            bool isTrainingProgramInformationValid = ValidateTrainingProgramInformation();
            bool isPCCValid = ValidatePCC();
            bool isReferenceNumberValid = ValidateReferenceNumber();
            return isTraineeInformationValid && isTrainingProgramInformationValid && isPCCValid && isReferenceNumberValid;
        }

        private void AddValidations()
        {
            // Adds the fixed rules for each required field once per view model. The reference
            // number starts out required only when the view model's IsByTrainingDepartment is set;
            // otherwise it depends on the switch handler.
            TrainingRegistrationViewModel viewModel = (TrainingRegistrationViewModel)BindingContext;
            // The view model keeps its rules when the page appears again.
            if (viewModel.SelectedPCC.Validations.Count > 0)
                return;
            viewModel.SelectedPCC.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.SelectedIDNumberType.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField});
            viewModel.Name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField});
            // Email and mobile number each carry a format rule and a required rule, so a value can
            // fail on being empty or on its format.
            viewModel.Email.Validations.Add(new EmailRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat});
            viewModel.Email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField});
            viewModel.MobileNumber.Validations.Add(new MobileNumberRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat});
            viewModel.MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.SelectedJobTitle.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField});
            viewModel.SelectedExperienceLevel.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField});
            viewModel.SelectedTrainingProgram.Validations.Add(new IsNotNullRule<TrainingProgramDetail> { ValidationMessage = AppResources.StringRequiredField});

            if (viewModel.IsByTrainingDepartment)
            {
                viewModel.TrainingDeptReferenceNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField});
            }
        }

        /// <summary>
        /// Each recognised type first clears both the field rules and the entry behaviors, so the
        /// rules from a previously chosen type never stack with the new ones. National ID and iqama
        /// also cap input at 10 characters, while passport and GCC ID have no length cap. Any other
        /// type id leaves the previous rules in place.
        /// </summary>
        private void AddIDNumberValidations()
        {
            TrainingRegistrationViewModel viewModel = (TrainingRegistrationViewModel)BindingContext;
            switch (viewModel.SelectedIDNumberType.Value.ID)
            {
                case (int)IDType.NationalID:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new NationalIDRule<string> { ValidationMessage = AppResources.StringNationalIDFieldValidation });
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.Iqama:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new IqamaRule<string> { ValidationMessage = AppResources.StringIqamaFieldValidation });
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.Passport:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new PassportRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat});
                    break;

                case (int)IDType.GccId:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new GCCCitizenIDRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
                    break;
            }

        }

        /// <summary>
        /// Uses the same pattern of evaluating every part before combining, so all four trainee
        /// fields show their messages together.
        /// </summary>
        private bool ValidateTraineeInformation()
        {
            bool isIDValid = ValidateIDTypeAndIDNumber();
            bool isNameValid = ValidateName();
            bool isEmailValid = ValidateEmail();
            bool isMobileNumberValid = ValidateMobileNumber();
            return isIDValid && isNameValid && isEmailValid && isMobileNumberValid;
        }

        private bool ValidateIDType()
        {
            // Validates only the type selection, not the number typed for it.
            return ((TrainingRegistrationViewModel)BindingContext).SelectedIDNumberType.Validate();
        }

        private bool ValidateIDTypeAndIDNumber()
        {
            // When no valid type is selected, this returns false without validating the number, so
            // no message appears on the number field until a type exists.
            if (((TrainingRegistrationViewModel)BindingContext).SelectedIDNumberType.Validate())
            {
                return ValidateIDNumber();
            }

            return false;
        }

        private bool ValidateIDNumber()
        {
            // The result depends on the rules that AddIDNumberValidations attached for the current
            // type. If no type has been chosen yet, the field carries whatever rules it had
            // before.
            return ((TrainingRegistrationViewModel)BindingContext).IDNumber.Validate();
        }

        private bool ValidateName()
        {
            return ((TrainingRegistrationViewModel)BindingContext).Name.Validate();
        }

        private bool ValidateEmail()
        {
            return ((TrainingRegistrationViewModel)BindingContext).Email.Validate();
        }

        private bool ValidateMobileNumber()
        {
            return ((TrainingRegistrationViewModel)BindingContext).MobileNumber.Validate();
        }

        private bool ValidateTrainingProgramInformation()
        {
            // Evaluates all three before combining, so each program-related picker shows its
            // message on submit.
            bool isJobTitleValid = ValidateJobTitle();
            bool isExperienceLevelValid = ValidateExperienceLevel();
            bool isTrainingProgramValid = ValidateTrainingProgram();
            return isJobTitleValid && isExperienceLevelValid && isTrainingProgramValid;
        }

        private bool ValidateJobTitle()
        {
            return ((TrainingRegistrationViewModel)BindingContext).SelectedJobTitle.Validate();
        }

        private bool ValidateExperienceLevel()
        {
            return ((TrainingRegistrationViewModel)BindingContext).SelectedExperienceLevel.Validate();
        }

        private bool ValidateTrainingProgram()
        {
            return ((TrainingRegistrationViewModel)BindingContext).SelectedTrainingProgram.Validate();
        }

        private bool ValidatePCC()
        {
            // PCC is validated separately in Validate rather than inside the program group,
            // although it feeds the program lookup too.
            return ((TrainingRegistrationViewModel)BindingContext).SelectedPCC.Validate();
        }

        private bool ValidateReferenceNumber()
        {
            // Runs on every submit, and whether it can fail depends on the rules that the switch
            // or AddValidations put on the reference number.
            return ((TrainingRegistrationViewModel)BindingContext).TrainingDeptReferenceNumber.Validate();

        }
    }
}
