// Stand-in for the Grial UI kit's layout-direction service: left-to-right or right-to-left, read
// from a culture, changed on request.
using System;
using System.Globalization;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// The direction starts right-to-left only when CultureService's current culture writes that
    /// way; SimulateLayoutDirectionChange sets it and raises LayoutDirectionChanged.
    /// </summary>
    public enum LayoutDirection
    {
        Ltr,
        Rtl,
        LeftToRight = Ltr
    }

    public interface ILayoutDirectionService
    {
        LayoutDirection LayoutDirection { get; }

        event EventHandler LayoutDirectionChanged;

        LayoutDirection ReadCultureLayoutDirection(CultureInfo culture);

        void SimulateLayoutDirectionChange(LayoutDirection direction);
    }

    public interface ILayoutDirectionServiceLocator
    {
        ILayoutDirectionService Service { get; }
    }

    public class LayoutDirectionService : ILayoutDirectionService
    {
        public static readonly LayoutDirectionService Instance = new LayoutDirectionService();

        public LayoutDirection LayoutDirection { get; private set; } = Read(CultureService.Instance.CurrentCulture);

        public event EventHandler LayoutDirectionChanged;

        public LayoutDirection ReadCultureLayoutDirection(CultureInfo culture) => Read(culture);

        public void SimulateLayoutDirectionChange(LayoutDirection direction)
        {
            LayoutDirection = direction;
            LayoutDirectionChanged?.Invoke(this, EventArgs.Empty);
        }

        static LayoutDirection Read(CultureInfo culture) => culture != null && culture.TextInfo.IsRightToLeft ? LayoutDirection.Rtl : LayoutDirection.Ltr;
    }

    public class LayoutDirectionServiceLocator : ILayoutDirectionServiceLocator
    {
        public ILayoutDirectionService Service => LayoutDirectionService.Instance;
    }
}
