using System;
using System.Net.Http;

namespace Prinonor.Common.Net.Http
{
    /// <summary>
    /// A request answered with a non-success status. The response is not disposed, so its content
    /// can still be read.
    /// </summary>
    public class ApiException : Exception
    {
        public HttpResponseMessage Response { get; }

        public ApiException(HttpResponseMessage response)
            : base($"{response?.RequestMessage?.Method} {response?.RequestMessage?.RequestUri} failed with status {(int?)response?.StatusCode} {response?.ReasonPhrase}")
        {
            Response = response.NotNull(nameof(response));
        }
    }
}
