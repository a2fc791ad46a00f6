using System;
using System.IO;
using QuavoDor.Backend;
using QuavoDor.Phone;
using Xunit;

// Forms is global state: one app at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuavoDor.Tests
{
    /// <summary>
    /// Starts the app as the phone does, on a fresh phone: settings file in a temp folder, backend
    /// replacement in-process on a free port, MainActivity started by the Android stand-in.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "quavodor-test-" + Guid.NewGuid().ToString("N"));

        public AppFixture()
        {
            Environment.SetEnvironmentVariable("QUAVODOR_SETTINGS", Path.Combine(folder, "settings.json"));
            Backend = BackendServer.Start();
            Phone = Handset.Start(Backend.ApiUrl, Backend.CalendarUrl, Path.Combine(folder, "Downloads"));
        }

        public BackendServer Backend { get; }

        public Handset Phone { get; private set; }

        /// <summary>
        /// Signs in from the first-run screen as a user would: English, the number, the SMS code,
        /// the success alert; the dashboard is then on top.
        /// </summary>
        public void SignIn(string mobileNumber = "966500000001")
        {
            Phone.Tap("btnEnglish");
            Phone.Type("EntryMobile", mobileNumber);
            Phone.Tap("BtnSubmit");
            Phone.Type("OTP", Backend.LastSmsCode(mobileNumber));
            Phone.Tap("BtnValidate");
            Phone.Answer("Close");
        }

        /// <summary>The user closes the app and starts it again from the launcher: same settings file and server.</summary>
        public void Restart()
        {
            Phone.Activity.Finish();
            Phone = Handset.Start(Backend.ApiUrl, Backend.CalendarUrl, Path.Combine(folder, "Downloads"));
        }

        public void Dispose()
        {
            Backend.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
