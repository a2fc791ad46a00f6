/*
 * Holds the mobile number entered on the sign-in page, wrapped in a ValidatableObject, and a busy
 * flag, as bindable properties; it has no methods of its own.
 */
namespace QuavoDor
{
    /// <summary>
    /// ViewModel for the mobile number (sign-in) page.
    /// </summary>
    public class MobileNumberViewModel : ObservableObject
    {
        #region Members

        private ValidatableObject<string> _mobileNumber;
        private bool _isLoading;

        #endregion

        #region Constructors

        public MobileNumberViewModel() : base(false)
        {
            // Created here so a binding to MobileNumber or its members never meets null before
            // anything assigns the property.
            _mobileNumber = new ValidatableObject<string>();
        }

        #endregion

        #region Properties

        public ValidatableObject<string> MobileNumber
        {
            get { return _mobileNumber; }
            set { SetProperty(ref _mobileNumber, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        #endregion
    }
}
