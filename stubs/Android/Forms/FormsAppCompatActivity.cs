// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a
// Forms Application. LoadApplication makes it Application.Current and shows its MainPage; the
// activity's start sends the app's start, then its pages appear; the back button goes to the
// pages first.
using System;
using Android.Content.Res;
using Android.OS;
using Xamarin.Forms.Platform.Android.Headless;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        bool created;
        Application application;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            created = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
            HeadlessPlatform.Current?.WindowShown();
        }

        protected void LoadApplication(Application application)
        {
            if (!created)
            {
                throw new InvalidOperationException("Activity OnCreate was not called prior to loading the application");
            }
            this.application = application;
            Application.Current = application;
            HeadlessPlatform.Show(application);
        }

        public override void OnBackPressed()
        {
            if (HeadlessPlatform.Current?.BackPressed() != true)
            {
                base.OnBackPressed();
                application?.SendSleep();
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
    }
}
