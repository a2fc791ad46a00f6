using System;
using System.Linq;
using System.Threading.Tasks;
using QuavoDor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppointmentDetailsPage : ContentPage
    {
        AppointmentDetail _appointmentDetail;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appointmentDetail"/>
        public MyAppointmentDetailsPage(AppointmentDetail appointmentDetail)
        {
            InitializeComponent();
            // Kept on the page because the handlers read the ID and the appointment number
            // directly from it, not from the view model.
            _appointmentDetail = appointmentDetail;

            // Every binding in the page and the IsLoading overlay resolve against this view model,
            // and the handlers cast BindingContext back to it.
            BindingContext = new MyAppointmentDetailsViewModel(_appointmentDetail);

        }

        /// <summary>
        /// Overriding method OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            MyAppointmentDetailsViewModel viewModel = (MyAppointmentDetailsViewModel)BindingContext;

            // OnAppearing also fires when returning from the feedback pages, so the flag keeps the
            // data from loading again on every reappearance.
            if (!viewModel.isDataLoaded)
            {
                viewModel.LoadData();
            }
        }

        /// <summary>
        /// Triggered when the  Cancel Appointment button is tapped.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnBtnCancelAppointmentTapped(object sender, EventArgs e)
        {
            var confirmation = await DisplayAlert(AppResources.StringCancelAppointment,
                                                  String.Format(AppResources.MessageConfirmCancelAppointment, _appointmentDetail.AppointmentNumber),
                                                  AppResources.ButtonYes,
                                                  AppResources.ButtonNo);

            if (!confirmation)
                return;

            MyAppointmentDetailsViewModel viewModel = (MyAppointmentDetailsViewModel)BindingContext;
            try
            {
                if (!viewModel.IsInternetConnected())
                {
                    await DisplayAlert(AppResources.StringInternetUnavailable,
                                       AppResources.MessageInternetDisconnection,
                                       AppResources.ButtonClose);
                    return;
                }

                //Show Loading
                viewModel.IsLoading = true;

                // Runs only after the user confirmed and the connection check passed; the ID goes
                // to the service, while the number is used for the prompt and the calendar.
                var response = await viewModel.CancelAppointment(_appointmentDetail.ID);

                if (response.IsSuccess)
                {

                    // Fire-and-forget: the calendar removal runs on a worker thread and is not
                    // awaited, so the success alert and PopToRootAsync do not wait for it, and an
                    // exception there never reaches the catch below.
                    Task.Run(() => RemoveDeviceCalendarEvent(_appointmentDetail.AppointmentNumber));

                    await DisplayAlert(AppResources.StringCancelAppointment,
                                            AppResources.MessageAppointmentCancelled,
                                            AppResources.ButtonClose);

                    // Navigating back to root page.
                    await Navigation.PopToRootAsync(true);

                }
                else
                {
                    await DisplayAlert(AppResources.StringError,
                                            response.ErrorMessage,
                                            AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(AppResources.ErrorMessage,
                                        AppResources.ErrorMessageCancelAppointment,
                                        AppResources.ButtonClose);
            }

            //Loading Stop
            viewModel.IsLoading = false;
        }

        /// <summary>
        /// Removing the Appointment from the Device Calendar
        /// </summary>
        /// <param name="appointmentNumber"></param>
        private void RemoveDeviceCalendarEvent(string appointmentNumber)
        {
            try
            {
                var calendarService = new DeviceCalendarService();
                calendarService.RemoveEventFromCalendar(appointmentNumber);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Runs on the worker thread started by Task.Run, so the alert is handed to the UI
                // thread; by this time the page may already be popped.
                Device.BeginInvokeOnMainThread(() => DisplayAlert(AppResources.ErrorMessage,
                            AppResources.ErrorMessageRemoveEvent,
                            AppResources.ButtonClose));
            }
        }


        /// <summary>
        /// Triggered when the Rating button is tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnBtnRateTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyAppointmentFeedbackPage(_appointmentDetail.ID));
        }

        /// <summary>
        /// Triggered when the Feedback Stats button is tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnBtnFeedbackStatsTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AppointmentFeedbackStatsPage(_appointmentDetail.ID));
        }
    }
}
