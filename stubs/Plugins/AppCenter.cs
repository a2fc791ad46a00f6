// Stand-in for Microsoft App Center (AppCenter, Analytics, Crashes, Distribute): nothing is sent;
// the start is recorded, events and handled errors are written to the console.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Started { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine("App Center event: " + name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("App Center error: " + exception);
        }
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public static class Distribute
    {
    }
}
