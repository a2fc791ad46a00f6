// Stands in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init sets up Forms for the
// activity (platform services on the main loop, device info, phone idiom, system resources,
// renderer registrations) and keeps the activity as the app's Context.
using System;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android.Headless;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool registered;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices((global::Android.App.Activity)activity);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            if (!registered)
            {
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                registered = true;
            }
        }
    }
}
