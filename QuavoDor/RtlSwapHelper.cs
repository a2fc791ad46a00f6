/*
 * Records which supported culture lays out left-to-right and which right-to-left, then switches
 * the app between them. Initialize must run first: it stores both culture names in static fields
 * that SwapDirection reads, and subscribes to the direction-change event. SwapDirection picks the
 * target from the current layout direction.
 */
using System;
using System.Linq;
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace QuavoDor
{
    public static class RtlSwapHelper
    {
        static string _ltrCulture;
        static string _rtlCulture;

        public static void Initialize(Page mainPage)
        {
            var currentCulture = UISettings.CultureService.CurrentCulture;

            var currentDirection = UISettings.LayoutDirectionService.ReadCultureLayoutDirection(currentCulture);

            // FirstOrDefault yields null when no supported culture differs in direction, leaving
            // one of the two names null.
            var alternateCult = UISettings.SupportedCultures.FirstOrDefault(x => UISettings.LayoutDirectionService.ReadCultureLayoutDirection(x) != currentDirection);

            //figure out which is LTR and which is RTL
            if (currentDirection == LayoutDirection.LeftToRight)
            {
                _ltrCulture = currentCulture?.Name;
                _rtlCulture = alternateCult?.Name;
            }
            else
            {
                _rtlCulture = currentCulture?.Name;
                _ltrCulture = alternateCult?.Name;
            }

            // Each call adds another handler, so calling Initialize twice subscribes twice.
            UISettings.LayoutDirectionService.LayoutDirectionChanged += LayoutDirectionChanged;

        }

        static void SwapDirection()
        {
            // A null name sends this to the in-place theme path instead of a culture change.
            if (_rtlCulture == null || _ltrCulture == null)
            {
                //fallback is just swap in place
                UISettings.SetTheme(UISettings.ReadCurrentTheme(), UISettings.LayoutDirectionService.LayoutDirection == LayoutDirection.LeftToRight);
            }
            else
            {
                // Currently left-to-right means switching to the right-to-left culture, and the
                // stored language setting is updated with it.
                if (UISettings.LayoutDirectionService.LayoutDirection == LayoutDirection.LeftToRight)
                {
                    UISettings.SetCulture(_rtlCulture);
                    Helpers.Settings.Language = "ar-EG";
                }
                else
                {
                    UISettings.SetCulture(_ltrCulture);
                    Helpers.Settings.Language = "en-US";
                }
            }
            
        }

        static void LayoutDirectionChanged(object sender, EventArgs e)
        {
           
        }
    }
}
