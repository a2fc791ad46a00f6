// Stands in for java.util.Locale: language and country, compared by value.
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        internal Locale(CultureInfo culture)
        {
            var parts = culture.Name.Split('-');
            Language = parts[0];
            // Here "zh-Hans" gets country "Hans"; Java's Locale keeps scripts out of the country.
            Country = parts.Length > 1 ? parts[parts.Length - 1] : string.Empty;
        }

        public string Language { get; }

        public string Country { get; }

        public override bool Equals(object obj)
        {
            return obj is Locale other && other.Language == Language && other.Country == Country;
        }

        public override int GetHashCode()
        {
            return (Language + "_" + Country).GetHashCode();
        }

        public override string ToString()
        {
            return Country.Length == 0 ? Language : Language + "_" + Country;
        }
    }
}
