/*
 * Backs a form where the user picks an ID number type and enters an ID number and a request
 * number, each held in a ValidatableObject wrapper. LoadData fills the type list from the shared
 * UISettings.LookupsList cache when it has entries, and otherwise fetches it through
 * LookupsService. During a fetch IsLoading is raised and then lowered, and failures appear as an
 * alert on the current main page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuavoDor.Resx;

namespace QuavoDor
{
    public class TDMResultViewModel : ObservableObject
    {
        List<LookupResponse> _IDNumberTypes;
        ValidatableObject<LookupResponse> _selectedIDNumberType;
        ValidatableObject<string> _IDNumber;
        ValidatableObject<string> _requestNumber;
        bool _isLoading;
       
        /// <summary>
        /// The wrappers are created up front so bindings can reach them before any data loads,
        /// while IDNumberTypes stays null until a load succeeds.
        /// </summary>
        public TDMResultViewModel() : base(false)
        {
            _selectedIDNumberType = new ValidatableObject<LookupResponse>();
            _IDNumber = new ValidatableObject<string>();
            _requestNumber = new ValidatableObject<string>();
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public ValidatableObject<string> IDNumber
        {
            get { return _IDNumber; }
            set { SetProperty(ref _IDNumber, value); }
        }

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

        public ValidatableObject<string> RequestNumber
        {
            get { return _requestNumber; }
            set { SetProperty(ref _requestNumber, value); }
        }

        /// <summary>
        /// Lets callers start the load without awaiting it; control returns to them at the first
        /// await that does not complete at once.
        /// </summary>
        public async void LoadData()
        {
            await LoadDataAsync();
        }

        async Task LoadDataAsync()
        {
            // A null cache, a null list or an empty list all lead to the service call, so an empty
            // cached list still triggers a fetch.
            if (UISettings.LookupsList != null && UISettings.LookupsList.IDNumberTypes != null &&
                UISettings.LookupsList.IDNumberTypes.Any())
            {
                // The cached list reference is assigned, so this view model and UISettings share
                // one instance.
                IDNumberTypes = UISettings.LookupsList.IDNumberTypes;
                isDataLoaded = true;
            }

            else
            {
                IsLoading = true;

                try
                {
                    LookupsService service = new LookupsService();
                    var result = await service.GetIDNumberTypes();

                    // A failed result leaves isDataLoaded unchanged and shows the service's own
                    // message, while a thrown exception is logged and shown with fixed resource
                    // text.
                    if (result.IsSuccess)
                    {
                        IDNumberTypes = result.Data;
                        isDataLoaded = true;
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage,
                            AppResources.ButtonClose);
                    }
                }
                catch (Exception exp)
                {
                    Logger.Log(exp);

                    await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage,
                        AppResources.ErrorMessagePCCs, AppResources.ButtonClose);

                }

                // Reached after success, a failed result or a caught exception, because the catch
                // does not rethrow.
                IsLoading = false;
            }
        }

        protected override void OnCultureChanged(CultureInfo culture)
        {
            
        }
    }
}
