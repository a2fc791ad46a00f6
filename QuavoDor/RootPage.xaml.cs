/*
 * Builds a master-detail root with a placeholder master and an empty navigable detail; if
 * constructed with the welcome flag, its first appearance shows a welcome page modally, then after
 * 500 ms calls InitializeMasterDetail through NavigationService.BeginInvokeOnMainThreadAsync.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace QuavoDor
{
	/// <summary>
	/// The Root page contains the logic to initialize a master-detail page
	/// </summary>
	public partial class RootPage : MasterDetailPage
	{
		private bool _showWelcome;

		public RootPage() : this (false)
		{			
		}

		public RootPage(bool sayWelcome)
		{
			InitializeComponent();

			_showWelcome = sayWelcome;

			Master = new ContentPage { Title = "ZALSALIN" }; 
			Detail = NavigationPageHelper.Create(new ContentPage());
		} 

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (_showWelcome)
			{
				// Cleared before the awaits, so the welcome page is shown only once, even when the
				// page appears again.
				_showWelcome = false;

				await Navigation.PushModalAsync(NavigationPageHelper.Create(new WelcomeStarterPage()));

				await Task.Delay(500).ContinueWith((t) => {
					return NavigationService.BeginInvokeOnMainThreadAsync(InitializeMasterDetail);
				});
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}			

		void InitializeMasterDetail() 
		{
		}

		private void LaunchSampleInDetail (Page page, bool animated)
		{
			Detail = NavigationPageHelper.Create(page);
			// Hides the master pane so the new detail page is visible.
			IsPresented = false;
		}
	}
}
