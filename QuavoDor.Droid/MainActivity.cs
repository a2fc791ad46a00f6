/*
 * Launcher activity. It swaps the splash theme for the app theme, initializes Forms and GrialKit,
 * records the starting locale and the screen width in density-independent units, and then loads
 * the shared App. The declared configuration changes reach OnConfigurationChanged instead of
 * restarting the activity. On API 19 and below, a locale different from the startup one makes the
 * activity recreate itself.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using Java.Lang;
using Lottie.Forms.Droid;
using UXDivers.Artina.Shared;
using ModernHttpClient;

namespace QuavoDor.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/Theme.Splash", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Locale | ConfigChanges.LayoutDirection, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private Java.Util.Locale _locale;
        protected override void OnCreate(Bundle bundle)
        {
            // The window feature, theme and toolbar resources must be set before base.OnCreate,
            // which builds the window from them.
            Window.RequestFeature(WindowFeatures.ActionBar);
            SetTheme(Resource.Style.MyTheme);
            ToolbarResource = Resource.Layout.Toolbar;
            TabLayoutResource = Resource.Layout.Tabbar;
                        base.OnCreate(bundle);

           

            global::Xamarin.Forms.Forms.Init(this, bundle);
            GrialKit.Init(this, "QuavoDor.Droid.GrialLicense");
            FormsHelper.ForceLoadingAssemblyContainingType(typeof(UXDivers.Effects.Effects));


            _locale = Resources.Configuration.Locale;

            // Pixels divided by density: 1080 px at density 3.0 gives a width of 360.
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

            

            LoadApplication(new App());
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // GrialKit is told about every configuration change, before the locale check.
            GrialKit.NotifyConfigurationChanged(newConfig);

            if (global::Android.OS.Build.VERSION.SdkInt <= global::Android.OS.BuildVersionCodes.Kitkat)
            {
                // Works around an issue with base .net framework in API 19 which allows incorrect locales to be returned
                if (!_locale.Equals(newConfig.Locale))
                {
                    Recreate();
                }
            }
        }
    }
}
