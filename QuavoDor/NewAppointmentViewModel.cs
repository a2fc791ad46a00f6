/*
 * Backs a form for booking a new appointment. It holds the lookup lists the user picks from
 * (business units, categories, services, ID number types, organizations, reminder slots), the
 * user's choices and typed values, and it turns them into a NewAppointment request. LoadData fills
 * the starting lists. LoadAppointmnetCategoriesForBusinessUnit, LoadServiceTypesForCategory and
 * LoadRelatedBusinessUnitForSamplingCenter refill the dependent lists as the user picks, and
 * CheckIndividualOrCompany sets IsIndividual once a service is picked. The business unit,
 * category, ID type and service loaders read the cached UISettings.LookupsList first and call
 * LookupsService only when that cache is null or empty; every service failure is shown as an alert
 * instead of being thrown. CreateNewAppointment then reads all the values and sends one request
 * through AppointmentService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuavoDor.Resx;

namespace QuavoDor
{
    public class NewAppointmentViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Holds one entry per BusinessUnitID, taken from rows that each pair a business unit with
        /// an appointment category. The category fields of an entry describe only the first such
        /// row.
        /// </summary>
        private List<AppointmentCategoryBusinessUnitModel> _BusinessUnits;
        /// <summary>
        /// CreateNewAppointment reads BusinessUnitID from this Value without a null check, so a
        /// business unit must be picked before that call.
        /// </summary>
        private ValidatableObject<AppointmentCategoryBusinessUnitModel> _selectedBusinessUnit;

        /// <summary>
        /// Refilled by LoadServiceTypesForCategory with only the types of one category. The company
        /// employment test is never included.
        /// </summary>
        private List<AppointmentType> _AppointmentServices;
        private ValidatableObject<AppointmentType> _selectedAppointmentService;

        /// <summary>
        /// Read by CheckIndividualOrCompany and CreateNewAppointment. No code in this class copies
        /// it from SelectedAppointmentService, so callers set it along with that selection.
        /// </summary>
        private int _AppointmentTypeID;

        /// <summary>
        /// Rows for one business unit, reshaped into LookupResponse by
        /// LoadAppointmnetCategoriesForBusinessUnit.
        /// </summary>
        private List<LookupResponse> _AppointmentCategories;
        private ValidatableObject<LookupResponse> _selectedAppointmentCategory;

        private ValidatableObject<DateTime> _AppointmentDateTime;

        /// <summary>
        /// When this comes from the cache it is the same list instance as
        /// UISettings.LookupsList.IDNumberTypes, not a copy.
        /// </summary>
        private List<LookupResponse> _IDNumberTypes;
        private ValidatableObject<LookupResponse> _selectedIDNumberType;

        /// <summary>
        /// Entered values that need checking are wrapped in ValidatableObject, and the request
        /// takes each one's Value.
        /// </summary>
        private ValidatableObject<string> _IDNumber;
        private ValidatableObject<string> _FirstName;
        /// <summary>
        /// The second and third names are plain strings, not ValidatableObject, and are sent to the
        /// request exactly as entered.
        /// </summary>
        private string _SecondName;
        private string _ThirdName;
        private ValidatableObject<string> _FourthName;
        private ValidatableObject<string> _MobileNumber;

        /// <summary>
        /// Only the company employment test sends this entered count. Every other selected service
        /// sends 1 (see CreateNewAppointment).
        /// </summary>
        private ValidatableObject<int> _NumberOfTests;

        /// <summary>
        /// Organizations of the sampling centre last loaded. A service error leaves the earlier
        /// list in place, and an exception replaces it with an empty one.
        /// </summary>
        private List<LookupResponse> _RelatedToBusinessUnits;
        private ValidatableObject<LookupResponse> _selectedRelatedToBusinessUnit;

        /// <summary>
        /// Free text copied straight into the request's RelatedToBusinessUnitLocation.
        /// </summary>
        private string _RelatedToBusinessUnitLocation;

        /// <summary>
        /// Requester details are copied into the request as entered.
        /// </summary>
        private ValidatableObject<string> _RequesterName;
        private ValidatableObject<string> _RequesterEmail;
        private ValidatableObject<string> _RequesterContactNumber;

        /// <summary>
        /// Two localized strings, For Me first, built by LoadForMeOthersList.
        /// </summary>
        private List<string> _ForMeOrOthersList;

        /// <summary>
        /// Each slot's Value is a number of minutes before the appointment, from 0 to 1440 (see
        /// LoadReminderSlotList).
        /// </summary>
        private List<ReminderSlot> _ReminderSlotList;
        private ReminderSlot _selectedReminderSlot;

        private bool _RemindMe;

        /// <summary>
        /// Raised by the business unit, ID type, category and service type loaders before a service
        /// request, and lowered after it. Their cache paths and the organization loader leave it
        /// alone.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Written only by CheckIndividualOrCompany. As a bool field it starts false until that
        /// runs with a service selected.
        /// </summary>
        private bool _isIndividual;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates every ValidatableObject up front so that bindings and CreateNewAppointment can
        /// read .Value without first checking the wrapper. The lookup lists stay null until their
        /// loaders run.
        /// </summary>
        public NewAppointmentViewModel() : base(false)
        {
            _selectedBusinessUnit = new ValidatableObject<AppointmentCategoryBusinessUnitModel>();
            _selectedAppointmentCategory = new ValidatableObject<LookupResponse>();
            _selectedAppointmentService = new ValidatableObject<AppointmentType>();
            _AppointmentDateTime = new ValidatableObject<DateTime>();

            _selectedIDNumberType = new ValidatableObject<LookupResponse>();
            _IDNumber = new ValidatableObject<string>();
            _FirstName = new ValidatableObject<string>();
            _FourthName = new ValidatableObject<string>();
            _MobileNumber = new ValidatableObject<string>();

            _NumberOfTests = new ValidatableObject<int>();

            _selectedRelatedToBusinessUnit = new ValidatableObject<LookupResponse>();

            _RequesterName = new ValidatableObject<string>();
            _RequesterEmail = new ValidatableObject<string>();
            _RequesterContactNumber = new ValidatableObject<string>();

            // The default slot is its own instance with Value 0. It is not the Value 0 entry that
            // LoadReminderSlotList builds later.
            _selectedReminderSlot = new ReminderSlot()
            {
                Value = 0 // reminder start on Time
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Reminder slots for notification
        /// </summary>
        public List<ReminderSlot> ReminderSlotList
        {
            get
            {
                return _ReminderSlotList;
            }
            set
            {
                SetProperty(ref _ReminderSlotList, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected Reminder slot for notification
        /// </summary>
        public ReminderSlot SelectedReminderSlot
        {
            get
            {
                return _selectedReminderSlot;
            }
            set
            {
                SetProperty(ref _selectedReminderSlot, value);
            }
        }

        /// <summary>
        /// Gets or sets if you wants to get notified
        /// </summary>
        public bool RemindMe
        {
            get
            {
                return _RemindMe;
            }
            set
            {
                SetProperty(ref _RemindMe, value);
            }
        }

        /// <summary>
        /// Gets or sets the list of choices that for Me or For Others
        /// </summary>
        public List<string> ForMeOrOthersList
        {
            get
            {
                return _ForMeOrOthersList;
            }
            set
            {
                SetProperty(ref _ForMeOrOthersList, value);
            }
        }

        /// <summary>
        /// Gets or sets the Appointment Type identifier
        /// </summary>
        public int AppointmentTypeID
        {
            get
            {
                return _AppointmentTypeID;
            }
            // Setting this alone does not recompute IsIndividual; CheckIndividualOrCompany has to
            // run afterwards.
            set
            {
                SetProperty(ref _AppointmentTypeID, value);
            }
        }

        /// <summary>
        /// Gets or sets the IsLoading
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        /// <summary>
        /// Gets or sets List of Appointment Services
        /// </summary>
        public List<AppointmentType> AppointmentServices
        {
            get
            {
                return _AppointmentServices;
            }
            set
            {
                SetProperty(ref _AppointmentServices, value);
            }
        }

        /// <summary>
        /// Gets or sets seleceted Appointment Service
        /// </summary>
        public ValidatableObject<AppointmentType> SelectedAppointmentService
        {
            get
            {
                return _selectedAppointmentService;
            }
            set
            {
                // This setter swaps the whole wrapper. CheckIndividualOrCompany and
                // CreateNewAppointment read the Value of whichever wrapper is current.
                SetProperty(ref _selectedAppointmentService, value);
            }
        }

        /// <summary>
        /// Gets or sets List of appointments Categories
        /// </summary>
        public List<LookupResponse> AppointmentCategories
        {
            get
            {
                return _AppointmentCategories;
            }
            set
            {
                SetProperty(ref _AppointmentCategories, value);
            }
        }

        /// <summary>
        /// Gets or sets selected Appointment Category
        /// </summary>
        public ValidatableObject<LookupResponse> SelectedAppointmentCategory
        {
            get
            {
                return _selectedAppointmentCategory;
            }
            set
            {
                SetProperty(ref _selectedAppointmentCategory, value);
            }
        }

        /// <summary>
        /// Gets or sets List of Business units
        /// </summary>
        public List<AppointmentCategoryBusinessUnitModel> BusinessUnits
        {
            get 
            { 
                return _BusinessUnits; 
            }
            set 
            { 
                SetProperty(ref _BusinessUnits, value); 
            }
        }

        /// <summary>
        /// Gets or sets slected business unit
        /// </summary>
        public ValidatableObject<AppointmentCategoryBusinessUnitModel> SelectedBusinessUnit
        {
            get 
            { 
                return _selectedBusinessUnit; 
            }
            set 
            { 
                SetProperty(ref _selectedBusinessUnit, value); 
            }
        }

        /// <summary>
        /// Gets or sets the appointment date and time
        /// </summary>
        public ValidatableObject<DateTime> AppointmentDateTime
        {
            get 
            { 
                return _AppointmentDateTime; 
            }
            set 
            { 
                SetProperty(ref _AppointmentDateTime, value); 
            }
        }

        /// <summary>
        /// Gets or sets list of ID number types
        /// </summary>
        public List<LookupResponse> IDNumberTypes
        {
            get 
            { 
                return _IDNumberTypes; 
            }
            set 
            { 
                SetProperty(ref _IDNumberTypes, value);
            }
        }

        /// <summary>
        /// Gets or sets selected ID number type
        /// </summary>
        public ValidatableObject<LookupResponse> SelectedIDNumberType
        {
            get 
            { 
                return _selectedIDNumberType; 
            }
            set 
            { 
                SetProperty(ref _selectedIDNumberType, value);
            }
        }

        /// <summary>
        /// Gets or sets ID Number
        /// </summary>
        public ValidatableObject<string> IDNumber
        {
            get
            {
                return _IDNumber;
            }
            set
            {
                SetProperty(ref _IDNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the FirstName
        /// </summary>
        public ValidatableObject<string> FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                SetProperty(ref _FirstName, value);
            }
        }

        /// <summary>
        /// Gets or sets the SecondName
        /// </summary>
        public string SecondName
        {
            get
            {
                return _SecondName;
            }
            set
            {
                // Unlike FirstName and FourthName, this name has no ValidatableObject wrapper.
                SetProperty(ref _SecondName, value);
            }
        }

        /// <summary>
        /// Gets or sets the ThirdName
        /// </summary>
        public string ThirdName
        {
            get
            {
                return _ThirdName;
            }
            set
            {
                SetProperty(ref _ThirdName, value);
            }
        }

        /// <summary>
        /// Gets or sets the FourthName
        /// </summary>
        public ValidatableObject<string> FourthName
        {
            get
            {
                return _FourthName;
            }
            set
            {
                SetProperty(ref _FourthName, value);
            }
        }

        /// <summary>
        /// Gets or sets the Mobile Number
        /// </summary>
        public ValidatableObject<string> MobileNumber
        {
            get
            {
                return _MobileNumber;
            }
            set
            {
                SetProperty(ref _MobileNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of tests
        /// </summary>
        public ValidatableObject<int> NumberOfTests
        {
            get 
            { 
                return _NumberOfTests; 
            }
            set 
            { 
                SetProperty(ref _NumberOfTests, value);
            }
        }

        /// <summary>
        /// Gets or sets list of Organizations within sampling centners.
        /// </summary>
        public List<LookupResponse> RelatedToBusinessUnits
        {
            get
            {
                return _RelatedToBusinessUnits;
            }
            set
            {
                SetProperty(ref _RelatedToBusinessUnits, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected list of Organizations within sampling center.
        /// </summary>
        public ValidatableObject<LookupResponse> SelectedRelatedToBusinessUnit
        {
            get
            {
                return _selectedRelatedToBusinessUnit;
            }
            set
            {
                SetProperty(ref _selectedRelatedToBusinessUnit, value);
            }
        }

        /// <summary>
        /// Gets or sets the Related To Business Unit Location
        /// </summary>
        public string RelatedToBusinessUnitLocation
        {
            get 
            { 
                return _RelatedToBusinessUnitLocation; 
            }
            set 
            { 
                SetProperty(ref _RelatedToBusinessUnitLocation, value); 
            }
        }

        /// <summary>
        /// Gets or sets the Requester Name
        /// </summary>
        public ValidatableObject<string> RequesterName
        {
            get
            {
                return _RequesterName;
            }
            set
            {
                SetProperty(ref _RequesterName, value);
            }
        }

        /// <summary>
        /// Gets or sets the RequesterEmail
        /// </summary>
        public ValidatableObject<string> RequesterEmail
        {
            get
            {
                return _RequesterEmail;
            }
            set
            {
                SetProperty(ref _RequesterEmail, value);
            }
        }

        /// <summary>
        /// Gets or sets the RequesterContactNumber
        /// </summary>
        public ValidatableObject<string> RequesterContactNumber
        {
            get
            {
                return _RequesterContactNumber;
            }
            set
            {
                SetProperty(ref _RequesterContactNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the appointment is for an individual
        /// </summary>
        public bool IsIndividual
        {
            get
            {
                return _isIndividual;
            }
            set
            {
                // The only writer in this class is CheckIndividualOrCompany.
                SetProperty(ref _isIndividual, value);
            }
        }
        #endregion 

        #region Methods

        /// <summary>
        /// Starts loading the first lookups, but only when the device is online. Offline, it shows
        /// an alert and returns without touching any list or isDataLoaded.
        /// </summary>
        public void LoadData()
        {
            if (!IsInternetConnected())
            {
                // The alert's Task is not awaited, so the method returns while the alert is still
                // open.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
               AppResources.StringInternetUnavailable,
               AppResources.MessageInternetDisconnection,
               AppResources.ButtonClose);
                return;
            }

            // Both lookup loaders are async void and return to this method at their first await.
            // When either falls back to the service, isDataLoaded is set below while its request
            // is still pending. When both come from the cache, they finish before that line.
            LoadDataForIDNumberTypes();
            LoadDataForBusinessUnitsClinics();
            // The two local lists are built right away and need no network or cache.
            LoadForMeOthersList();
            LoadReminderSlotList();
            isDataLoaded = true;
        }

        /// <summary>
        /// Load business units, that is taking from lookups / cash, if not exist will be taken from API.
        /// </summary>
        private async void LoadDataForBusinessUnitsClinics()
        {
            // The cache is used only when it exists and holds at least one row; an empty cached
            // list falls through to the service call.
            if (UISettings.LookupsList != null && UISettings.LookupsList.AppointmentCategoryBusinessUnitModels != null
               && UISettings.LookupsList.AppointmentCategoryBusinessUnitModels.Any())
            {
                // Grouping by BusinessUnitID keeps the first row of each unit in source order. For
                // example, rows (unit 3, category 1), (unit 3, category 2), (unit 5, category 1)
                // give two entries: unit 3 with category 1, and unit 5. Each group has at least
                // one row, so FirstOrDefault never yields null here.
                BusinessUnits = UISettings.LookupsList.AppointmentCategoryBusinessUnitModels
                .GroupBy(b => b.BusinessUnitID).Select(c => c.FirstOrDefault()).ToList();
            }
            else
            {
                // Set before the request and cleared after the try/catch, so it drops after
                // success, a failure result or a caught exception alike.
                IsLoading = true;
                try
                {
                    LookupsService service = new LookupsService();
                    // The result is not stored back into UISettings.LookupsList, so
                    // LoadAppointmnetCategoriesForBusinessUnit makes this same request again when
                    // the cache is empty.
                    var result = await service.GetAppointmnetCategoriesBusinessUnits();
                    if (result.IsSuccess)
                    {
                        // The same first-row-per-unit grouping as the cache path.
                        BusinessUnits = result.Data.GroupBy(b => b.BusinessUnitID).Select(c => c.FirstOrDefault()).ToList();
                    }
                    else
                    {
                        // On a failure result BusinessUnits keeps its earlier value, which is null
                        // on a first load.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed; the user sees a fixed resource
                    // message, not the exception text.
                    Logger.Log(ex);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Gets the id number types list.
        /// </summary>
        private async void LoadDataForIDNumberTypes()
        {
            // The same cache-first rule as the business unit loader: null or empty falls through
            // to the service.
            if (UISettings.LookupsList != null && UISettings.LookupsList.IDNumberTypes != null && UISettings.LookupsList.IDNumberTypes.Any())
            {
                IDNumberTypes = UISettings.LookupsList.IDNumberTypes;
            }
            else
            {
                IsLoading = true;
                try
                {
                    LookupsService service = new LookupsService();
                    // A successful result is used as returned, with no filtering or grouping.
                    var result = await service.GetIDNumberTypes();
                    if (result.IsSuccess)
                    {
                        IDNumberTypes = result.Data;
                    }
                    else
                    {
                        // A failure result leaves IDNumberTypes unchanged and shows the service's
                        // own error message.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        AppResources.ErrorMessage, AppResources.ErrorMessageIDNumberTypes, AppResources.ButtonClose);
                }
                // Cleared whether the request succeeded, failed or threw, because the catch above
                // swallows every exception.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Gets the Appointmnet Categories For Business Unit.
        /// </summary>
        public async void LoadAppointmnetCategoriesForBusinessUnit(int businessUnitID)
        {
            // Builds the category list for one business unit from the same unit-category rows the
            // business unit loader uses. For example, businessUnitID 3 with the rows shown at the
            // grouping above gives categories 1 and 2. A unit with no rows gives an empty list,
            // and repeated unit-category rows give repeated categories.
            if (UISettings.LookupsList != null &&
                UISettings.LookupsList.AppointmentCategoryBusinessUnitModels != null &&
                UISettings.LookupsList.AppointmentCategoryBusinessUnitModels.Any())
            {
                AppointmentCategories = UISettings.LookupsList.AppointmentCategoryBusinessUnitModels
                .Where(a => a.BusinessUnitID == businessUnitID)
                .Select(a => {
                    // Each row becomes a new LookupResponse holding the category id and its three
                    // name fields. This gives categories the same shape as the ID number types and
                    // organizations.
                    LookupResponse AppCategory = new LookupResponse();
                    AppCategory.ID = a.AppointmentCategoryID;
                    AppCategory.Value = a.AppointmentCategoryName;
                    AppCategory.Value_Ar = a.AppointmentCategoryName_Ar;
                    AppCategory.Value_En = a.AppointmentCategoryName_En;
                    return AppCategory;
                }).ToList();
            }
            else
            {
                // Raised only on the service path. It is cleared after the try/catch, whatever the
                // result.
                IsLoading = true;
                try
                {
                    LookupsService service = new LookupsService();
                    // Fetches every unit-category row again and filters for the one unit on the
                    // device.
                    var result = await service.GetAppointmnetCategoriesBusinessUnits();
                    if (result.IsSuccess)
                    {
                        // The same reshaping as the cache path above; Value reads the name from
                        // Value_Ar and Value_En.
                        AppointmentCategories = result.Data.Where(a => a.BusinessUnitID == businessUnitID)
                        .Select(a => {
                            LookupResponse AppCategory = new LookupResponse();
                            AppCategory.ID = a.AppointmentCategoryID;
                            AppCategory.Value = a.AppointmentCategoryName;
                            AppCategory.Value_Ar = a.AppointmentCategoryName_Ar;
                            AppCategory.Value_En = a.AppointmentCategoryName_En;
                            return AppCategory;
                        }).ToList();
                    }
                    else
                    {
                        // A failure result keeps the earlier category list, which may belong to a
                        // business unit picked before.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed, with a category-specific message for the user.
                    Logger.Log(ex);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        AppResources.ErrorMessage, AppResources.ErrorMessageAppointmentCategory, AppResources.ButtonClose);
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Loads the service types for catogory.
        /// </summary>
        public async void LoadServiceTypesForCategory(int appointmentCategoryID)
        {
            // The whole body sits in one try, so an exception from either the cache path or the
            // service path ends up in the catch below.
            try
            {
                if (UISettings.LookupsList != null && UISettings.LookupsList.AppointmentTypes != null && UISettings.LookupsList.AppointmentTypes.Any())
                {
                    // The company employment test is always left out of the service list, in both
                    // the cache and the service path. The cache path returns straight away, and IsLoading is not
                    // touched.
                    AppointmentServices = UISettings.LookupsList.AppointmentTypes.Where(x => x.CategoryID == appointmentCategoryID && x.ID != (int)AppointmentTypes.CompanyEmploymentTest).ToList();
                    return;
                }
                else
                {
                    // Connectivity is checked only when the cache cannot be used. Offline, the
                    // method returns before IsLoading is raised.
                    if (!IsInternetConnected())
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.StringInternetUnavailable,
                       AppResources.MessageInternetDisconnection,
                       AppResources.ButtonClose);
                        return;
                    }

                    // From here on, the line after the catch clears IsLoading on success, on a
                    // failure result and after a caught exception.
                    IsLoading = true;
                    LookupsService service = new LookupsService();
                    // Fetches every appointment type and filters by category on the device, so the
                    // category is not passed to the service.
                    var result = await service.GetAppointmentTypes();
                    if (result.IsSuccess)
                    {
                        // The same filter as the cache path: matching CategoryID, and never the
                        // company employment test.
                        AppointmentServices = result.Data.Where(x => x.CategoryID == appointmentCategoryID && x.ID != (int)AppointmentTypes.CompanyEmploymentTest).ToList();
                    }
                    else
                    {
                        // A failure result keeps the earlier AppointmentServices list.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported with the same ErrorMessagePCCs message the
                // business unit loader uses.
                Logger.Log(ex);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                       AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Loads the  organizations within sampling center or PCC.
        /// </summary>
        public async void LoadRelatedBusinessUnitForSamplingCenter(int? SamplingCenterID)
        {
            // Unlike the other lookups, organizations are never read from UISettings.LookupsList.
            // Every call goes to the service, and IsLoading is never set here.
            try
            {
                // Connectivity is checked before the id, so a null id while offline still shows
                // the alert.
                if (!IsInternetConnected())
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
               AppResources.StringInternetUnavailable,
               AppResources.MessageInternetDisconnection,
               AppResources.ButtonClose);
                    return;
                }

                // A missing centre id returns without changing RelatedToBusinessUnits, so the
                // earlier list stays.
                if (!SamplingCenterID.HasValue)
                {
                    return;
                }

                LookupsService service = new LookupsService();
                var result = await service.GetSamplingCenterOrganizations(SamplingCenterID, 30);
                if (result.IsSuccess)
                {
                    // A successful result replaces the whole list.
                    RelatedToBusinessUnits = result.Data;
                }
                else
                {
                    // A failure result leaves the earlier list in place, unlike the exception path
                    // below.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }

            }
            catch (Exception ex)
            {
                // The previous centre's organizations are dropped, so none of them can be booked
                // for this centre.
                Logger.Log(ex);
                RelatedToBusinessUnits = new List<LookupResponse>();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                    AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);
            }
        }

        /// <summary>
        /// Returns at once, leaving IsIndividual as it was, when no service is selected. Otherwise
        /// it decides from AppointmentTypeID alone.
        /// </summary>
        public void CheckIndividualOrCompany()
        {
            if (SelectedAppointmentService.Value == null)
                return;

            // The company employment test and the company mobile lab visit mark a company booking
            // and every other type an individual one. The check reads AppointmentTypeID, so that
            // property must already be set for the selected service before this is called.
            if (AppointmentTypeID == (int)AppointmentTypes.CompanyEmploymentTest
                || AppointmentTypeID == (int)AppointmentTypes.CompanyMobileLabVisit)
                IsIndividual = false;
            else
                IsIndividual = true;
        }

        /// <summary>
        /// Creates the new appointment.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentDetail>>> CreateNewAppointment(NewAppointmentViewModel viewModel)
        {
            // Every value comes from the viewModel argument, not from this instance. Callers may
            // pass this same object or another one.
            AppointmentService service = new AppointmentService();
            // Starts from the entered count; the check below may replace it.
            int NumberOfTests = viewModel.NumberOfTests.Value;
            // Only the company employment test keeps the entered number of tests; every other
            // selected type sends 1. With no service selected the entered value is sent unchanged,
            // e.g. NumberOfTests.Value 5 with the company mobile lab visit becomes 1, and with the
            // company employment test stays 5.
            if (viewModel.SelectedAppointmentService.Value != null && viewModel.AppointmentTypeID != (int)AppointmentTypes.CompanyEmploymentTest)
            {
                NumberOfTests = 1;
            }
            // The channel is always Mobile. BusinessUnitID is read from SelectedBusinessUnit.Value
            // with no null check, so a business unit must be picked first. The optional
            // organization and ID type use ?. and send null when nothing is picked.
            NewAppointment newAppointmentRequest = new NewAppointment
            {
                AppointmentChannelID = (int)AppointmentChannel.Mobile,
                AppointmentTypeID = viewModel.AppointmentTypeID,
                AppointmentDateTime = viewModel.AppointmentDateTime.Value,
                BusinessUnitID = viewModel.SelectedBusinessUnit.Value.BusinessUnitID,
                RelatedToBusinessUnitID = viewModel.SelectedRelatedToBusinessUnit.Value?.ID,
                IDNumberType = viewModel.SelectedIDNumberType.Value?.ID,
                IDNumber = viewModel.IDNumber.Value,
                FirstName = viewModel.FirstName.Value,
                SecondName = viewModel.SecondName,
                ThirdName = viewModel.ThirdName,
                FourthName = viewModel.FourthName.Value,
                MobileNumber = viewModel.MobileNumber.Value,
                RelatedToBusinessUnitLocation = viewModel.RelatedToBusinessUnitLocation,
                NumberOfTests = NumberOfTests,
                RequesterName = viewModel.RequesterName.Value,
                RequesterEmail = viewModel.RequesterEmail.Value,
                RequesterContactNumber = viewModel.RequesterContactNumber.Value
            };
            // No try/catch, alert or IsLoading handling here: the response goes back to the caller
            // as is, and any exception from the service reaches the awaiting caller.
            return await service.CreateAppointment(newAppointmentRequest);
        }

        /// <summary>
        /// Called when [culture changed].
        /// </summary>
        /// <param name="culture">The culture.</param>
        protected override void OnCultureChanged(System.Globalization.CultureInfo culture)
        {

        }

        /// <summary>
        /// Load the For Me or For Others list
        /// </summary>
        private void LoadForMeOthersList()
        {
            // Builds a new list on every call from the current culture's resources. For Me is at
            // index 0 and For Others at index 1.
            ForMeOrOthersList = new List<string>() {
                AppResources.StringForMe,
                AppResources.StringForOthers
            };
        }

        /// <summary>
        /// Load the Reminder Slot List
        /// </summary>
        public void LoadReminderSlotList()
        {
            // Seven slots in ascending order of minutes. The Value 0 slot matches the
            // constructor's default choice. Being public, this can be called again to rebuild the
            // names from the current resources.
            ReminderSlotList = new List<ReminderSlot>()
            {
                new ReminderSlot(){Name=AppResources.StringReminderOnTime,Value=0},
                new ReminderSlot(){Name=AppResources.StringReminderFifteen,Value=15},
                new ReminderSlot(){Name=AppResources.StringReminderThirty,Value=30},
                new ReminderSlot(){Name=AppResources.StringReminderFortyFive,Value=45},
                new ReminderSlot(){Name=AppResources.StringReminderHour,Value=60},  // 60 min = 1 hour
                new ReminderSlot(){Name=AppResources.StringReminderTwoHours,Value=120},  // 120 min = 2 hours
                new ReminderSlot(){Name=AppResources.StringReminderDay,Value=1440} // 1440 Min = 24 Hours = one Day
            };
        }

        #endregion
    }
}
