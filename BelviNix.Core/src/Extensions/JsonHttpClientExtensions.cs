using Prinonor.Common.Net.Http;

namespace BelviNix.Core.Extensions
{
    public static class JsonHttpClientExtensions
    {
        /// <summary>
        /// Replaces the client's authorisation header with the staff's access token.
        /// </summary>
        public static void AddAuthHeader(this JsonHttpClient client, string accessToken)
        {
            client.SetHeader(Constants.Network.Header.Authorization, Constants.Network.HeaderValues.AuthValue(accessToken));
        }
    }
}
