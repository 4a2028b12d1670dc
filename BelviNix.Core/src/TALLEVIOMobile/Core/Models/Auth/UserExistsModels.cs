/*
 * JSON request and response for asking whether a user id exists; a missing user_exists key leaves
 * the answer false.
 */
using Prinonor.Common.Mono;
using Newtonsoft.Json;

namespace TALLEVIOMobile.Core.Models.Auth
{
    [Preserve(AllMembers = true)]
    public class UserExistsRequest
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class UserExistsResponse
    {
        [JsonProperty("user_exists")]
        public bool UserExists { get; set; }
    }
}
