/*
 * Holds the code typed on the authentication page and a busy flag as bindable properties; it has
 * no methods, so checking and sending the code happen elsewhere.
 */
namespace QuavoDor
{
    /// <summary>
    /// ViewModel for the SMS code (authentication) page.
    /// </summary>
    public class AuthenticationViewModel : ObservableObject
    {
        #region Members

        private string _otp;
        private bool _isLoading;

        #endregion

        #region Constructors

        public AuthenticationViewModel() : base(false)
        { }

        #endregion

        #region Properties

        public string OTP
        {
            get { return _otp; }
            set { SetProperty(ref _otp, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        #endregion
    }
}
