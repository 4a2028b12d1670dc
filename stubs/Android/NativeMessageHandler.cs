// Stand-in for the native HTTP handler package: the platform's own HTTP stack
// is .NET's here. Without network (Xamarin.Essentials' Connectivity), each request fails
// as .NET's does when no connection can be made.
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                throw new HttpRequestException(HttpRequestError.ConnectionError, "Network is unreachable",
                    new SocketException((int)SocketError.NetworkUnreachable));
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
