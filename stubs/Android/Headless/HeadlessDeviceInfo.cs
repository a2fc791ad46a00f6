// Stands in for Android's Device.Info: a portrait phone screen of 1080x1920 pixels at density 3.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
