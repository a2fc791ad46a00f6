// Stand-in for the Grial UI kit's culture service: keeps the app's current culture and tells
// listeners when it changes.
using System;
using System.Globalization;

namespace UXDivers.Artina.Shared
{
    public class CultureChangedEventArgs : EventArgs
    {
        public CultureChangedEventArgs(CultureInfo newCulture)
        {
            NewCulture = newCulture;
        }

        public CultureInfo NewCulture { get; }
    }

    public interface ICultureService
    {
        CultureInfo CurrentCulture { get; }

        event EventHandler<CultureChangedEventArgs> CurrentCultureChanged;

        void SimulateCultureChange(CultureInfo culture);
    }

    public interface ICultureServiceLocator
    {
        ICultureService Service { get; }
    }

    public class CultureService : ICultureService
    {
        public static readonly CultureService Instance = new CultureService();

        public CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentCulture;

        public event EventHandler<CultureChangedEventArgs> CurrentCultureChanged;

        /// <summary>
        /// Sets the culture of every thread (formatting and resources) and raises CurrentCultureChanged.
        /// </summary>
        public void SimulateCultureChange(CultureInfo culture)
        {
            CurrentCulture = culture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            CurrentCultureChanged?.Invoke(this, new CultureChangedEventArgs(culture));
        }
    }

    public class CultureServiceLocator : ICultureServiceLocator
    {
        public ICultureService Service => CultureService.Instance;
    }
}
