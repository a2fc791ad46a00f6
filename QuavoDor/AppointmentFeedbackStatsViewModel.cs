/*
 * Loads and holds the feedback averages for one appointment so a page can bind to them. The page
 * creates it with the appointment's ID and calls LoadData. LoadData checks the connection, asks
 * AppointmentService for the statistics and copies the six clinic and reception averages into
 * bindable properties. IsLoading is raised while the request runs. Every failure ends in an alert
 * on the current main page instead of an exception reaching the caller.
 */
using System;
using Xamarin.Forms;
using QuavoDor.Resx;

namespace QuavoDor
{
    /// <summary>
    /// ViewModel for the feedback statistics page: the average scores given for the site and type
    /// of one appointment.
    /// </summary>
    public class AppointmentFeedbackStatsViewModel : ObservableObject
    {
        #region Members

        /// <summary>
        /// Set once by the constructor and sent to the service on every LoadData call, so one
        /// instance only ever shows one appointment.
        /// </summary>
        private readonly int _appointmentID;
        /// <summary>
        /// The six averages stay 0 until a load succeeds. A failed load leaves whatever values were
        /// there before.
        /// </summary>
        private float _AVGPCCClinicEfficiency;
        private float _AVGPCCClinicCompletionSpeed;
        private float _AVGPCCClinicProfessionalism;
        private float _AVGPCCReceptionEfficiency;
        private float _AVGPCCReceptionCompletionSpeed;
        private float _AVGPCCReceptionProfessionalism;
        private bool _isLoading;

        #endregion

        #region Constructors

        public AppointmentFeedbackStatsViewModel(int appointmentID) : base(false)
        {
            _appointmentID = appointmentID;
        }

        #endregion

        #region Properties

        public float AVGPCCClinicEfficiency
        {
            get { return _AVGPCCClinicEfficiency; }
            set { SetProperty(ref _AVGPCCClinicEfficiency, value); }
        }

        public float AVGPCCClinicCompletionSpeed
        {
            get { return _AVGPCCClinicCompletionSpeed; }
            set { SetProperty(ref _AVGPCCClinicCompletionSpeed, value); }
        }

        public float AVGPCCClinicProfessionalism
        {
            get { return _AVGPCCClinicProfessionalism; }
            set { SetProperty(ref _AVGPCCClinicProfessionalism, value); }
        }

        public float AVGPCCReceptionEfficiency
        {
            get { return _AVGPCCReceptionEfficiency; }
            set { SetProperty(ref _AVGPCCReceptionEfficiency, value); }
        }

        public float AVGPCCReceptionCompletionSpeed
        {
            get { return _AVGPCCReceptionCompletionSpeed; }
            set { SetProperty(ref _AVGPCCReceptionCompletionSpeed, value); }
        }

        public float AVGPCCReceptionProfessionalism
        {
            get { return _AVGPCCReceptionProfessionalism; }
            set { SetProperty(ref _AVGPCCReceptionProfessionalism, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Declared async void, so the page cannot await it: it returns at the first await and the
        /// properties fill in later through their change notifications.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                // With no connection it alerts and returns before IsLoading is raised, so the busy
                // flag never flickers on that path.
                if (!IsInternetConnected())
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                    return;
                }

                // Raised before the request so a bound indicator shows while it runs. Service
                // failures and exceptions both fall through to the reset at the end.
                IsLoading = true;

                var result = await new AppointmentService().GetMyAppointmentFeedbackStatistics(_appointmentID);

                if (result.IsSuccess)
                {
                    AVGPCCClinicEfficiency = result.Data.AVGPCCClinicEfficiency;
                    AVGPCCClinicCompletionSpeed = result.Data.AVGPCCClinicCompletionSpeed;
                    AVGPCCClinicProfessionalism = result.Data.AVGPCCClinicProfessionalism;
                    AVGPCCReceptionEfficiency = result.Data.AVGPCCReceptionEfficiency;
                    AVGPCCReceptionCompletionSpeed = result.Data.AVGPCCReceptionCompletionSpeed;
                    AVGPCCReceptionProfessionalism = result.Data.AVGPCCReceptionProfessionalism;
                    // Marked loaded only after all six values were copied, so a partial or failed
                    // load never counts as loaded.
                    isDataLoaded = true;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and replaced by a generic page message, so no exception
                // leaves the async void method from the request.
                Logger.Log(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessagePage, AppResources.ButtonClose);
            }

            IsLoading = false;
        }

        #endregion
    }
}
