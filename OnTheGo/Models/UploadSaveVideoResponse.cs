/*
 * Response to saving an uploaded video, giving the saved video's id.
 */
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    public class UploadSaveVideoResponse : WebServiceError
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
