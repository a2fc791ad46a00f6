// Stands in for Android's system resources of Xamarin.Forms: the Device.Styles text styles.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // Fixed sizes here; Xamarin.Forms on Android builds these styles from the theme's text
            // appearances.
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(24),
                [Device.Styles.SubtitleStyleKey] = TextStyle(16),
                [Device.Styles.BodyStyleKey] = TextStyle(16),
                [Device.Styles.CaptionStyleKey] = TextStyle(12),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(18),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14),
            };
        }

        static Style TextStyle(double size)
        {
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
        }
    }
}
