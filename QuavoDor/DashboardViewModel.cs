/*
 * Builds the fixed set of six dashboard tiles, each pairing a localized title from AppResources
 * with an icon file name, a badge count of zero and a page type. The list is built once in the
 * constructor and rebuilt whenever OnCultureChanged runs, so the titles are read again from the
 * resources after a culture change.
 */
using System.Collections.Generic;
using System.Globalization;

using QuavoDor.Resx;

namespace QuavoDor
{
	/// <summary>
	/// ViewModel for the Dashboard page.
	/// </summary>
    public class DashboardViewModel: ObservableObject
    {
	    #region Members
		
	    private List<DashboardItem> _dashboardList;
		#endregion
	  
		#region Constructors

		public DashboardViewModel() : base(true)
		{
		    LoadData();
		}
		#endregion
	  
		#region Properties

		public List<DashboardItem> DashboardList
		{
		    get { return _dashboardList; }
		    set { SetProperty(ref _dashboardList, value); }
		}
		#endregion

		#region Methods

		/// <summary>
		/// The culture argument is not read; rebuilding the whole list is what picks up the
		/// resource strings of the current culture.
		/// </summary>
		protected override void OnCultureChanged(CultureInfo culture)
		{
		    LoadData();
		}

		private void LoadData()
		{
		    // A new list is assigned rather than editing the old one, so the property setter
		    // receives a different reference each time.
		    DashboardList = new List<DashboardItem>
		    {
		        new DashboardItem {Title = AppResources.DashboardNewAppointment, Icon = "new_appointment.png", Badge = 0, PageType = typeof(NewAppointmentPage)},
		        new DashboardItem {Title = AppResources.DashboardMyAppointments, Icon = "my_appointments.png", Badge = 0, PageType = typeof(MyAppointmentsPage)},
                new DashboardItem {Title = AppResources.DashboardRequestStatus, Icon = "request_inquiry.png", Badge = 0, PageType = typeof(RequestInquiryPage)},
                new DashboardItem {Title = AppResources.DashboardTDMResult, Icon = "tdm_inquiry.png", Badge = 0, PageType = typeof(TDMResultPage)},
                new DashboardItem {Title = AppResources.DashboardTrainingRegistration, Icon = "training_registration.png", Badge = 0, PageType = typeof(TrainingRegistrationPage)},
		        new DashboardItem {Title = AppResources.PageTitleSettings, Icon = "settings_button.png", Badge = 0, PageType = typeof(SettingsPage)}
		    };
		}

		#endregion
	}

	/// <summary>
	/// A class that holds the details of a DashboardItem.
	/// </summary>
	public class DashboardItem
	{
		public string Title { get; set; }
		public string Icon { get; set; }
		public int Badge { get; set; }
		public System.Type PageType { get; set; }
	}
}
