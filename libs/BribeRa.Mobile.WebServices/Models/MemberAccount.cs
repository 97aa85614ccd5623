/*
 * An account's id and name as the service's JSON gives them, plus the inherited outcome fields.
 */
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
    public class MemberAccount : WebServiceError
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
