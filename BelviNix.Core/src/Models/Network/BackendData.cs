using Newtonsoft.Json;

namespace BelviNix.Core.Models.Network
{
    /// <summary>
    /// A company's backend as the portal names it.
    /// </summary>
    public class BackendData
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        public override string ToString()
        {
            return $"{Id} ({Url})";
        }
    }
}
