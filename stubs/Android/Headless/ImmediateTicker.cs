// Stands in for Android's animation ticker with system animations turned off: every Forms
// animation jumps to its end at once.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    sealed class ImmediateTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }
}
