// Stands in for the part of Android's runtime that starts an activity: on the main thread it
// creates the activity, then calls OnCreate (no saved state) and OnStart.
using System;
using Xamarin.Forms.Platform.Android.Headless;

namespace Android.App
{
    public static class ActivityLauncher
    {
        public static T Launch<T>() where T : Activity, new()
        {
            return (T)Launch(typeof(T));
        }

        public static Activity Launch(Type activityType)
        {
            return MainLoop.Main.Invoke(() =>
            {
                var activity = (Activity)Activator.CreateInstance(activityType);
                activity.PerformCreate(null);
                activity.PerformStart();
                return activity;
            });
        }
    }
}
