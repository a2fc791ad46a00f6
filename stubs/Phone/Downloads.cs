// Stands in for what an Android phone does with a URI the app opens (Device.OpenUri): the
// document is downloaded into the downloads folder, and its path, type and size are reported.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android.Headless;

namespace QuavoDor.Phone
{
    /// <summary>
    /// Open fetches on a background task and holds the main loop busy meanwhile; the file is named
    /// from Content-Disposition, else the last URI segment, else download, and Saved reports the
    /// outcome.
    /// </summary>
    sealed class Downloads
    {
        readonly string folder;

        public Downloads(string folder)
        {
            this.folder = folder;
        }

        public event Action<string> Saved;

        public void Open(Uri uri)
        {
            var busy = MainLoop.Main.Busy();
            Task.Run(async () =>
            {
                try
                {
                    using (var client = new HttpClient())
                    using (var response = await client.GetAsync(uri))
                    {
                        response.EnsureSuccessStatusCode();
                        var name = response.Content.Headers.ContentDisposition?.FileName?.Trim('"')
                            ?? uri.Segments.Select(Uri.UnescapeDataString).LastOrDefault(s => s.Trim('/').Length > 0)?.Trim('/')
                            ?? "download";
                        Directory.CreateDirectory(folder);
                        var path = Path.Combine(folder, Path.GetFileName(name));
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        await File.WriteAllBytesAsync(path, bytes);
                        Saved?.Invoke("[phone] downloaded " + path + " (" + response.Content.Headers.ContentType?.MediaType + ", " + bytes.Length + " bytes)");
                    }
                }
                catch (Exception e)
                {
                    Saved?.Invoke("[phone] could not open " + uri + ": " + e.Message);
                }
                finally
                {
                    busy.Dispose();
                }
            });
        }
    }
}
