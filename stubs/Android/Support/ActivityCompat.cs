// Stands in for Android.Support.V4.App.ActivityCompat.RequestPermissions: the system dialog asks
// the user; on this phone the user allows, and the request is printed.
using System;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            Console.WriteLine("[phone] permission request " + requestCode + ": " + string.Join(", ", permissions) + " -> allowed");
            GrantedPermissions.Grant(permissions);
        }
    }
}
