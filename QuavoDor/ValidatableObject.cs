using System.Collections.Generic;
using System.Linq;

namespace QuavoDor
{
    /// <summary>
    /// A value with its validation rules. IsValid stays true until Validate finds a broken rule;
    /// ErrorsSummary then holds the first broken rule's message.
    /// </summary>
    public class ValidatableObject<T> : ObservableObject, IValidity
    {
        private T _value;
        private bool _isValid = true;
        private string _errorsSummary;

        public ValidatableObject() : base(false)
        {
            Validations = new List<IValidationRule<T>>();
        }

        public List<IValidationRule<T>> Validations { get; }

        public T Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { SetProperty(ref _isValid, value); }
        }

        public string ErrorsSummary
        {
            get { return _errorsSummary; }
            private set { SetProperty(ref _errorsSummary, value); }
        }

        public bool Validate()
        {
            var broken = Validations.FirstOrDefault(v => !v.Check(Value));
            ErrorsSummary = broken?.ValidationMessage;
            IsValid = broken == null;
            return IsValid;
        }
    }
}
