/*
 * Request body for a user account, serialized by hand so that the company name is sent only when
 * it has text.
 */
using Newtonsoft.Json.Linq;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    public class UserAccountRequest : IJsonWebServiceContent
    {
        public int Id { get; set; }
        public string Company { get; set; }

        public string ToJsonContent()
        {
            JObject json = new JObject();
            json.Add("id", Id);
            // For example, `Id` 5 with `Company` " " produces only {"id": 5}, with no "name" key.
            if (!string.IsNullOrWhiteSpace(Company))
            {
                json.Add("name", Company);
            }
            return json.ToString();
        }
    }
}
