/*
 * Wraps an HttpClient so that each call builds a new request message, copies in the shared
 * headers, serializes the body as UTF-8 JSON where the method carries one, and sends it.
 * SendChecked returns the response only on success; its callers dispose it once they have read it
 * or ignored it. Headers are kept in a case-insensitive concurrent dictionary, so they can be set
 * from another thread while requests run.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prinonor.Common.Extensions;

namespace Prinonor.Common.Net.Http
{
    /// <summary>
    /// Sends JSON bodies and reads JSON results with Newtonsoft.Json. Every request carries the
    /// headers set through <see cref="SetHeader"/>; a non-success status throws
    /// <see cref="ApiException"/>.
    /// </summary>
    public class JsonHttpClient
    {
        private readonly HttpClient _client;
        /// <summary>
        /// Case-insensitive, so setting "accept" after "Accept" replaces the value instead of
        /// adding a second header.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _headers = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public JsonHttpClient(HttpClient client)
        {
            _client = client.NotNull(nameof(client));
        }

        /// <summary>
        /// Sets a header sent with every following request, replacing any previous value; a null
        /// value removes it.
        /// </summary>
        public void SetHeader(string name, string value)
        {
            name.RequiresNotNull(nameof(name));
            if (value == null)
            {
                _headers.TryRemove(name, out _);
            }
            else
            {
                _headers[name] = value;
            }
        }

        public Task<T> GetParsed<T>(string url)
        {
            return SendParsed<T>(HttpMethod.Get, url, null, false);
        }

        public Task<T> PostParsed<T>(string url, object body)
        {
            return SendParsed<T>(HttpMethod.Post, url, body, true);
        }

        public Task Post(string url, object body)
        {
            return Send(HttpMethod.Post, url, body, true);
        }

        public Task Put(string url, object body)
        {
            return Send(HttpMethod.Put, url, body, true);
        }

        private async Task<T> SendParsed<T>(HttpMethod method, string url, object body, bool hasBody)
        {
            // The response is disposed as soon as its JSON has been read.
            using (var response = await SendChecked(method, url, body, hasBody).AnyContext())
            {
                var json = await response.Content.ReadAsStringAsync().AnyContext();
                return JsonConvert.DeserializeObject<T>(json);
            }
        }

        private async Task Send(HttpMethod method, string url, object body, bool hasBody)
        {
            // The empty using only disposes the successful response; nothing is read from it.
            using (await SendChecked(method, url, body, hasBody).AnyContext())
            {
            }
        }

        private async Task<HttpResponseMessage> SendChecked(HttpMethod method, string url, object body, bool hasBody)
        {
            using (var request = new HttpRequestMessage(method, url))
            {
                // Headers set while this loop runs may or may not be included in this request.
                foreach (var header in _headers)
                {
                    // Values are added without format validation; a header the request collection
                    // rejects is skipped without an error.
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // POST and PUT always send content, so a null body goes out as the JSON text null.
                if (hasBody)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                // The request is disposed when this method returns, but the response lives on and
                // belongs to the caller.
                var response = await _client.SendAsync(request).AnyContext();
                if (!response.IsSuccessStatusCode)
                {
                    // Buffered so the content stays readable after the request is disposed.
                    await response.Content.LoadIntoBufferAsync().AnyContext();
                    throw new ApiException(response);
                }
                return response;
            }
        }
    }
}
