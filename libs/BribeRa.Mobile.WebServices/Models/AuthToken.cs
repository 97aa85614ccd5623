/*
 * A token and the member it belongs to, together with the outcome fields inherited from
 * WebServiceError.
 */
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
    public class AuthToken : WebServiceError
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("user")]
        public Member User { get; set; }
    }
}
