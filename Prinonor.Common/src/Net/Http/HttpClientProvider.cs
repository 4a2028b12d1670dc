using System;
using System.Net.Http;

namespace Prinonor.Common.Net.Http
{
    /// <summary>
    /// Builds HttpClients on one shared message handler: the platform's when set, otherwise a
    /// default HttpClientHandler created on first use.
    /// </summary>
    public class HttpClientProvider
    {
        private readonly object _lock = new object();
        private HttpMessageHandler _messageHandler;

        public HttpMessageHandler MessageHandler
        {
            get
            {
                lock (_lock)
                {
                    return _messageHandler ?? (_messageHandler = new HttpClientHandler());
                }
            }
            set
            {
                lock (_lock)
                {
                    _messageHandler = value;
                }
            }
        }

        /// <summary>
        /// The client does not own the handler, so disposing it leaves the handler usable for
        /// other clients.
        /// </summary>
        public HttpClient CreateClient()
        {
            return new HttpClient(MessageHandler, false);
        }
    }
}
