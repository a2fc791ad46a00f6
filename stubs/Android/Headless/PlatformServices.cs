// Stands in for the Android platform services of Xamarin.Forms (Device.PlatformServices): the
// Android runtime platform, the main loop, Android's named font sizes, timers on the main loop,
// animations finished at once (a phone with animations off), app assemblies, Device.OpenUri.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly global::Android.App.Activity activity;
        Assembly[] assemblies;

        public PlatformServices(global::Android.App.Activity activity)
        {
            this.activity = activity;
        }

        public bool IsInvokeRequired => !MainLoop.Main.IsLoopThread;

        /// <summary>
        /// Always Light in this stub; on Android the requested theme follows the device's night
        /// mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            MainLoop.Main.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new ImmediateTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return assemblies ?? (assemblies = AppAssemblies.Load(activity.GetType().Assembly));
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return useOldSizes ? 12 : 14;
                case NamedSize.Medium: return useOldSizes ? 14 : 18;
                case NamedSize.Large: return useOldSizes ? 18 : 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default:
                    return typeof(Button).IsAssignableFrom(targetElementType) || typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default in this stub; Xamarin.Forms on Android maps known
            // names to Android system colors.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // Throws in this stub; on Android this returns the app's isolated storage, which the
            // image cache uses.
            throw new NotSupportedException("This phone keeps no image cache.");
        }

        public void OpenUriAction(Uri uri)
        {
            var open = HeadlessPlatform.OpenUri;
            if (open == null)
            {
                Console.WriteLine("[phone] no app can open " + uri);
                return;
            }
            open(uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                {
                    MainLoop.Main.PostDelayed(interval, Tick);
                }
            }

            MainLoop.Main.PostDelayed(interval, Tick);
        }

        public void QuitApplication()
        {
            activity.Finish();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view measures at most 100 by 40 in this stub, whatever its content;
            // Xamarin.Forms on Android measures the native view.
            return new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }
    }
}
