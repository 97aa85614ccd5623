/*
 * Data returned when a session is checked: the session id, commission details and rank, on top of
 * the error fields every web-service response inherits.
 */
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    public class CheckSession : WebServiceError
    {
        [JsonProperty("sessionid")]
        public string SessionId { get; set; }

        [JsonProperty("newCommision")]
        public bool NewCommission { get; set; }

        [JsonProperty("commission")]
        public string Commission { get; set; }

        [JsonProperty("rank")]
        public string Rank { get; set; }
    }
}
