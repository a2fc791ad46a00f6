using System.Text.RegularExpressions;

namespace QuavoDor
{
    /// <summary>
    /// An e-mail address: a name, @ and a domain with a dot, without spaces.
    /// </summary>
    public class EmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return Regex.IsMatch(value as string ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
