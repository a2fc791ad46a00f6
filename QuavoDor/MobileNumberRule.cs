using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// A Saudi mobile number in international form: 9665 and eight digits, such as 966501234567.
    /// </summary>
    public class MobileNumberRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, "^9665[0-9]{8}$");
        }
    }
}
