/*
 * JSON model that System.Text.Json uses to map the lowercase "allowed" and "username" fields onto
 * these properties.
 */
using System.Text.Json.Serialization;

namespace ElvoNor.Core.Helpers
{
    public class ZentalioAPIResponse
    {
        [JsonPropertyName("allowed")]
        public bool Allowed { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }
    }
}
