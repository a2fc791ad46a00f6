namespace QuavoDor
{
    /// <summary>
    /// Fails for anything that is not a non-blank string, for text that is not a whole number,
    /// and for text that parses to zero.
    /// </summary>
    public class IsNotZeroOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            // A T that is not a string becomes null here and therefore fails the check.
            var val = value as string;

            if (string.IsNullOrWhiteSpace(val))
            {
                return false;
            }

            // Non-numeric or out-of-range text fails like zero.
            if (!int.TryParse(val, out var number) || number == 0)
            {
                return false;
            }

            return true;
        }
    }
}
