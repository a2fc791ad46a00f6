/*
 * Check tests a value and ValidationMessage describes the rule; IValidity holds a settable flag.
 */
namespace QuavoDor
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }

    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
