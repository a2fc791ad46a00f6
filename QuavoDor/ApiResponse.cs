/*
 * Wraps a result of type T together with a success flag and error text.
 */
namespace QuavoDor
{
    public class ApiResponse<T>
    {
        public T Data { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

    }
}
