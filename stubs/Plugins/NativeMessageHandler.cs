// Stand-in for ModernHttpClient's NativeMessageHandler: the platform's own HTTP handler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
