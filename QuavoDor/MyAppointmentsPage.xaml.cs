using QuavoDor.Resx;
using QuavoDor.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppointmentsPage : ContentPage
    {
        public MyAppointmentsPage()
        {
            InitializeComponent();

            this.BindingContext = new MyAppointmentsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An expiry that does not parse skips the time check, so then only an empty session id
            // forces sign-in.
            var sessionExpiryDateParsed = DateTime.TryParse(Settings.SessionExpiryDate, out var sessionExpiryDate);

            // Verify if the session id is empty or if the session in the current device has expired
            if (string.IsNullOrEmpty(Settings.SessionId) || (sessionExpiryDateParsed && DateTime.Now > sessionExpiryDate))
            {
                Settings.SessionId = string.Empty;
                Settings.SessionExpiryDate = string.Empty;

                // The alert is not awaited, so the sign-in page is pushed while it is still
                // showing.
                DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
                Navigation.PushAsync(new MobileNumberPage());
                return;
            }

            MyAppointmentsViewModel viewModel = (MyAppointmentsViewModel)BindingContext;
            // Data loads once per page instance; returning from the details page re-runs
            // OnAppearing without reloading.
            if (!viewModel.isDataLoaded)
            {
                viewModel.LoadData();
            }
        }

        // When an item selected in the list, navigate to the appointment details page
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var detail = (AppointmentDetail)((ListView)sender).SelectedItem;
            await Navigation.PushAsync(new MyAppointmentDetailsPage(detail));
        }

        // Remove all pages, except Dashboard and My Appointments, from the navigation stack
        private void ResetNavigationStack()
        {
            if (Navigation != null && Navigation.NavigationStack.Count() > 0)
            {
                // Iterate over a copy, since RemovePage changes the stack being enumerated.
                foreach (Page page in Navigation.NavigationStack.ToList())
                {
                    if (!(page is DashboardPage) && !(page is MyAppointmentsPage))
                    {
                        Navigation.RemovePage(page);
                    }
                }
            }
        }
    }
}
