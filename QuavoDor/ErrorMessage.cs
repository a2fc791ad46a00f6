/*
 * Wraps a single error message string.
 */
namespace QuavoDor
{
    public class ErrorMessage
    {
        public string Message { get; set; }
    }
}
