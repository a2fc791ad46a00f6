// Stand-in for the Grial UI kit's OnOrientation markup extensions: the value for the device's
// idiom in portrait, the only orientation the app allows.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    public abstract class OnOrientation<T> : IMarkupExtension
    {
        public T PortraitPhone { get; set; }
        public T LandscapePhone { get; set; }
        public T PortraitTablet { get; set; }
        public T LandscapeTablet { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Device.Idiom == TargetIdiom.Tablet ? PortraitTablet : PortraitPhone;
        }
    }

    public class OnOrientationDouble : OnOrientation<double>
    {
    }

    public class OnOrientationLayoutOptions : OnOrientation<LayoutOptions>
    {
    }
}
