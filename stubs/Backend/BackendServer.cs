// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// the server object that `dotnet run` and other projects (the phone stand-in, the tests) start.
// Each instance has its own state; disposing it stops the server and its state is gone.
using System.Text.Json;
using Microsoft.AspNetCore.Diagnostics;

namespace QuavoDor.Backend
{
    public sealed class BackendServer : IDisposable
    {
        readonly WebApplication _app;
        readonly Store _store;
        int _disposed;

        BackendServer(WebApplication app, Store store, string address)
        {
            _app = app;
            _store = store;
            BaseUrl = address.TrimEnd('/') + "/";
        }

        /// <summary>Binds 127.0.0.1:port (0 = a free port) and returns once listening.</summary>
        public static BackendServer Start(int port = 0) => Create(Array.Empty<string>(), "http://127.0.0.1:" + port, inProcess: true);

        /// <summary>"http://127.0.0.1:&lt;port&gt;/"</summary>
        public string BaseUrl { get; }

        /// <summary>BaseUrl + "QuavoDorBackendv2/api/"</summary>
        public string ApiUrl => BaseUrl + Api.ApiPath.TrimStart('/');

        /// <summary>BaseUrl + "ZALSALIN/"</summary>
        public string CalendarUrl => BaseUrl + Api.CalendarPath.TrimStart('/');

        /// <summary>The last code the SMS stand-in sent to that number, null if none.</summary>
        public string LastSmsCode(string mobileNumber) => _store.LastCode(mobileNumber);

        /// <summary>Stops the server; its in-memory state is gone.</summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
            Task.Run(async () =>
            {
                try { await _app.StopAsync(); }
                finally { await _app.DisposeAsync(); }
            }).GetAwaiter().GetResult();
        }

        internal void WaitForShutdown() => _app.WaitForShutdownAsync().GetAwaiter().GetResult();

        /// <summary>
        /// The one builder: `dotnet run` passes its args (--urls honoured, else defaultUrl);
        /// Start binds exactly the given address and leaves the process's Ctrl+C and logging alone.
        /// </summary>
        internal static BackendServer Create(string[] args, string defaultUrl, bool inProcess)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = args.Append("--hostBuilder:reloadConfigOnChange=false").ToArray(),
                ContentRootPath = AppContext.BaseDirectory,
            });
            if (inProcess || string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(defaultUrl);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (inProcess)
            {
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
                builder.Services.AddSingleton<IHostLifetime, InProcessLifetime>();
            }

            var store = new Store(DataFile.Load());
            var app = builder.Build();
            app.UseExceptionHandler(new ExceptionHandlerOptions
            {
                // A JSON string body (TDM: {"Message"}) so the app's error path can read it.
                ExceptionHandler = async ctx =>
                {
                    var error = ctx.Features.Get<IExceptionHandlerFeature>()?.Error;
                    Console.Error.WriteLine("[backend stand-in] " + error);
                    ctx.Response.StatusCode = 500;
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    const string text = "Something went wrong on the server.";
                    object body = ctx.Request.Path.Value?.Contains("TDMResultInquiry", StringComparison.OrdinalIgnoreCase) == true
                        ? new ErrorMessage(text) : text;
                    await ctx.Response.WriteAsync(JsonSerializer.Serialize(body, Api.Json));
                },
            });
            Api.Map(app, store);

            try
            {
                Task.Run(() => app.StartAsync()).GetAwaiter().GetResult();
            }
            catch
            {
                Task.Run(async () => await app.DisposeAsync()).GetAwaiter().GetResult();
                throw;
            }
            var address = app.Urls.First()
                .Replace("://0.0.0.0:", "://127.0.0.1:").Replace("://[::]:", "://127.0.0.1:")
                .Replace("://+:", "://127.0.0.1:").Replace("://*:", "://127.0.0.1:");
            return new BackendServer(app, store, address);
        }

        /// <summary>In another program's process the server does not take over Ctrl+C or SIGTERM.</summary>
        sealed class InProcessLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
