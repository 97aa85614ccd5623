/*
 * Adds a PUT whose content is serialized to a UTF-8 JSON body and handed to the base Send. The
 * token, the error responses and the sign-out on 401 therefore work as they do for every other
 * request.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Version 4 resources take JSON bodies instead of form fields.
    /// </summary>
    public class OnTheGoV4WebServiceViewModel : OnTheGoWebServiceViewModel
    {
        public Task<T> PutJson<T>(string url, IJsonWebServiceContent content, string action = null) where T : WebServiceError, new()
        {
            var request = new HttpRequestMessage(HttpMethod.Put, url)
            {
                Content = new StringContent(content.ToJsonContent(), Encoding.UTF8, "application/json")
            };
            return Send(request, action, JsonConvert.DeserializeObject<T>);
        }
    }
}
