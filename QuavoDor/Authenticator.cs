/*
 * Holds a transaction ID and how many minutes remain until it expires.
 */
namespace QuavoDor
{
    public class Authenticator
    {
        public int ExpiryPeriodInMins { get; set; }
        public int TransactionID { get; set; }
    }
}
