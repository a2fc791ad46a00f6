/*
 * Holds a session ID and the date when that session expires.
 */
using System;

namespace QuavoDor
{
    public class Validator
    {
        public string SessionID { get; set; }
        public DateTime SessionExpiryDate { get; set; }
    }
}
