/*
 * JSON models for the login call: the request sends a user id and password, and the response
 * carries the access token, the API version, user and company details and several settings.
 */
using Prinonor.Common.Mono;
using Newtonsoft.Json;

namespace TALLEVIOMobile.Core.Models.Auth
{
    [Preserve(AllMembers = true)]
    public class AuthRequest
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    public class AuthResponse
    {
        [JsonProperty("accesstoken")]
        public string Accesstoken { get; set; }

        [JsonProperty("api_version")]
        public int ApiVersion { get; set; }

        [JsonProperty("api_revision")]
        public int ApiRevision { get; set; }

        [JsonProperty("displayname")]
        public string Displayname { get; set; }

        [JsonProperty("initials")]
        public string Initials { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("team")]
        public string Team { get; set; }

        /// <summary>
        /// These four initializers stay in place when the JSON omits the key, since Newtonsoft.Json
        /// only sets properties that are present in the input.
        /// </summary>
        [JsonProperty("rmforcefullsync")]
        public bool Rmforcefullsync { get; set; } = false;

        [JsonProperty("instantsync")]
        public bool Instantsync { get; set; } = true;

        [JsonProperty("networktimeout")]
        public int NetworkTimeout { get; set; } = 30;

        [JsonProperty("logretaintimespan")]
        public int LogRetainTimespan { get; set; } = 7;
    }
}
