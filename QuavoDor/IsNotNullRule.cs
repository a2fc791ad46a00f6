using System.Collections.Generic;

namespace QuavoDor
{
    /// <summary>
    /// Fails for null and for the type's default value, such as an unset date or a zero count.
    /// </summary>
    public class IsNotNullRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return value != null && !EqualityComparer<T>.Default.Equals(value, default(T));
        }
    }
}
