// Stands in for a phone with the app installed: starts the backend replacement in this process
// (127.0.0.1, port 5080 or --port N / QUAVODOR_BACKEND_PORT) unless --backend URL /
// QUAVODOR_BACKEND_URL names a running one, starts the app, then shows the screen after every
// command read from stdin until quit (or the end of input).
using System;
using System.IO;
using System.Linq;
using QuavoDor.Backend;

namespace QuavoDor.Phone
{
    /// <summary>
    /// Main takes each option from its flag, else from a non-empty environment variable, and points
    /// the app at the api and ZALSALIN paths under the backend URL. It then reads commands,
    /// skipping blank and # lines and echoing input when it is redirected. Each line splits into a
    /// command, a control (one word or quoted text) and the rest, and the screen is shown after
    /// each command. A command's error is printed and the loop goes on; back ends the loop once the
    /// app closes, and a started backend is disposed on exit.
    /// </summary>
    static class Program
    {
        const string Help = @"commands (a control by its number, x:Name or text):
  type <control> <text>     pick <control> <item>     toggle <control>     date <control> <yyyy-MM-dd>
  tap <control>             answer <accept|cancel|button>                  back
  calendar                  show                      quit";

        static int Main(string[] args)
        {
            var backendUrl = Option(args, "--backend", "QUAVODOR_BACKEND_URL");
            var port = int.Parse(Option(args, "--port", "QUAVODOR_BACKEND_PORT") ?? "5080");
            var downloads = Option(args, "--downloads", "QUAVODOR_DOWNLOADS")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuavoDor", "Downloads");
            BackendServer backend = null;
            if (backendUrl == null)
            {
                backend = BackendServer.Start(port);
                backendUrl = backend.BaseUrl;
                Console.WriteLine("[phone] backend replacement on " + backendUrl);
            }
            backendUrl = backendUrl.TrimEnd('/') + "/";
            Console.WriteLine("[phone] downloads go to " + downloads);
            try
            {
                var phone = Handset.Start(backendUrl + "QuavoDorBackendv2/api/", backendUrl + "ZALSALIN/", downloads);
                Show(phone);
                var echo = Console.IsInputRedirected;
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (echo)
                    {
                        Console.WriteLine("> " + line);
                    }
                    if (line == "quit")
                    {
                        break;
                    }
                    try
                    {
                        if (!Run(phone, line))
                        {
                            Console.WriteLine("[phone] the app was closed");
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[phone] " + (e is ArgumentException || e is FormatException || e is InvalidOperationException ? string.Empty : e.GetType().Name + ": ") + e.Message);
                    }
                    Show(phone);
                }
            }
            finally
            {
                backend?.Dispose();
            }
            return 0;
        }

        static bool Run(Handset phone, string line)
        {
            var command = line.Split(' ', 2)[0];
            var (target, rest) = Target(line.Substring(command.Length).Trim());
            switch (command)
            {
                case "type": phone.Type(target, rest); break;
                case "pick": phone.Pick(target, rest); break;
                case "toggle": phone.Toggle(target); break;
                case "date": phone.Date(target, rest); break;
                case "tap": phone.Tap(target); break;
                case "answer": phone.Answer((target + " " + rest).Trim()); break;
                case "back": return phone.Back();
                case "calendar": Console.Write(phone.Calendar()); break;
                case "show": break;
                default: Console.WriteLine(Help); break;
            }
            return true;
        }

        // The control: a "quoted text" or one word; the rest of the line follows it.
        static (string Control, string Text) Target(string text)
        {
            if (text.StartsWith("\"") && text.IndexOf('"', 1) > 0)
            {
                var end = text.IndexOf('"', 1);
                return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var parts = text.Split(' ', 2);
            return (parts[0], parts.Length > 1 ? parts[1] : string.Empty);
        }

        static void Show(Handset phone)
        {
            try
            {
                phone.WaitIdle();
            }
            catch (Exception e)
            {
                Console.WriteLine("[phone] " + e.Message);
            }
            while (phone.Notices.TryDequeue(out var notice))
            {
                Console.WriteLine(notice);
            }
            Console.Write(phone.Screen());
        }

        static string Option(string[] args, string name, string variable)
        {
            var at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(variable) is string value && value.Length > 0 ? value : null;
        }
    }
}
