/*
 * Creates JSON HTTP clients from the shared client provider and stamps each with device id and app
 * version headers. Services such as company registration take one client when they are constructed
 * and reuse it.
 */
using Prinonor.Common;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Types.DeviceInfo;

namespace BelviNix.Core.Services
{
    public interface ITallevioHttpProvider
    {
        /// <summary>
        /// A new client that sends the device id and app version with every request.
        /// </summary>
        JsonHttpClient GetClient();
    }

    public class TallevioHttpProvider : ITallevioHttpProvider
    {
        private readonly HttpClientProvider _httpClientProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public TallevioHttpProvider(HttpClientProvider httpClientProvider, IDeviceInfoProvider deviceInfoProvider)
        {
            _httpClientProvider = httpClientProvider.NotNull();
            _deviceInfoProvider = deviceInfoProvider.NotNull();
        }

        public JsonHttpClient GetClient()
        {
            // Each call wraps a client newly created by the provider, so headers set on one client
            // never reach another.
            var client = new JsonHttpClient(_httpClientProvider.CreateClient());
            client.SetHeader(Constants.Network.Header.DeviceId, _deviceInfoProvider.UniqueDeviceId);
            // Version may be null, and then null is passed on to SetHeader.
            client.SetHeader(Constants.Network.Header.AppVersion, _deviceInfoProvider.Version?.ToString());
            return client;
        }
    }
}
