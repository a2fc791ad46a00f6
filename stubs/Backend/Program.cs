// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// `dotnet run --project stubs/Backend [--urls http://127.0.0.1:5080]`, the same builder as BackendServer.Start.
namespace QuavoDor.Backend
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            using var server = BackendServer.Create(args, "http://127.0.0.1:5080", inProcess: false);
            Console.WriteLine($"QuavoDor backend stand-in: API {server.ApiUrl} , calendar {server.CalendarUrl}");
            Console.WriteLine("Sign-in codes (the SMS stand-in) are printed here. Ctrl+C stops the server.");
            server.WaitForShutdown();
        }
    }
}
