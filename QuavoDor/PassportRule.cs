using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// A passport number: six to nine letters or digits.
    /// </summary>
    public class PassportRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, "^[A-Za-z0-9]{6,9}$");
        }
    }
}
