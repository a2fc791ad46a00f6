// Stands in for android.os.Build.VERSION: the phone runs Android 10 (API 29), the level of
// Debian's aapt and framework resources used to build QuavoDor.Droid.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
