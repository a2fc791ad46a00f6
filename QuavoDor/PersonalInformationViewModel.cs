/*
 * Fills the personal information page from the values kept in Settings and offers the ID number
 * types to choose from. The constructor copies every stored value at once and starts
 * LoadIDNumberTypes without waiting. LoadIDNumberTypes takes the types from the cached lookups in
 * UISettings when they hold any, otherwise asks LookupsService, then selects the stored ID type.
 * Most fields are ValidatableObject wrappers, while the second and third names are plain strings
 * kept non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoDor.Helpers;
using QuavoDor.Resx;

namespace QuavoDor
{
    /// <summary>
    /// ViewModel for the personal information page: the stored details, with the ID types to
    /// choose from.
    /// </summary>
    public class PersonalInformationViewModel : ObservableObject
    {
        #region Members

        /// <summary>
        /// Null until LoadIDNumberTypes assigns it, and it stays null when the service call fails
        /// or throws.
        /// </summary>
        private List<LookupResponse> _IDNumberTypes;
        private ValidatableObject<LookupResponse> _selectedIDNumberType;
        private ValidatableObject<string> _IDNumber;
        private ValidatableObject<string> _FirstName;
        private string _SecondName;
        private string _ThirdName;
        private ValidatableObject<string> _FourthName;
        private ValidatableObject<string> _MobileNumber;
        private bool _isLoading;

        #endregion

        #region Constructors

        /// <summary>
        /// Fills every field from the stored settings; the page never calls a load of its own.
        /// </summary>
        public PersonalInformationViewModel() : base(false)
        {
            _selectedIDNumberType = new ValidatableObject<LookupResponse>();
            _IDNumber = new ValidatableObject<string> { Value = Settings.IDNumber };
            _FirstName = new ValidatableObject<string> { Value = Settings.FirstName };
            // Null stored names become empty strings, here and in the two setters, so bindings to
            // SecondName and ThirdName always get a string.
            _SecondName = Settings.SecondName ?? string.Empty;
            _ThirdName = Settings.ThirdName ?? string.Empty;
            _FourthName = new ValidatableObject<string> { Value = Settings.FourthName };
            _MobileNumber = new ValidatableObject<string> { Value = Settings.MobileNumber };

            // Not awaited, so the constructor can return before the types arrive. On the cache
            // path no await is reached, so the list and the selection are both set before the
            // constructor returns.
            LoadIDNumberTypes();
        }

        #endregion

        #region Properties

        public List<LookupResponse> IDNumberTypes
        {
            get { return _IDNumberTypes; }
            set { SetProperty(ref _IDNumberTypes, value); }
        }

        public ValidatableObject<LookupResponse> SelectedIDNumberType
        {
            get { return _selectedIDNumberType; }
            set { SetProperty(ref _selectedIDNumberType, value); }
        }

        public ValidatableObject<string> IDNumber
        {
            get { return _IDNumber; }
            set { SetProperty(ref _IDNumber, value); }
        }

        public ValidatableObject<string> FirstName
        {
            get { return _FirstName; }
            set { SetProperty(ref _FirstName, value); }
        }

        public string SecondName
        {
            get { return _SecondName; }
            set { SetProperty(ref _SecondName, value ?? string.Empty); }
        }

        public string ThirdName
        {
            get { return _ThirdName; }
            set { SetProperty(ref _ThirdName, value ?? string.Empty); }
        }

        public ValidatableObject<string> FourthName
        {
            get { return _FourthName; }
            set { SetProperty(ref _FourthName, value); }
        }

        public ValidatableObject<string> MobileNumber
        {
            get { return _MobileNumber; }
            set { SetProperty(ref _MobileNumber, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The cached lookups are used when they hold ID types, else the service is asked; the
        /// stored ID type is then selected.
        /// </summary>
        private async void LoadIDNumberTypes()
        {
            // The cache counts only if it exists and its ID type list has at least one entry; an
            // empty cached list falls through to the service.
            if (UISettings.LookupsList != null && UISettings.LookupsList.IDNumberTypes != null && UISettings.LookupsList.IDNumberTypes.Any())
            {
                IDNumberTypes = UISettings.LookupsList.IDNumberTypes;
            }
            else
            {
                // Raised only on the service path; the cache path never shows the busy state.
                IsLoading = true;
                try
                {
                    var result = await new LookupsService().GetIDNumberTypes();
                    if (result.IsSuccess)
                    {
                        // Replaces the whole list, so the change is announced once for the picker.
                        IDNumberTypes = result.Data;
                    }
                    else
                    {
                        // A failed response leaves IDNumberTypes unchanged, which is null on a
                        // first load, so the selection below then finds nothing.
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
                IsLoading = false;
            }

            // Runs on every path, after any alert. The ?. gives null when no list was loaded, and
            // FirstOrDefault gives null when no type's ID equals Settings.IDNumberType, so the
            // picker starts empty. Only the wrapper's Value changes; the wrapper made in the
            // constructor is kept.
            SelectedIDNumberType.Value = IDNumberTypes?.FirstOrDefault(x => x.ID == Settings.IDNumberType);
        }

        #endregion
    }
}
