// Stand-in for the Grial UI kit's platform start (GrialKit) and FormsHelper. It checks no licence:
// it looks the licence class up, finds none it can accept, and runs unlicensed.
using System;
using System.Linq;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    public static class GrialKit
    {
        static bool _noticeShown;

        public static void Init(object context, string licenseClassName)
        {
            if (!_noticeShown)
            {
                _noticeShown = true;
                var found = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetType(licenseClassName, false) != null);
                Console.WriteLine(found
                    ? $"Grial UI kit stand-in: licence class '{licenseClassName}' cannot be validated; the kit runs unlicensed."
                    : $"Grial UI kit stand-in: licence class '{licenseClassName}' not found; the kit runs unlicensed.");
            }

            DependencyService.Register<ICultureServiceLocator, CultureServiceLocator>();
            DependencyService.Register<ILayoutDirectionServiceLocator, LayoutDirectionServiceLocator>();
        }

        public static void NotifyConfigurationChanged(object newConfig)
        {
        }
    }

    public static class FormsHelper
    {
        /// <summary>
        /// Naming the type has already loaded its assembly; nothing is trimmed here.
        /// </summary>
        public static void ForceLoadingAssemblyContainingType(Type type)
        {
        }
    }
}
