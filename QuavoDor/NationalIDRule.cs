using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// A Saudi national ID: ten digits starting with 1.
    /// </summary>
    public class NationalIDRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, "^1[0-9]{9}$");
        }
    }
}
