/*
 * Serves every request on a free loopback port with one fixed status and HTML body, and points
 * Settings.BaseUrl there until Dispose restores the saved value and closes the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using QuavoDor.Helpers;

namespace QuavoDor.Tests
{
    /// <summary>
    /// What the app meets when a proxy or a crashed server stands in front of its server: every
    /// request gets one status and body. While it lives, the app's base URL points at it.
    /// </summary>
    public sealed class FailingServer : IDisposable
    {
        public const string ErrorPage = "<html><body><h1>500 Internal Server Error</h1></body></html>";

        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Read when the object is built, before the constructor replaces Settings.BaseUrl, so
        /// Dispose can put it back.
        /// </summary>
        readonly string baseUrl = Settings.BaseUrl;

        public FailingServer(HttpStatusCode status, string body)
        {
            // Port 0 makes the OS pick a free port; the socket is stopped at once so HttpListener
            // can bind that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            listener.BeginGetContext(Answer, null);

            void Answer(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.EndGetContext(result);
                    // Re-arms the accept before answering so later requests are also served; after
                    // Close, EndGetContext throws and the chain stops.
                    listener.BeginGetContext(Answer, null);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }

            Settings.BaseUrl = "http://127.0.0.1:" + port + "/QuavoDorBackendv2/api/";
        }

        public void Dispose()
        {
            Settings.BaseUrl = baseUrl;
            // Closing makes the pending accept fail, which Answer catches and returns from.
            listener.Close();
        }
    }
}
