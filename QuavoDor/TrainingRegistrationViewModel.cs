/*
 * Backs a training registration form by holding each entry either as a validatable wrapper or as a
 * plain string. It fills the ID type, PCC, job title and experience level pick lists from the
 * cached UISettings.LookupsList when that list has items, and from LookupsService otherwise. It
 * prefills the ID, name and mobile entries from stored Settings, then packs everything into a
 * TrainingRegistration sent through TrainingRegistrationService. LoadData starts the four list
 * loaders without awaiting them, so their service calls overlap and all of them write the one
 * IsLoading flag. Training programs are fetched separately from IDs the caller passes in.
 * Submitting reads .Value.ID from each selection, so every selection must hold an item first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using QuavoDor.Helpers;
using QuavoDor.Resx;
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// Gets SetProperty and IsInternetConnected from ObservableObject; the constructor passes false
    /// to that base.
    /// </summary>
    public class TrainingRegistrationViewModel : ObservableObject
    {
        /// <summary>
        /// Pick lists stay null until a loader assigns either the cached list or the service
        /// result.
        /// </summary>
        private List<LookupResponse> _PCCs;

        /// <summary>
        /// The chosen item lives in the wrapper's Value; the wrapper itself is created in the
        /// constructor, so Value can be written at once.
        /// </summary>
        private ValidatableObject<LookupResponse> _SelectedPCC;

        private List<LookupResponse> _IDNumberTypes;

        private ValidatableObject<LookupResponse> _SelectedIDNumberType;

        private ValidatableObject<String> _Name;

        private ValidatableObject<String> _IDNumber;

        private ValidatableObject<String> _MobileNumber;

        /// <summary>
        /// Address and Notes are plain strings rather than wrappers and are copied into the request
        /// as they are.
        /// </summary>
        private String _Address;

        private ValidatableObject<String> _PhoneNumber;

        private ValidatableObject<String> _Email;

        private List<LookupResponse> _JobTitles;

        private ValidatableObject<LookupResponse> _SelectedJobTitle;

        private List<LookupResponse> _ExperienceLevels;

        private ValidatableObject<LookupResponse> _SelectedExperienceLevel;

        private List<TrainingProgramDetail> _TrainingPrograms;

        private ValidatableObject<TrainingProgramDetail> _SelectedTrainingProgram;

        private decimal _OverallDuration;

        private double _TotalPrice;

        /// <summary>
        /// Both times start as DateTime.MinValue and are sent unchanged unless something sets them.
        /// </summary>
        private DateTime _SuggestedTimeFrom;

        private DateTime _SuggestedTimeTo;

        private String _Notes;

        private bool _isByTrainingDepartment;

        private bool _isLoading;

        private ValidatableObject<String> _TrainingDeptReferenceNumber;

        /// <summary>
        /// Every wrapper is created up front so that LoadPersonalInformation and the submit step
        /// can write or read .Value without meeting a null wrapper; the lists, Address and Notes
        /// stay null.
        /// </summary>
        public TrainingRegistrationViewModel()
            : base(false)
        {
            _SelectedPCC = new ValidatableObject<LookupResponse>();
            _SelectedIDNumberType = new ValidatableObject<LookupResponse>();
            _IDNumber = new ValidatableObject<string>();
            _Name = new ValidatableObject<string>();
            _IDNumber = new ValidatableObject<string>();
            _MobileNumber = new ValidatableObject<string>();
            _PhoneNumber = new ValidatableObject<string>();
            _Email = new ValidatableObject<string>();
            _SelectedJobTitle = new ValidatableObject<LookupResponse>();
            _SelectedExperienceLevel = new ValidatableObject<LookupResponse>();
            _SelectedTrainingProgram = new ValidatableObject<TrainingProgramDetail>();
            // A new form starts as a department registration, so the reference number is sent
            // unless this is switched off.
            _isByTrainingDepartment = true;
            _TrainingDeptReferenceNumber = new ValidatableObject<string>();
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value, "IsLoading");
            }
        }

        public bool IsByTrainingDepartment
        {
            get
            {
                return _isByTrainingDepartment;
            }
            set
            {
                SetProperty(ref _isByTrainingDepartment, value, "IsByTrainingDepartment");
            }
        }

        /// <summary>
        /// Its value reaches the request only while IsByTrainingDepartment is true; otherwise null
        /// is sent.
        /// </summary>
        public ValidatableObject<String> TrainingDeptReferenceNumber
        {
            get { return _TrainingDeptReferenceNumber; }
            set { SetProperty(ref _TrainingDeptReferenceNumber, value, "TrainingDeptReferenceNumber"); }
        }

        public List<LookupResponse> PCCs
        {
            get
            {
                return _PCCs;
            }
            set
            {
                SetProperty(ref _PCCs, value, "PCCs");
            }
        }

        /// <summary>
        /// The setter replaces the whole wrapper; writing SelectedPCC.Value does not go through it.
        /// </summary>
        public ValidatableObject<LookupResponse> SelectedPCC
        {
            get
            {
                return _SelectedPCC;
            }
            set
            {
                SetProperty(ref _SelectedPCC, value, "SelectedPCC");
            }
        }

        public List<LookupResponse> IDNumberTypes
        {
            get
            {
                return _IDNumberTypes;
            }
            set
            {
                SetProperty(ref _IDNumberTypes, value, "IDNumberTypes");
            }
        }

        public ValidatableObject<LookupResponse> SelectedIDNumberType
        {
            get
            {
                return _SelectedIDNumberType;
            }
            set
            {
                SetProperty(ref _SelectedIDNumberType, value, "SelectedIDNumberType");
            }
        }

        public ValidatableObject<String> Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value, "Name");
            }
        }

        public ValidatableObject<String> MobileNumber
        {
            get
            {
                return _MobileNumber;
            }
            set
            {
                SetProperty(ref _MobileNumber, value, "MobileNumber");
            }
        }

        public ValidatableObject<String> IDNumber
        {
            get
            {
                return _IDNumber;
            }
            set
            {
                SetProperty(ref _IDNumber, value, "IDNumber");
            }
        }

        public String Address
        {
            get
            {
                return _Address;
            }
            set
            {
                SetProperty(ref _Address, value, "Address");
            }
        }

        public ValidatableObject<String> PhoneNumber
        {
            get
            {
                return _PhoneNumber;
            }
            set
            {
                SetProperty(ref _PhoneNumber, value, "PhoneNumber");
            }
        }

        public ValidatableObject<String> Email
        {
            get
            {
                return _Email;
            }
            set
            {
                SetProperty(ref _Email, value, "Email");
            }
        }

        public List<LookupResponse> JobTitles
        {
            get
            {
                return _JobTitles;
            }
            set
            {
                SetProperty(ref _JobTitles, value, "JobTitles");
            }
        }

        public ValidatableObject<LookupResponse> SelectedJobTitle
        {
            get
            {
                return _SelectedJobTitle;
            }
            set
            {
                SetProperty(ref _SelectedJobTitle, value, "SelectedJobTitle");
            }
        }

        public List<LookupResponse> ExperienceLevels
        {
            get
            {
                return _ExperienceLevels;
            }
            set
            {
                SetProperty(ref _ExperienceLevels, value, "ExperienceLevels");
            }
        }

        public ValidatableObject<LookupResponse> SelectedExperienceLevel
        {
            get
            {
                return _SelectedExperienceLevel;
            }
            set
            {
                SetProperty(ref _SelectedExperienceLevel, value, "SelectedExperienceLevel");
            }
        }
        public List<TrainingProgramDetail> TrainingPrograms
        {
            get
            {
                return _TrainingPrograms;
            }
            set
            {
                SetProperty(ref _TrainingPrograms, value, "TrainingPrograms");
            }
        }
        public ValidatableObject<TrainingProgramDetail> SelectedTrainingProgram
        {
            get
            {
                return _SelectedTrainingProgram;
            }
            set
            {
                SetProperty(ref _SelectedTrainingProgram, value, "SelectedTrainingProgram");
            }
        }

        public decimal OverallDuration
        {
            get { return _OverallDuration; }
            set { SetProperty(ref _OverallDuration, value, "OverallDuration"); }
        }
        public double TotalPrice
        {
            get { return _TotalPrice; }
            set { SetProperty(ref _TotalPrice, value, "TotalPrice"); }
        }

        public DateTime SuggestedTimeFrom
        {
            get { return _SuggestedTimeFrom; }
            set { SetProperty(ref _SuggestedTimeFrom, value, "SuggestedTimeFrom"); }
        }
        public DateTime SuggestedTimeTo
        {
            get { return _SuggestedTimeTo; }
            set { SetProperty(ref _SuggestedTimeTo, value, "SuggestedTimeTo"); }
        }
        public String Notes
        {
            get { return _Notes; }
            set { SetProperty(ref _Notes, value, "Notes"); }
        }

        /// <summary>
        /// Starts all pick list loads and the prefill of stored personal details, provided a
        /// connection is available.
        /// </summary>
        public void LoadData()
        {
            // The alert is not awaited, and the early return leaves isDataLoaded as it was.
            if (!IsInternetConnected())
            {
                Application.Current.MainPage.DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                return;
            }
            // Each call is async void and returns at its first await, so service loads overlap and
            // none is awaited here; with cached lists each one finishes before the next line.
            LoadDataForIDNumberTypes();
            LoadDataForPCCs();
            LoadDataForJobTitles();
            LoadDataForExperienceLevels();
           
            // Stored details are filled in right after the loaders start. The stored ID type is
            // preselected here when the cached list was used, because that branch assigns the
            // list before any await; a list fetched from the service fills them in again.
            LoadPersonalInformation();
            // Set as soon as the loaders have started, even while service calls are still running
            // or about to fail.
            isDataLoaded = true;
        }

        /// <summary>
        /// Fire-and-forget wrapper; errors inside the awaited method's try block are logged and
        /// shown there.
        /// </summary>
        private async void LoadDataForIDNumberTypes()
        {
            await LoadDataForIDNumberTypesAsync();
        }

        private async Task LoadDataForIDNumberTypesAsync()
        {
            // A cached non-empty list is used as is, with no loading flag and no prefill call;
            // LoadData's own LoadPersonalInformation call then matches against it.
            if(UISettings.LookupsList!= null && UISettings.LookupsList.IDNumberTypes!= null && UISettings.LookupsList.IDNumberTypes.Any())
            {
                IDNumberTypes = UISettings.LookupsList.IDNumberTypes;
                return;
            }
            // The same IsLoading flag is written by every loader and by LoadTrainingProgramsAsync.
            IsLoading = true;
            try
            {
                var lookupsService = new LookupsService();
                var result = await lookupsService.GetIDNumberTypes();
                if (result.IsSuccess)
                {
                    IDNumberTypes = result.Data;
                    // Run again so the stored ID type can be matched against the freshly fetched
                    // list; it also rewrites the ID number, name and mobile number from Settings.
                    LoadPersonalInformation();
                }
                else
                {
                    // An error result shows the server's message and leaves IDNumberTypes as it
                    // was, which is null on a first load.
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose); 
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageIDNumberTypes, AppResources.ButtonClose); 

            }
            // Placed after the try/catch so the flag clears after success, an error result or a
            // caught exception alike.
            IsLoading = false;
        }
        
        private async void LoadDataForPCCs()
        {
            await LoadDataForPCCsAsync();
        }

        /// <summary>
        /// Same cache-then-service pattern as the ID type loader, without any prefill step.
        /// </summary>
        private async Task LoadDataForPCCsAsync()
        {
            if (UISettings.LookupsList != null && UISettings.LookupsList.PCCs != null && UISettings.LookupsList.PCCs.Any())
            {
                PCCs = UISettings.LookupsList.PCCs;
                return;
            }
            IsLoading = true;
            try
            {
                var lookupsService = new LookupsService();
                var result = await lookupsService.GetPCCs();
                if (result.IsSuccess)
                {
                    PCCs = result.Data;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePCCs, AppResources.ButtonClose);

            }
            IsLoading = false;
        }

        private async void LoadDataForJobTitles()
        {
            await LoadDataForJobTitlesAsync();
        }

        /// <summary>
        /// Same cache-then-service pattern; a failure leaves JobTitles unchanged.
        /// </summary>
        private async Task LoadDataForJobTitlesAsync()
        {
            if (UISettings.LookupsList != null && UISettings.LookupsList.JobTitles != null && UISettings.LookupsList.JobTitles.Any())
            {
                JobTitles = UISettings.LookupsList.JobTitles;
                return;
            }
            
            IsLoading = true;
            try
            {
                var lookupsService = new LookupsService();
                var result = await lookupsService.GetJobTitles();
                if (result.IsSuccess)
                {
                    JobTitles = result.Data;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageJobTitles, AppResources.ButtonClose);

            }
            IsLoading = false;
        }

        private async void LoadDataForExperienceLevels()
        {
            await LoadDataForExperienceLevelsAsync();
        }

        /// <summary>
        /// Same cache-then-service pattern; a failure leaves ExperienceLevels unchanged.
        /// </summary>
        private async Task LoadDataForExperienceLevelsAsync()
        {
            if (UISettings.LookupsList != null && UISettings.LookupsList.ExperienceLevels != null && UISettings.LookupsList.ExperienceLevels.Any())
            {
                ExperienceLevels = UISettings.LookupsList.ExperienceLevels;
                return;
            }

            IsLoading = true;
            try
            {
                var lookupsService = new LookupsService();
                var result = await lookupsService.GetExperienceLevels();
                if (result.IsSuccess)
                {
                    ExperienceLevels = result.Data;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageExperienceLevels, AppResources.ButtonClose);

            }
            IsLoading = false;
        }

        /// <summary>
        /// Fire-and-forget wrapper for callers that cannot await.
        /// </summary>
        public async void LoadTrainingPrograms(int JobTitleID, int ExperienceLevelID, int PCCID)
        {
            await LoadTrainingProgramsAsync(JobTitleID, ExperienceLevelID, PCCID);
        }
        /// <summary>
        /// The three IDs are passed straight to the service, which returns the programs for that
        /// job title, experience level and PCC combination.
        /// </summary>
        public async Task LoadTrainingProgramsAsync(int JobTitleID, int ExperienceLevelID, int PCCID)
        {    
            try
            {
                // The check sits inside the try, and returning here skips both IsLoading writes,
                // so the flag keeps whatever value it had.
                if (!IsInternetConnected())
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                    return;
                }
                IsLoading = true;
                var lookupsService = new LookupsService();
                var result = await lookupsService.GetTrainingPrograms(JobTitleID, ExperienceLevelID, PCCID);
                // A failed result shows the server's message and leaves TrainingPrograms as it was.
                if(result.IsSuccess)
                {
                    TrainingPrograms = result.Data;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }
                
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageTrainingProgram, AppResources.ButtonClose);

            } 
            // Cleared after success, an error result or a caught exception, but not after the
            // early return for a missing connection.
            IsLoading = false;
        }

        /// <summary>
        /// Copies stored identity and contact details into the form, overwriting current values
        /// only where a stored value is present.
        /// </summary>
        private void LoadPersonalInformation()
        {
            try
            {
                var idNumberTypeID = QuavoDor.Helpers.Settings.IDNumberType;
                // A stored ID type of zero or less counts as none, and a null list means the types
                // have not loaded yet; in either case the selection is left alone.
                if (idNumberTypeID> 0 && IDNumberTypes != null)
                {
                    // Takes the first type whose ID matches; if nothing matches, the current
                    // selection stays.
                    var idnumberType = IDNumberTypes.Where(x => x.ID == idNumberTypeID).FirstOrDefault();
                    if (idnumberType != null)
                    {
                        SelectedIDNumberType.Value = idnumberType;
                    }
                }

                // Blank middle names collapse to nothing, and filled ones get a trailing space;
                // for example, a SecondName of " " gives "", and a ThirdName of "Omar" gives "Omar
                // ". If any of these stored names is null, Trim throws and the catch below handles
                // it, after the ID type has already been set.
                var secondName = string.IsNullOrEmpty(QuavoDor.Helpers.Settings.SecondName.Trim()) ? "" : QuavoDor.Helpers.Settings.SecondName.Trim() + " ";
                var thirdName = string.IsNullOrEmpty(QuavoDor.Helpers.Settings.ThirdName.Trim()) ? "" : QuavoDor.Helpers.Settings.ThirdName.Trim() + " ";
                // An empty stored ID number leaves whatever the user typed.
                if (!string.IsNullOrEmpty(QuavoDor.Helpers.Settings.IDNumber))
                {
                    IDNumber.Value = QuavoDor.Helpers.Settings.IDNumber;
                }
                if (!string.IsNullOrEmpty(QuavoDor.Helpers.Settings.FirstName))
                {
                    // Continuing the example, FirstName "Ali" with FourthName "Hassan " yields
                    // "Ali Omar Hassan"; FirstName itself is not trimmed.
                    Name.Value = QuavoDor.Helpers.Settings.FirstName + " " + secondName + thirdName + QuavoDor.Helpers.Settings.FourthName.Trim();
                }
                if (!string.IsNullOrEmpty(QuavoDor.Helpers.Settings.RequesterContactNumber))
                {
                    MobileNumber.Value = QuavoDor.Helpers.Settings.RequesterContactNumber;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // The alert is not awaited; the method returns right after logging.
                Application.Current.MainPage.DisplayAlert(AppResources.StringError, ex.Message, AppResources.ButtonClose); 
            }
        }

        /// <summary>
        /// Builds the request from the given view model, which need not be this instance, and
        /// returns the service's response.
        /// </summary>
        public async Task<ApiResponse<TrainingProgramDetail>> CreateNewTrainingRegisteration(TrainingRegistrationViewModel viewModel)
        {
            var service = new TrainingRegistrationService();
            // The reference number is dropped to null when the registration is not by the training
            // department, whatever the field holds.
            String TrainingDeptReferenceNumber = viewModel.TrainingDeptReferenceNumber.Value;
            if (!viewModel.IsByTrainingDepartment)
                TrainingDeptReferenceNumber = null;
            // Each selection's Value must be non-null here, because reading .ID from an empty
            // selection throws a NullReferenceException before anything is sent.
            var trainingRegistration = new TrainingRegistration  {
                PCCID = viewModel.SelectedPCC.Value.ID,
                IsByTrainingDepartment = viewModel.IsByTrainingDepartment,
                TrainingDeptReferenceNumber = TrainingDeptReferenceNumber,
                IDNumberType = viewModel.SelectedIDNumberType.Value.ID,
                IDNumber = viewModel.IDNumber.Value,
                Name = viewModel.Name.Value,
                MobileNumber = viewModel.MobileNumber.Value,
                PhoneNumber = viewModel.PhoneNumber.Value,
                Address = viewModel.Address,
                Email = viewModel.Email.Value,
                JobTitleID = viewModel.SelectedJobTitle.Value.ID,
                ExperienceLevelID = viewModel.SelectedExperienceLevel.Value.ID,
                TrainingProgramID = viewModel.SelectedTrainingProgram.Value.ID,
                SuggestedTimeFrom = viewModel.SuggestedTimeFrom,
                SuggestedTimeTo = viewModel.SuggestedTimeTo,
                Notes = viewModel.Notes
            };

            // Exceptions from the service are not caught here and reach the caller through the
            // returned task.
            return await service.CreateTrainingRegistration(trainingRegistration);
        }

        /// <summary>
        /// Left empty, so a culture change reloads nothing; the loaded lists keep what they already
        /// hold.
        /// </summary>
        protected override void OnCultureChanged(CultureInfo culture)
        {

        }
    }
}
