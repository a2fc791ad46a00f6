using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// Passes only when the text is exactly one digit, for example "7" but not "12".
    /// </summary>
    public class NumbersOnlyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            var textvalue = value as string;
            // A null value, or a T that is not a string, is matched as empty text and fails.
            var r = new Regex("^\\d$");
            var match = r.Match(textvalue ?? string.Empty);
            return match.Success;
        }
    }
}
