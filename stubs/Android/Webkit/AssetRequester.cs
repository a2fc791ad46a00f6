// Stands in for the part of Android's web view that serves file:///android_asset/... from the
// app's assets: here the Assets folder beside the app's assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Io;

namespace Android.Webkit
{
    class AssetRequester : BaseRequester
    {
        const string Prefix = "file:///android_asset/";

        internal static string AssetFolder => Path.Combine(AppContext.BaseDirectory, "Assets");

        public override bool SupportsProtocol(string protocol)
        {
            return protocol == "file";
        }

        protected override Task<IResponse> PerformRequestAsync(Request request, CancellationToken cancel)
        {
            var href = Uri.UnescapeDataString(request.Address.Href);
            var path = href.StartsWith(Prefix) ? Path.Combine(AssetFolder, href.Substring(Prefix.Length)) : null;
            var found = path != null && File.Exists(path);
            IResponse response = new DefaultResponse
            {
                Address = request.Address,
                StatusCode = found ? HttpStatusCode.OK : HttpStatusCode.NotFound,
                Headers = new Dictionary<string, string> { ["Content-Type"] = MimeType(path) },
                Content = found ? File.OpenRead(path) : new MemoryStream(),
            };
            return Task.FromResult(response);
        }

        static string MimeType(string path)
        {
            switch (Path.GetExtension(path ?? string.Empty).ToLowerInvariant())
            {
                case ".js": return "text/javascript";
                case ".css": return "text/css";
                case ".png": return "image/png";
                // Other extensions, such as .jpg or .svg, are served as text/html here; Android's
                // web view picks the type by extension.
                default: return "text/html";
            }
        }
    }
}
