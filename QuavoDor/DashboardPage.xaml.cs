/*
 * Shows a dashboard with the navigation bar hidden, slogan labels sized by device type and the
 * logo sized from screen width. Each time it appears it binds a new view model and caches lookups,
 * and it can push a welcome page modally once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuavoDor.Helpers;
using ModernHttpClient;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;

namespace QuavoDor
{
	public partial class DashboardPage : ContentPage
	{
		/// <summary>
		/// Set only by the second constructor and cleared after the first welcome push.
		/// </summary>
		private bool _showWelcome;

		public DashboardPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			AdjustScreenElements();
		}

		public DashboardPage(bool sayWelcome)
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			AdjustScreenElements();
			_showWelcome = sayWelcome;
		}

		public void AdjustScreenElements()
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				ArLabelSlogan.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
				EnLabelSlogan.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			}
			else if (Device.Idiom == TargetIdiom.Phone)
			{
				ArLabelSlogan.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
				EnLabelSlogan.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			}
			// Logo width is a third of the screen width and height keeps a 2.7 ratio; a 360-wide
			// screen gives 120 by about 44.4.
			logoImg.WidthRequest = App.ScreenWidth / 3;
			logoImg.HeightRequest = logoImg.WidthRequest / 2.7;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			BindingContext = new DashboardViewModel();

			var baseViewModel = new BaseViewModel();
			baseViewModel.CacheLookups();

			//Do we need to sayWelcome
			if (_showWelcome)
			{
				// Cleared before pushing so a later OnAppearing does not push the welcome page
				// again.
				_showWelcome = false;
				// Not awaited, so OnAppearing returns before the modal push completes.
				Navigation.PushModalAsync(NavigationPageHelper.Create(new WelcomeStarterPage()));
			}
		}
	}
}
