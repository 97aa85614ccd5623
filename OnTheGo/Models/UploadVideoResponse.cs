/*
 * Response to a video upload, carrying the stored file's key, name, bucket, folder and URLs, along
 * with the inherited error fields.
 */
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    public class UploadVideoResponse : WebServiceError
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("bucket")]
        public string Bucket { get; set; }

        [JsonProperty("folder")]
        public string folder { get; set; }

        [JsonProperty("s3Url")]
        public string S3Url { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
