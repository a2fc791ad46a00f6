// Stand-in for the Grial UI kit's Translate markup extension: the text of a key of the app's
// string resources (QuavoDor.Resx.AppResources) in the current UI culture.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    [ContentProperty("Key")]
    public class TranslateExtension : IMarkupExtension<string>
    {
        static ResourceManager _resources;

        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (_resources == null)
            {
                var type = Type.GetType("QuavoDor.Resx.AppResources, QuavoDor", true);
                _resources = (ResourceManager)type.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            }

            return _resources.GetString(Key, CultureInfo.CurrentUICulture) ?? Key;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
