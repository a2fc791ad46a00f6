/*
 * Runs a three-step appointment booking form. Step 1 picks a business unit, category and service;
 * step 2 loads a booking calendar in a web view and reads back the chosen date and time; step 3
 * gathers personal or company details and passes the view model to ConfirmNewAppointmentPage. All
 * state lives in the NewAppointmentViewModel set as BindingContext in the constructor, which every
 * handler and step method casts back. OnAppearing checks the stored session, then either returns
 * to MobileNumberPage or loads data and attaches picker, entry and web-view handlers, which
 * OnDisappearing detaches through the fields holding each delegate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoDor.Resx;
using QuavoDor.Helpers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAppointmentPage : ContentPage
    {
        #region Private Variables
        /// <summary>
        /// Each handler is kept in a field so OnDisappearing can remove the same delegate instance;
        /// a freshly written lambda would not match, and -= would leave the attached one in place.
        /// </summary>
        private EventHandler _pickerAppointmentCategoryHandler;
        private EventHandler _PickerBusinessUnitHandler;
        private EventHandler _PickerServiceTypeHandler;
        private EventHandler _PickerForMeOrOthersHandler;
        private EventHandler _PickerIDTypeHandler;
        private EventHandler _PickerCompanyHandler;
        private EventHandler<TextChangedEventArgs> _EntryIDNumberHandler;
        private EventHandler<TextChangedEventArgs> _EntryFirstNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryFourthNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryMobileHandler;
        private EventHandler<TextChangedEventArgs> _EntryRequesterNameHandler;
        private EventHandler<TextChangedEventArgs> _EntryRequesterEmailHandler;
        private EventHandler<TextChangedEventArgs> _EntryRequesterContactNumberHandler;
        private EventHandler<WebNavigatingEventArgs> _calendarWebViewerNavigatingHandler;
        private EventHandler<WebNavigatedEventArgs> _calendarWebViewerNavigatedHandler;
        #endregion

        public NewAppointmentPage()
        {
            InitializeComponent();
            // The context must be set before HandleStep1SectionView, which casts it to add the
            // step 1 rules.
            BindingContext = new NewAppointmentViewModel();
            HandleStep1SectionView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                var viewModel = (NewAppointmentViewModel)BindingContext;

                DateTime expiryDate;
                // An expiry that fails to parse, including an empty one, does not end the session
                // by itself; only an empty SessionId or a parsed expiry earlier than DateTime.Now
                // does.
                bool canParse = DateTime.TryParse(Settings.SessionExpiryDate, out expiryDate);

                if (string.IsNullOrEmpty(Settings.SessionId) || (canParse && DateTime.Now > expiryDate))
                {
                    Settings.SessionId = string.Empty;
                    Settings.SessionExpiryDate = string.Empty;

                    // Neither call is awaited, so navigation to MobileNumberPage starts without
                    // waiting for the alert to be dismissed.
                    DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
                    Navigation.PushAsync(new MobileNumberPage());
                }
                else
                {
                    // The flag keeps lookup data from being reloaded every time the page
                    // reappears, for example on coming back from the confirmation page.
                    if (!viewModel.isDataLoaded)
                    {
                        viewModel.LoadData();
                    }

                    // Each appearance builds and attaches a fresh set of delegates, and
                    // OnDisappearing removes the set held in the fields, so the two calls pair up
                    // across repeated visits.
                    ManageEventHandlers();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePage, AppResources.ButtonClose);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // On the expired-session path ManageEventHandlers never ran, so these fields are null
            // or hold delegates already removed, and -= with such values changes nothing.
            PickerAppointmentCategory.SelectedIndexChanged -= _pickerAppointmentCategoryHandler;
            PickerBusinessUnit.SelectedIndexChanged -= _PickerBusinessUnitHandler;
            PickerServiceType.SelectedIndexChanged -= _PickerServiceTypeHandler;
            PickerForMeOrOthers.SelectedIndexChanged -= _PickerForMeOrOthersHandler;
            PickerIDType.SelectedIndexChanged -= _PickerIDTypeHandler;
            PickerCompany.SelectedIndexChanged -= _PickerCompanyHandler;

            EntryIDNumber.TextChanged -= _EntryIDNumberHandler;
            EntryFirstName.TextChanged -= _EntryFirstNameHandler;
            EntryFourthName.TextChanged -= _EntryFourthNameHandler;
            EntryMobile.TextChanged -= _EntryMobileHandler;
            EntryRequesterName.TextChanged -= _EntryRequesterNameHandler;
            EntryRequesterEmail.TextChanged -= _EntryRequesterEmailHandler;
            EntryRequesterContactNumber.TextChanged -= _EntryRequesterContactNumberHandler;

            calendarWebViewer.Navigating -= _calendarWebViewerNavigatingHandler;
            calendarWebViewer.Navigated -= _calendarWebViewerNavigatedHandler;
        }

        private void ManageEventHandlers()
        {
            // Every lambda below captures this one view model instance, the one created in the
            // constructor.
            var viewModel = (NewAppointmentViewModel)BindingContext;
            _pickerAppointmentCategoryHandler = new EventHandler((object sender, EventArgs args) =>
            {
                try
                {
                    // A category change reloads the service types, so the for-me-or-others choice
                    // is hidden until the service handler decides to show it again.
                    PickerForMeOrOthers.IsVisible = false;
                    if (viewModel.SelectedAppointmentCategory.Value != null)
                    {
                        // The null check covers a change to no selection, where there is no
                        // category ID to load services for.
                        viewModel.LoadServiceTypesForCategory(viewModel.SelectedAppointmentCategory.Value.ID);
                    }
                    // Index -1 means nothing is selected, so validation runs only for a real
                    // choice.
                    if (PickerAppointmentCategory.SelectedIndex >= 0)
                        ValidateAppointmentCategory();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageAppointmentCategory, AppResources.ButtonClose);
                }
            });
            PickerAppointmentCategory.SelectedIndexChanged += _pickerAppointmentCategoryHandler;

            _PickerBusinessUnitHandler = new EventHandler((object sender, EventArgs args) =>
            {
                try
                {
                    // Both loads key on the chosen business unit ID; a null selection throws here
                    // and is reported by the catch below.
                    viewModel.LoadRelatedBusinessUnitForSamplingCenter(viewModel.SelectedBusinessUnit.Value.BusinessUnitID);
                    viewModel.LoadAppointmnetCategoriesForBusinessUnit(viewModel.SelectedBusinessUnit.Value.BusinessUnitID);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);
                }
            });

            PickerBusinessUnit.SelectedIndexChanged += _PickerBusinessUnitHandler;

            _PickerServiceTypeHandler = new EventHandler((object sender, EventArgs args) =>
            {
                try
                {
                    if (viewModel.SelectedAppointmentService.Value != null)
                    {
                        // The type first mirrors the selected service; the for-me-or-others
                        // handler may overwrite it afterwards.
                        viewModel.AppointmentTypeID = viewModel.SelectedAppointmentService.Value.ID;
                        // Only the personal employment test offers the for-me-or-others choice. It
                        // is reset to the first entry each time, and that reset raises the picker's
                        // own handler.
                        if (viewModel.SelectedAppointmentService.Value.ID == (int)AppointmentTypes.PersonalEmploymentTest)
                        {
                            PickerForMeOrOthers.IsVisible = true;
                            PickerForMeOrOthers.SelectedIndex = 0;
                        }
                        else
                        {
                            PickerForMeOrOthers.IsVisible = false;
                        }
                    }

                    // Called after AppointmentTypeID may have changed, so whatever it derives sees
                    // the current type; it runs even when no service is selected.
                    viewModel.CheckIndividualOrCompany();
                    if (PickerServiceType.SelectedIndex >= 0)
                        ValidateAppointmentService();

                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.StringError, AppResources.ErrorMessageServiceType, AppResources.ButtonClose);
                }
            });
            PickerServiceType.SelectedIndexChanged += _PickerServiceTypeHandler;

            // The source is assigned in code each time handlers are wired rather than through a
            // binding.
            PickerForMeOrOthers.ItemsSource = viewModel.ForMeOrOthersList;

            _PickerForMeOrOthersHandler = new EventHandler((object sender, EventArgs args) =>
            {
                try
                {
                    // The index 0 branch also runs when the service handler resets this picker,
                    // restoring the service's own type.
                    if(PickerForMeOrOthers.SelectedIndex == 1)// For Someone
                    {
                        // Choosing the second entry books on someone else's behalf and switches
                        // the type to the company employment test. Choosing the first restores the
                        // type of the selected service, so the selected service must not be null
                        // here.
                        viewModel.AppointmentTypeID = (int)AppointmentTypes.CompanyEmploymentTest;
                        viewModel.CheckIndividualOrCompany();
                    }
                    else
                    {
                        viewModel.AppointmentTypeID = viewModel.SelectedAppointmentService.Value.ID;
                        viewModel.CheckIndividualOrCompany();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    DisplayAlert(AppResources.StringError, AppResources.ErrorMessageServiceType, AppResources.ButtonClose);
                }
            });
            PickerForMeOrOthers.SelectedIndexChanged += _PickerForMeOrOthersHandler;

            _PickerIDTypeHandler = new EventHandler((object sender, EventArgs args) =>
            {
                // ID-number rules depend on the chosen ID type, so they are added before the type
                // itself is validated.
                AddIDNumberValidations();
                ValidateIDType();
            });

            PickerIDType.SelectedIndexChanged += _PickerIDTypeHandler;

            _PickerCompanyHandler = new EventHandler((object sender, EventArgs args) =>
            {
                ValidateRelatedToBusinessUnit();

            });

            PickerCompany.SelectedIndexChanged += _PickerCompanyHandler;

            _EntryIDNumberHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                // The number is checked together with its type only once a type is chosen; -1
                // means none is.
                if (PickerIDType.SelectedIndex > -1)
                    ValidateIDTypeAndIDNumber();
            });

            EntryIDNumber.TextChanged += _EntryIDNumberHandler;

            _EntryFirstNameHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                // Each of these entry handlers validates its field on every text change, so errors
                // update while typing.
                ValidateFirstName();
            });

            EntryFirstName.TextChanged += _EntryFirstNameHandler;

            _EntryFourthNameHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                ValidateFourthName();
            });

            EntryFourthName.TextChanged += _EntryFourthNameHandler;

            _EntryMobileHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                ValidateMobileNumber();
            });

            EntryMobile.TextChanged += _EntryMobileHandler;

            _EntryRequesterNameHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                ValidateRequesterName();
            });

            EntryRequesterName.TextChanged += _EntryRequesterNameHandler;

            _EntryRequesterEmailHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                ValidateRequesterEmail();
            });

            EntryRequesterEmail.TextChanged += _EntryRequesterEmailHandler;

            _EntryRequesterContactNumberHandler = new EventHandler<TextChangedEventArgs>((object sender, TextChangedEventArgs args) =>
            {
                ValidateRequesterContactNumber();
            });

            EntryRequesterContactNumber.TextChanged += _EntryRequesterContactNumberHandler;

            _calendarWebViewerNavigatingHandler = new EventHandler<WebNavigatingEventArgs>((object sender, WebNavigatingEventArgs args) =>
            {
                // The flag is raised on every navigation inside the calendar page and cleared when
                // that navigation finishes.
                viewModel.IsLoading = true;
            });

            calendarWebViewer.Navigating += _calendarWebViewerNavigatingHandler;

            _calendarWebViewerNavigatedHandler = new EventHandler<WebNavigatedEventArgs>((object sender, WebNavigatedEventArgs args) =>
            {
                viewModel.IsLoading = false;
            });

            calendarWebViewer.Navigated += _calendarWebViewerNavigatedHandler;
        }

        private async void OnBtnFinishTapped(Object sender, System.EventArgs e)
        {
            try
            {
                // Reminder slots are trimmed against the chosen appointment time before the
                // confirmation page is shown.
                SetupReminderSlots();
                var viewModel = (NewAppointmentViewModel)BindingContext;

                // The two ifs test opposite values of IsIndividual, so each path runs its own
                // validation and pushes the confirmation page on success.
                if (viewModel.IsIndividual && ValidatePersonInformation())
                {
                    // National ID and Iqama both go through IsValidSaudiID but report different
                    // messages; any other ID type skips this check.
                    if (viewModel.SelectedIDNumberType.Value.ID == (int)IDType.NationalID)
                    {
                        if (!viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                        {
                            await DisplayAlert(AppResources.DashboardNewAppointment, AppResources.MessageIDValidation, AppResources.ButtonClose);
                            return;
                        }
                    }
                    else if (viewModel.SelectedIDNumberType.Value.ID == (int)IDType.Iqama)
                    {
                        if (!viewModel.IsValidSaudiID(viewModel.IDNumber.Value))
                        {
                            await DisplayAlert(AppResources.DashboardNewAppointment, AppResources.MessageIqamaValidation, AppResources.ButtonClose);
                            return;
                        }
                    }

                    // An empty middle name is dropped together with its space; first A, second
                    // empty, third C and fourth D give A C D.
                    string second = string.IsNullOrEmpty(viewModel.SecondName.Trim()) ? "" : viewModel.SecondName.Trim() + " ";
                    string third = string.IsNullOrEmpty(viewModel.ThirdName.Trim()) ? "" : viewModel.ThirdName.Trim() + " ";
                    // For an individual booking the requester fields are filled from the person's
                    // own mobile number and composed full name.
                    viewModel.RequesterContactNumber.Value = viewModel.MobileNumber.Value;
                    viewModel.RequesterName.Value = viewModel.FirstName.Value + " " + second + third + viewModel.FourthName.Value;

                    await Navigation.PushAsync(new ConfirmNewAppointmentPage(viewModel));
                }
                if (!viewModel.IsIndividual && ValidateCompanyInformation())
                {
                    await Navigation.PushAsync(new ConfirmNewAppointmentPage(viewModel));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageNewAppointment, AppResources.ButtonClose);
            }
        }

        private void OnBtnNextToStep2Tapped(Object sender, System.EventArgs e)
        {
            if (ValidateStep1())
            {
                HandleStep2SectionView();
            }
        }

        private async void OnBtnNextToStep3Tapped(Object sender, System.EventArgs e)
        {
            try
            {
                // The calendar page keeps the picked slot in a hidden field; the script result may
                // arrive wrapped in double quotes, which are stripped before use.
                string dateText = await calendarWebViewer.EvaluateJavascript("document.getElementById('hf_currentdatetime').value;");
                // With no slot picked, ValidateStep2 reports the missing choice and the user stays
                // on step 2.
                if (string.IsNullOrEmpty(dateText?.Replace("\"", "")))
                {
                    ValidateStep2();
                    return;
                }
                dateText = dateText.Replace("\"", "");
                var viewModel = (NewAppointmentViewModel)BindingContext;
                // The formats all put month before day and are parsed with the invariant culture,
                // so a value written day first would fail or give a different date.
                string[] formats = {"MM/dd/yyyy h:mm:ss tt", "M/d/yyyy h:mm:ss tt",
                                       "M/d/yyyy h:mm tt", "MM/dd/yyyy hh:mm:ss",
                                       "M/d/yyyy h:mm:ss", "M/d/yyyy hh:mm tt",
                                       "M/d/yyyy hh tt", "M/d/yyyy h:mm",
                                       "M/d/yyyy h:mm", "MM/dd/yyyy hh:mm",
                                       "M/dd/yyyy hh:mm"};
                DateTime date;
                // DateTimeStyles.None leaves the result unspecified in kind, treated as the
                // device's local time when later compared with DateTime.Now.
                bool parsed = DateTime.TryParseExact(dateText, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

                if (!parsed)
                {
                    await DisplayAlert(AppResources.StringError, "Error in date & time selection.", AppResources.ButtonClose);
                    return;
                }
                // The date is stored before the user confirms, so cancelling keeps this value
                // while staying on step 2.
                viewModel.AppointmentDateTime.Value = date;
                string onlyDateString = date.ToString("dd-MM-yyy");
                string onlyTimeString = date.ToString("hh:mm tt");
                // Date and time are formatted separately and inserted into the localized
                // confirmation text.
                string confirmMessage = string.Format(AppResources.MessageConfirmAppointmentDateTime, onlyDateString, onlyTimeString);
                bool confirmfinishProcess = await DisplayAlert(AppResources.StringAppointmentDateAndTime, confirmMessage, AppResources.ButtonConfirm, AppResources.ButtonCancel);
                if (confirmfinishProcess)
                {
                    // Step 3 opens only after the user accepts the date and time in the dialog.
                    HandleStep3SectionView();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageConfirmAppointment, AppResources.ButtonClose);
            }
        }

        private void OnBtnPreviousToStep1Tapped(Object sender, System.EventArgs e)
        {
            HandleStep1SectionView();
        }

        private void OnBtnPreviousToStep2Tapped(Object sender, System.EventArgs e)
        {
            HandleStep2SectionView();
        }

        private void SetupReminderSlots()
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;
            // The slot list is loaded before filtering, and the filter below removes items from
            // the same list it reads.
            viewModel.LoadReminderSlotList();
            DateTime now = DateTime.Now;
            DateTime appointmentDateTime = viewModel.AppointmentDateTime.Value;
            // The interval is the time left until the appointment; slot values are compared to it
            // in minutes.
            TimeSpan interval = appointmentDateTime.Subtract(now);

            List<ReminderSlot> items = viewModel.ReminderSlotList;

            for (int i = 0; i < items.Count; i++)
            {
                // A slot is dropped when its value exceeds the minutes left; with 90 minutes to
                // go, slots of 30, 60 and 120 keep 30 and 60. The i-- makes the loop recheck the
                // index that the next item slid into after removal.
                if (items[i].Value > interval.TotalMinutes)
                    viewModel.ReminderSlotList.Remove(viewModel.ReminderSlotList[i--]);
            }
        }

        private void SetupBookingCalendar()
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;
            // Loading is shown before the source is set; the Navigated handler clears it once the
            // page has loaded.
            viewModel.IsLoading = true;
            string calendarURL = "AppointmentCalendar.aspx?BusinessUnitID={0}&AppointmentTypeID={1}&AppointmentDateTime={2}&";
            string url = "https://calendar.example/ZALSALIN/";
            // A stored base URL replaces the default, and the page template is appended directly,
            // so the base has to end with a slash.
            string baseCalendarUrl = QuavoDor.Helpers.Settings.BaseCalendarUrl;
            if (!string.IsNullOrEmpty(baseCalendarUrl))
            {
                url = baseCalendarUrl;
            }
            url += calendarURL;
            var businessUnitID = viewModel.SelectedBusinessUnit.Value.BusinessUnitID;
            var appointmentTypeID = viewModel.AppointmentTypeID;
            // The calendar opens on today's date, written as MM/dd/yyyy in the invariant culture
            // to fill placeholder {2}.
            var appointmentDateTime = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var finalUrl = string.Format(url, businessUnitID, appointmentTypeID, appointmentDateTime);
            // Setting Source starts navigation, which raises the Navigating and Navigated handlers
            // attached in ManageEventHandlers.
            calendarWebViewer.Source = finalUrl;

        }

        private void HandleStep1SectionView()
        {
            FirstSection.IsVisible = true;
            SecondSection.IsVisible = false;
            ThirdSection.IsVisible = false;
            var viewModel = (NewAppointmentViewModel)BindingContext;
            // The three step 1 pickers get their required-field rules whenever this step is shown.
            AddStep1Validations(viewModel);
        }

        private void HandleStep2SectionView()
        {
            FirstSection.IsVisible = false;
            SecondSection.IsVisible = true;
            ThirdSection.IsVisible = false;
            var viewModel = (NewAppointmentViewModel)BindingContext;
            try
            {
                // Without a connection the calendar is not loaded, but the step 2 section is still
                // shown and its rules are still added.
                if (!viewModel.IsInternetConnected())
                {
                    DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                }
                else
                {
                    SetupBookingCalendar();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageAvailableAppointments, AppResources.ButtonClose);
            }

            // Step 2 rules are added even when loading the calendar failed and was caught above.
            AddStep2Validations(viewModel);
        }

        private void HandleStep3SectionView()
        {
            FirstSection.IsVisible = false;
            SecondSection.IsVisible = false;
            ThirdSection.IsVisible = true;
            var viewModel = (NewAppointmentViewModel)BindingContext;
            if (viewModel.IsIndividual)
            {
                PersonalInformationSection.IsVisible = true;
                CompanyInformationSection.IsVisible = false;

                // Stored profile values are filled before the rules are reset.
                LoadPersonalInformation(viewModel);
                // Both rule sets are cleared before the individual ones are added, so rules from
                // an earlier visit or from the company branch do not stay on hidden fields.
                RemoveCompanyValidations(viewModel);
                RemovePersonValidations(viewModel);
                AddPersonValidations(viewModel);
                // The clearing above also drops the ID-number rules of a type already chosen or pre-filled.
                if (viewModel.SelectedIDNumberType.Value != null)
                    AddIDNumberValidations();
            }
            else
            {
                PersonalInformationSection.IsVisible = false;
                CompanyInformationSection.IsVisible = true;
                // On the company branch this fills the requester name and contact number from
                // stored settings.
                LoadPersonalInformation(viewModel);
                RemovePersonValidations(viewModel);
                // Same reset as the individual branch, ending with only the company rules in
                // place.
                RemoveCompanyValidations(viewModel);
                AddCompanyValidations(viewModel);
                // The related business units come from the business unit picker's handler; an
                // empty list means no company can be chosen for that unit, so the user is warned.
                if (viewModel.RelatedToBusinessUnits.Any() == false)
                {
                    var message = String.Format(AppResources.MessageNoBUForPCC, viewModel.SelectedBusinessUnit.Value.BusinessUnitName);
                    DisplayAlert(AppResources.DashboardNewAppointment, message, AppResources.ButtonClose);
                }
            }
        }

        private void LoadPersonalInformation(NewAppointmentViewModel viewModel)
        {
            try
            {
                if (viewModel.IsIndividual)
                {
                    // A stored type of zero or less means none was saved; a positive ID is applied
                    // only if it matches a loaded ID type.
                    int IDNumberTypeID = Settings.IDNumberType;
                    if (IDNumberTypeID > 0)
                    {
                        if(viewModel.IDNumberTypes != null)
                        {
                            var idNumberType = viewModel.IDNumberTypes.Where(x => x.ID == IDNumberTypeID).FirstOrDefault();
                            if (idNumberType != null)
                            {
                                viewModel.SelectedIDNumberType.Value = idNumberType;
                                AddIDNumberValidations();
                            }
                        }                        
                    }
                    // Only non-empty stored values overwrite the form, so fields with nothing
                    // saved keep what the user entered.
                    if (!string.IsNullOrEmpty(Settings.IDNumber))
                    {
                        viewModel.IDNumber.Value = Settings.IDNumber;
                    }
                    if (!string.IsNullOrEmpty(Settings.FirstName))
                    {
                        viewModel.FirstName.Value = Settings.FirstName;
                    }
                    if (!string.IsNullOrEmpty(Settings.FourthName))
                    {
                        viewModel.FourthName.Value = Settings.FourthName;
                    }
                    if (!string.IsNullOrEmpty(Settings.MobileNumber))
                    {
                        viewModel.MobileNumber.Value = Settings.MobileNumber;
                        // A stored mobile number locks the field, so the booking uses the saved
                        // number.
                        EntryMobile.IsEnabled = false;
                    }

                    // Second and third names are copied even when empty, because the finish
                    // handler trims them and leaves out empty ones.
                    viewModel.SecondName = Settings.SecondName;
                    viewModel.ThirdName = Settings.ThirdName;
                }
                else
                {
                    if (!string.IsNullOrEmpty(Settings.RequesterName))
                    {
                        viewModel.RequesterName.Value = Settings.RequesterName;
                    }
                    if (!string.IsNullOrEmpty(Settings.RequesterContactNumber))
                    {
                        viewModel.RequesterContactNumber.Value = Settings.RequesterContactNumber;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePersonalInformation, AppResources.ButtonClose);
            }

        }

        private void AddStep1Validations(NewAppointmentViewModel viewModel)
        {
            // Each step 1 picker gets a required-field rule, so submitting with no business unit,
            // category or service fails validation.
            viewModel.SelectedBusinessUnit.Validations.Add(new IsNotNullRule<AppointmentCategoryBusinessUnitModel> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.SelectedAppointmentCategory.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.SelectedAppointmentService.Validations.Add(new IsNotNullRule<AppointmentType> { ValidationMessage = AppResources.StringRequiredField });
        }
    }
}
