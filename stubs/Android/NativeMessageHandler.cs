// Stand-in for the native HTTP handler package: the platform's own HTTP stack
// is .NET's here.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
