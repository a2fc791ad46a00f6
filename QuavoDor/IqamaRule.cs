using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// A Saudi residence permit (iqama) number: ten digits starting with 2.
    /// </summary>
    public class IqamaRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, "^2[0-9]{9}$");
        }
    }
}
