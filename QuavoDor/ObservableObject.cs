using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Plugin.Connectivity;

namespace QuavoDor
{
    /// <summary>
    /// Base of the view models: change notification, culture-change listening when asked for, and
    /// the connectivity and Saudi ID checks the pages share.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by a view model once its data has been loaded, so pages load it only once.
        /// </summary>
        public bool isDataLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        protected ObservableObject(bool listenCultureChanges)
        {
            if (listenCultureChanges)
            {
                UISettings.CultureService.CurrentCultureChanged += (sender, args) => OnCultureChanged(args.NewCulture);
            }
        }

        protected bool SetProperty<T>(ref T store, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(store, value))
            {
                return false;
            }

            store = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnCultureChanged(CultureInfo culture)
        {
        }

        public bool IsInternetConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// A Saudi national ID (first digit 1) or iqama (first digit 2): ten digits whose last one
        /// is the Luhn check digit of the other nine.
        /// </summary>
        public bool IsValidSaudiID(string id)
        {
            if (id == null || !Regex.IsMatch(id, "^[12][0-9]{9}$"))
            {
                return false;
            }

            var sum = 0;
            for (var i = 0; i < 10; i++)
            {
                var digit = id[i] - '0';
                if (i % 2 == 0)
                {
                    digit *= 2;
                    sum += digit > 9 ? digit - 9 : digit;
                }
                else
                {
                    sum += digit;
                }
            }

            return sum % 10 == 0;
        }
    }
}
