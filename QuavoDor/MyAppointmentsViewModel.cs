using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using QuavoDor.Helpers;
using QuavoDor.Resx;

namespace QuavoDor
{
	/// <summary>
	/// ViewModel for the My Appointments page.
	/// </summary>
	public class MyAppointmentsViewModel : ObservableObject
	{
		#region Members

		private List<AppointmentDetail> _appointmentDetailsList;
		private bool _isLoading;
		private bool _isEmptyMyAppointmentsList;

		#endregion
	  
		#region Constructors

		public MyAppointmentsViewModel() : base(false)
		{ }

		#endregion
	  
		#region Properties

		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value); }
		}

		public bool IsEmptyMyAppointmentsList
		{
			get { return _isEmptyMyAppointmentsList; }
			set { SetProperty(ref _isEmptyMyAppointmentsList, value); }
		}

		public List<AppointmentDetail> AppointmentDetailsList
		{
			get { return _appointmentDetailsList; }
			set { SetProperty(ref _appointmentDetailsList, value); }
		}

		#endregion
		#region Methods
		/// <summary>
		/// Loads the requester's appointments.
		/// </summary>
		public async void LoadData()
		{
			try
			{
				// Without a connection nothing is requested once the alert is closed.
				if (!IsInternetConnected())
				{
					await Application.Current.MainPage.DisplayAlert(AppResources.StringInternetUnavailable, AppResources.MessageInternetDisconnection, AppResources.ButtonClose);
					return;
				}

				IsLoading = true;

				var appointmentService = new AppointmentService();

				var contactNumber = Settings.RequesterContactNumber;

				// Without a stored contact number nothing is requested. IsLoading is cleared here
				// because this return skips the reset at the end.
				if (string.IsNullOrEmpty(contactNumber))
				{
					IsLoading = false;
					return;
				}
					
				var result = await appointmentService.GetMyAppointments(contactNumber);

				if (result.IsSuccess)
				{
					// Sorted newest first into a new list, so the setter raises a change
					// notification.
					AppointmentDetailsList = result.Data.OrderByDescending(x => x.AppointmentDateTime).ToList();
					
					if (AppointmentDetailsList.Any())
					{
						IsEmptyMyAppointmentsList = false;

						// Not awaited. Calendar cleanup runs on a background task while the list
						// is already shown, and that method handles its own errors.
						Task.Run(() => RemoveDeviceCalendarEventsForCancelledAppointments());
					}
					else
					{
						IsEmptyMyAppointmentsList = true;
					}

					isDataLoaded = true;
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert(AppResources.StringError, result.ErrorMessage, AppResources.ButtonClose);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ex);
				await Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageMyAppointments, AppResources.ButtonClose);
			}

			// Reached after success, after a service error and after a caught exception.
			IsLoading = false;
		}

		protected override void OnCultureChanged(CultureInfo culture)
		{ }

		/// <summary>
		/// Removes device calendar events for the cancelled appointments from the AppointmentDetailsList.
		/// </summary>
		private void RemoveDeviceCalendarEventsForCancelledAppointments()
		{
			try
			{
				// Only cancelled entries are removed from the device calendar.
				// The query is lazy and is evaluated by Any and again by the loop.
				var cancelledAppointments = AppointmentDetailsList.Where(x => x.StatusID == (int)AppointmentStatus.Cancelled);

				if (cancelledAppointments.Any())
				{
					var deviceCalendarService = new DeviceCalendarService();

					foreach (AppointmentDetail appointmentDetail in cancelledAppointments)
					{
						deviceCalendarService.RemoveEventFromCalendar(appointmentDetail.AppointmentNumber);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ex);
				// This method runs off the UI thread, so the alert is handed to it.
				Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert(AppResources.ErrorMessage, AppResources.ErrorMessageCancelAppointment, AppResources.ButtonClose));
			}
		}

		#endregion
	}
}
