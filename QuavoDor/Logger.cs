/*
 * Sends exceptions to App Center crash reporting through Crashes.TrackError.
 */
using System;
using Microsoft.AppCenter.Crashes;

namespace QuavoDor
{
    public static class Logger
    {
        public static void Log(Exception ex)
        {
            Crashes.TrackError(ex);
        }

        public static void Log(string msg)
        {
        }
    }
}
