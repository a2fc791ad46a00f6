// Stands in for Android.App.ActivityAttribute: what Xamarin.Android writes into the manifest's
// <activity> element (QuavoDor.Droid's Properties/AndroidManifest.xml carries the same values).
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}
