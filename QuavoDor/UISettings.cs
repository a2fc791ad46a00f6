using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using UXDivers.Artina.Shared;

namespace QuavoDor
{
    /// <summary>
    /// Static hub for culture, layout direction and theme. Call Initialize first, because the
    /// supported culture list is null until then.
    /// </summary>
    public static class UISettings
    {
        /// <summary>
        /// Both services are resolved from DependencyService on first access and then reused.
        /// </summary>
        static ICultureService _CultureService;
        static ILayoutDirectionService _LayoutDirectionService;
        static CultureInfo[] _SupportedCultures;
        static LookupsList _LookupsList;

        public static IEnumerable<CultureInfo> SupportedCultures
        {
            get { return _SupportedCultures; }
        }

        public static LookupsList LookupsList
        {
            get { return QuavoDor.UISettings._LookupsList; }
            set { QuavoDor.UISettings._LookupsList = value; }
        }
        public static ICultureService CultureService
        {
            get
            {
                if (_CultureService == null)
                {
                    _CultureService = DependencyService.Get<ICultureServiceLocator>().Service;
                }

                return _CultureService;
            }
        }

        public static ILayoutDirectionService LayoutDirectionService
        {
            get
            {
                if (_LayoutDirectionService == null)
                {
                    _LayoutDirectionService = DependencyService.Get<ILayoutDirectionServiceLocator>().Service;
                }

                return _LayoutDirectionService;
            }
        }

        /// <summary>
        /// Initialized the UISettings object and sets a culture that belongs to the passed array of supported cultures.
        /// </summary>
        /// <param name="supportedCultures">Comma separated cultures.</param>
        public static void Initialize(params string[] supportedCultures)
        {
            // Each name must be a valid culture name, since the CultureInfo constructor throws on
            // an unknown one.
            _SupportedCultures = supportedCultures.Select(x => new CultureInfo(x)).ToArray();

            // This handler is attached before any culture is applied, so the SetCulture calls
            // below update the theme through it.
            CultureService.CurrentCultureChanged += (sender, args) =>
            {
                UpdateThemeForCulture(args.NewCulture);
            };

            // A saved language preference takes precedence over the device culture.
            var cachedCulture = QuavoDor.Helpers.Settings.Language;

            if (!string.IsNullOrEmpty(cachedCulture))
            {
                SetCulture(cachedCulture);
                return;
            }

            var ci = CultureService.CurrentCulture;

            // An unsupported device culture falls back to en-US, which only takes effect if en-US
            // is in the supported list.
            if (!IsCultureSupported(ci))
            {
                SetCulture("en-US");
            }
            else
            {
                // No culture change is simulated on this path, so the theme is applied directly
                // for the device culture.
                UpdateThemeForCulture(ci);
            }
        }

        /// <summary>
        /// Simulates a culture change, the services will update accordingly.
        /// </summary>
        /// <param name="culture">Culture to be set (string representation, in which the service will create a CultureInfo object from a name).</param>
        public static void SetCulture(string culture)
        {
            // An invalid name throws here. A valid but unsupported culture is ignored and nothing
            // changes.
            var ci = new CultureInfo(culture);
            if (IsCultureSupported(ci))
            {
                CultureService.SimulateCultureChange(ci);
            }
        }

        /// <summary>
        /// Sets the app's theme depending on the current layout direction of the device.
        /// </summary>
        /// <param name="theme">Theme.</param>
        public static void SetTheme(Theme theme)
        {
            SetTheme(theme, LayoutDirectionService.LayoutDirection == LayoutDirection.Rtl);
        }

        /// <summary>
        /// Sets the app's theme with the given layout direction and theme.
        /// </summary>
        /// <param name="theme">Theme.</param>
        /// <param name="isRtl">If set to <c>true</c> is rtl.</param>
        public static void SetTheme(Theme theme, bool isRtl)
        {
            // The body runs later on the UI thread, so the theme is not yet applied when this
            // method returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Set the theme
                switch (theme)
                {
                    case Theme.Dark:
                        Application.Current.Resources.MergedWith = isRtl ? typeof(GrialDarkRtlTheme) : typeof(GrialDarkTheme);
                        break;
                    case Theme.Enterprise:
                        Application.Current.Resources.MergedWith = isRtl ? typeof(GrialEnterpriseRtlTheme) : typeof(GrialEnterpriseTheme);
                        break;
                    case Theme.Light:
                        Application.Current.Resources.MergedWith = isRtl ? typeof(GrialLightRtlTheme) : typeof(GrialLightTheme);
                        break;
                    case Theme.Custom:
                        Application.Current.Resources.MergedWith = isRtl ? typeof(MyAppRtlTheme) : typeof(MyAppTheme);
                        break;
                    default:
                        Application.Current.Resources.MergedWith = isRtl ? typeof(MyAppRtlTheme) : typeof(MyAppTheme);
                        break;
                }

                // This will force the Artina Layout Directions to update too
                LayoutDirectionService.SimulateLayoutDirectionChange(isRtl ? LayoutDirection.Rtl : LayoutDirection.Ltr);
            });
        }

        /// <summary>
        /// Determines which is the current theme used in the app. The application.current.resources mergedwith must be loaded.
        /// </summary>
        /// <returns>The current theme.</returns>
        public static Theme ReadCurrentTheme()
        {
            var current = Application.Current.Resources.MergedWith;

            // Both direction variants map back to one theme. A null or unrecognised merged type,
            // including the MyApp themes, reads as Custom.
            if (current != null)
            {
                if (current == typeof(GrialLightTheme) || current == typeof(GrialLightRtlTheme))
                {
                    return Theme.Light;
                }
                else if (current == typeof(GrialDarkTheme) || current == typeof(GrialDarkRtlTheme))
                {
                    return Theme.Dark;
                }
                else if (current == typeof(GrialEnterpriseTheme) || current == typeof(GrialEnterpriseRtlTheme))
                {
                    return Theme.Enterprise;
                }
            }

            return Theme.Custom;
        }

        static void UpdateThemeForCulture(CultureInfo ci)
        {
            if (IsCultureSupported(ci))
            {
                var dir = LayoutDirectionService.ReadCultureLayoutDirection(ci);
                // Keeps the current theme and switches only its direction to match the culture.
                SetTheme(ReadCurrentTheme(), dir == LayoutDirection.Rtl);
            }
        }

        static bool IsCultureSupported(CultureInfo ci)
        {
            // A parent culture also matches. With "ar" supported, "ar-EG" passes, but "ar-SA"
            // fails when only "ar-EG" is listed.
            return _SupportedCultures.Any(x => x.Name == ci.Name || x.Name == ci.Parent.Name);
        }
    }

}
