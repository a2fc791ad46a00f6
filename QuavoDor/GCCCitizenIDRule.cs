using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// A GCC citizen's national ID: eight to fifteen digits.
    /// </summary>
    public class GCCCitizenIDRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, "^[0-9]{8,15}$");
        }
    }
}
