/*
 * Confirms a new appointment held in a NewAppointmentViewModel and submits it. Each time the page
 * appears it checks the stored session; if the session is missing or past its expiry, it clears
 * the session and sends the user to MobileNumberPage. Pressing submit checks connectivity and
 * calls the view model's CreateNewAppointment. On success it saves the requester's details to
 * Settings, adds a calendar event if a reminder was requested, reports how many appointments were
 * created and returns to the root page. On Android, a handler checks calendar permission when the
 * reminder switch is turned on; it is attached on appearing and removed on disappearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoDor.Helpers;
using QuavoDor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmNewAppointmentPage : ContentPage
    {
        public ConfirmNewAppointmentPage(NewAppointmentViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The reminder picker goes back to its first slot every time the page appears, so an
            // earlier choice is not kept.
            PickerReminderSlots.SelectedIndex = 0;
            DateTime expiryDate;
            bool ParseResult = DateTime.TryParse(Settings.SessionExpiryDate, out expiryDate);
            // The session counts as expired if the id is empty, or if the expiry string parses and
            // is earlier than now. If the expiry does not parse, a session with an id is accepted.
            if (string.IsNullOrEmpty(Settings.SessionId) || ((ParseResult) && DateTime.Now > expiryDate))
            {
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;
                // The alert is not awaited, so navigation starts at once, and the return skips
                // wiring the Android switch handler.
                DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
                Navigation.PushAsync(new MobileNumberPage());
                return;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                var calendarService = new DeviceCalendarService();
                // A new delegate is made on each appearance and kept in the field, so
                // OnDisappearing can remove that same delegate and handlers do not pile up.
                _toggledHandler = (sender, e) =>
                {
                    if (SwitchReminderMe.IsToggled)
                    {
                        // The permission check runs only when the switch is turned on, not when it
                        // is turned off.
                        calendarService.CheckCalendarPermission();
                    }
                };
                SwitchReminderMe.Toggled += _toggledHandler;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == Device.Android)
            {
                SwitchReminderMe.Toggled -= _toggledHandler;
            }
        }

        async void OnBtnSubmit(object sender, EventArgs e)
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;

            try
            {
                // Connectivity is checked before IsLoading is set, so the loading indicator never
                // shows when offline.
                if (!viewModel.IsInternetConnected())
                {
                    await DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
                    return;
                }
                viewModel.IsLoading = true;
                // The view model is passed to its own method as the request source.
                ApiResponse<List<AppointmentDetail>> apiResponse = await viewModel.CreateNewAppointment(viewModel);
                if (apiResponse.IsSuccess)
                {
                    StorePersonalInformation();
                    var appointmentDetailsList = apiResponse.Data;
                    // Register Device Calendar 
                    if ((viewModel.RemindMe && Device.RuntimePlatform != Device.Android) || (viewModel.RemindMe && Device.RuntimePlatform == Device.Android))
                    {
                        // The condition reduces to RemindMe alone, so the event is added on every
                        // platform when a reminder is requested.
                        CreateDeviceCalendarEventWithReminder(appointmentDetailsList);
                    }

                    // With three appointments the formatted message shows the count 3. A count of
                    // one, or zero, uses the single-appointment message.
                    if (appointmentDetailsList.Count > 1)
                    {
                        string message = string.Format(AppResources.MessageAppointmentsCreated, appointmentDetailsList.Count);
                        await DisplayAlert(AppResources.DashboardNewAppointment, message, AppResources.ButtonClose);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.DashboardNewAppointment, AppResources.MessageOneAppointmentCreated, AppResources.ButtonClose);
                    }
                    await Navigation.PopToRootAsync();
                    // The success path resets IsLoading itself and returns. The failure and
                    // exception paths reach the reset at the end of the method.
                    viewModel.IsLoading = false;
                    return;
                }
                else
                {
                    await DisplayAlert(AppResources.StringError, apiResponse.ErrorMessage, AppResources.ButtonClose);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                await DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageConfirmAppointment, AppResources.ButtonClose);
            }
            viewModel.IsLoading = false;
        }

        void OnBtnBack(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void StorePersonalInformation()
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;
            try
            {
                if (viewModel.IsIndividual)
                {
                    // Blank middle names become empty, and others get one trailing space, so the
                    // full name has single spaces. For example, "A", " ", "B", "C" gives "A B C".
                    var SecondNameText = string.IsNullOrEmpty(viewModel.SecondName.Trim()) ? "" : viewModel.SecondName.Trim() + " ";
                    var ThirdNameText = string.IsNullOrEmpty(viewModel.ThirdName.Trim()) ? "" : viewModel.ThirdName.Trim() + " ";

                    Settings.IDNumberType = viewModel.SelectedIDNumberType.Value.ID;
                    Settings.IDNumber = viewModel.IDNumber.Value;
                    Settings.FirstName = viewModel.FirstName.Value;
                    // The second and third names are stored untrimmed, even though RequesterName
                    // uses trimmed copies.
                    Settings.SecondName = viewModel.SecondName;
                    Settings.ThirdName = viewModel.ThirdName;
                    Settings.FourthName = viewModel.FourthName.Value;
                    Settings.MobileNumber = viewModel.MobileNumber.Value;
                    Settings.RequesterContactNumber = viewModel.MobileNumber.Value;
                    Settings.RequesterName = viewModel.FirstName.Value.Trim() + " " + SecondNameText + ThirdNameText + viewModel.FourthName.Value.Trim();
                }
                else
                {
                    // For a non-individual, the requester contact number is also written to
                    // MobileNumber.
                    Settings.RequesterContactNumber = viewModel.RequesterContactNumber.Value;
                    Settings.MobileNumber = viewModel.RequesterContactNumber.Value;
                    Settings.RequesterName = viewModel.RequesterName.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // The error is logged and shown without being awaited or rethrown, so submit still
                // goes on to the calendar step and the success message.
                DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageSaveInformation, AppResources.ButtonClose);
            }
        }

        void CreateDeviceCalendarEventWithReminder(List<AppointmentDetail> appointmentDetailsList)
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;
            try
            {
                // Only one event is made, for the appointment with the smallest ID, even when
                // several were created. First throws on an empty list, and the catch below handles
                // that.
                AppointmentDetail AppointmentDetailSummary = appointmentDetailsList.OrderBy(x => x.ID).First();
                DeviceCalendarService deviceCalendarService = new DeviceCalendarService();
                CalendarEvent calendarEvent = new CalendarEvent
                {
                    AppointmentNumber = AppointmentDetailSummary.AppointmentNumber,
                    Title = string.Format(AppResources.StringCalendarEventTitle, AppointmentDetailSummary.AppointmentNumber),
                    Description = AppointmentDetailSummary.AppointmentType,
                    StartDate = AppointmentDetailSummary.AppointmentDateTime,
                    EndDate = AppointmentDetailSummary.AppointmentDateTime.AddMinutes(15),
                    RemindMeInMinutes = viewModel.SelectedReminderSlot.Value
                };
                // Each event lasts 15 minutes from the appointment time. The reminder offset comes
                // from the selected picker slot.
                deviceCalendarService.AddEventToCalendar(calendarEvent);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // A failure here is reported but not rethrown, so the submission still counts as
                // successful and navigation continues.
                DisplayAlert(AppResources.StringError, AppResources.MessageFailedEventCreation, AppResources.ButtonClose);
            }
        }

        /// <summary>
        /// Holds the Android switch subscription between OnAppearing and OnDisappearing; it stays
        /// null on other platforms.
        /// </summary>
        EventHandler<ToggledEventArgs> _toggledHandler;
    }
}
