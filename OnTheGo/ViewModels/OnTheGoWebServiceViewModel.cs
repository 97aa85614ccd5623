/*
 * Routes every service call through one shared, lazily built HttpClient and a single Send method.
 * Send logs the request, attaches the bearer token and reads the body. It turns a non-success
 * status or a connection failure into an error response. The typed helpers differ only in the HTTP
 * method and the body they build: none, form fields, or multipart with a file. List calls go
 * through SendList, which parses a JSON array and flags timeouts. The address helpers fill the
 * service's URL templates, most of them with the signed-in member's id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OnTheGo.Constants;
using OnTheGo.Resources;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Base of the view models that call the service. Every request goes through one HttpClient
    /// and carries the member's token once signed in. A failed request comes back as a response
    /// with IsError set and the service's message; it never throws.
    /// </summary>
    public class OnTheGoWebServiceViewModel : OnTheGoViewModel
    {
        /// <summary>
        /// Shared by every instance; built on first use and never replaced afterwards.
        /// </summary>
        private static HttpClient client;

        /// <summary>
        /// The platform may register its own HttpMessageHandler (its native one); otherwise the
        /// default handler is used.
        /// </summary>
        private static HttpClient Client
        {
            get
            {
                if (client == null)
                {
                    var handler = DependencyService.Get<HttpMessageHandler>();
                    client = handler == null ? new HttpClient() : new HttpClient(handler);
                }
                return client;
            }
        }

        /// <summary>
        /// Read again at each send, so signing in or out takes effect from the next request.
        /// </summary>
        public AuthToken Token => App.Token;

        public Task<T> Get<T>(string url, string action = null) where T : WebServiceError, new()
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url), action, JsonConvert.DeserializeObject<T>);
        }

        public Task<T> Post<T>(string url, KeyValuePair<string, string>[] values, string action = null) where T : WebServiceError, new()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(values) };
            return Send(request, action, JsonConvert.DeserializeObject<T>);
        }

        public Task<T> Delete<T>(string url, string action = null) where T : WebServiceError, new()
        {
            return Send(new HttpRequestMessage(HttpMethod.Delete, url), action, JsonConvert.DeserializeObject<T>);
        }

        public Task<T> PostFile<T>(string url, string filename, Stream file, string contentType, KeyValuePair<string, string>[] values, string action = null) where T : WebServiceError, new()
        {
            var content = new MultipartFormDataContent();
            foreach (var value in values)
            {
                // A null value is sent as an empty field rather than being left out.
                content.Add(new StringContent(value.Value ?? ""), value.Key);
            }
            var fileContent = new StreamContent(file);
            // With no content type given, the file part goes without a Content-Type header.
            if (!string.IsNullOrEmpty(contentType))
            {
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            }
            // The file part always goes last, under the field name file.
            content.Add(fileContent, "file", filename);
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content }, action, JsonConvert.DeserializeObject<T>);
        }

        public Task<ListResponse<T>> GetList<T>(string url, string action = null)
        {
            return SendList<T>(new HttpRequestMessage(HttpMethod.Get, url), action);
        }

        public Task<ListResponse<T>> PostList<T>(string url, KeyValuePair<string, string>[] values, string action = null)
        {
            return SendList<T>(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(values) }, action);
        }

        /// <summary>
        /// Lists come as a JSON array. Timeout is set when the service did not answer (code 0).
        /// </summary>
        private async Task<ListResponse<T>> SendList<T>(HttpRequestMessage request, string action)
        {
            // An empty body deserializes to null, so on success Items is always a collection, even
            // an empty one.
            var list = await Send(request, action, body => new ListResponse<T>
            {
                Items = JsonConvert.DeserializeObject<ObservableCollection<T>>(body) ?? new ObservableCollection<T>()
            });
            // Code stays 0 only on the exception path, where no status arrived; an HTTP error
            // always carries its nonzero status.
            list.Timeout = list.IsError && list.Code == 0;
            return list;
        }

        /// <summary>
        /// Sends the request and reads a successful body with read; an empty body reads as null.
        /// An answer of 401 while a member is signed in ends the session.
        /// </summary>
        protected async Task<T> Send<T>(HttpRequestMessage request, string action, Func<string, T> read) where T : WebServiceError, new()
        {
            // Logged before the try, so even a request that fails at once leaves its request
            // entry.
            AnalyticsHelper.JustLog(action + "Request", new Dictionary<string, string> { { "Url", request.RequestUri.ToString() } });
            try
            {
                if (Token != null)
                {
                    // Set on this request rather than on the shared client's default headers, so
                    // each request carries the token current at that moment.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.Token);
                }
                using (var response = await Client.SendAsync(request))
                {
                    // The body is read whatever the status, because error bodies carry the
                    // service's message.
                    var body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // read may return null for an empty body; callers such as DeleteUserVideo
                        // substitute a default.
                        return read(body);
                    }

                    AnalyticsHelper.JustLog(action + "Error", new Dictionary<string, string> { { "Status", ((int)response.StatusCode).ToString() } });
                    // With no member signed in, a 401 only comes back as an error and causes no
                    // logout.
                    if (response.StatusCode == HttpStatusCode.Unauthorized && App.Member != null)
                    {
                        // The logout is queued on the main thread, and the error below is returned
                        // without waiting for it.
                        Device.BeginInvokeOnMainThread(() => ((App)Application.Current).Logout(true));
                    }
                    // ErrorMessage returns null for a body that is not a JSON object or has no
                    // message, so the generic text is used instead.
                    return new T { IsError = true, Code = (int)response.StatusCode, Message = ErrorMessage(body) ?? AppResources.HttpErrorMessage };
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                AnalyticsHelper.Report(action + "Exception", e);
                // Code is left at 0, which SendList reads as a timeout.
                return new T { IsError = true, Message = AppResources.ConnectionErrorMessage };
            }
        }

        /// <summary>
        /// The service's errors carry {"message": "..."}.
        /// </summary>
        private static string ErrorMessage(string body)
        {
            try
            {
                // A missing key gives null through the cast. For example, a body of {"message":
                // "Video 4711 was not found."} yields that sentence.
                return (string)JObject.Parse(body)["message"];
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #region Addresses

        public string GetTemplateCategoriesUrl() => WebServices.TemplateCategories;

        public string GetTemplateListUrl(int categoryId, int subCategoryId) => string.Format(WebServices.TemplateList, categoryId, subCategoryId);

        public string GetCustomTemplateListUrl() => string.Format(WebServices.CustomTemplateList, Member.Id);

        public string GetSavedTemplateListUrl() => string.Format(WebServices.SavedTemplatelist, Member.Id);

        /// <summary>
        /// The opportunity and product lists share one address template and differ only in the
        /// category id.
        /// </summary>
        public string GetOpportunityTemplateListUrl() => string.Format(WebServices.TemplatesByCategoryId, TemplateId.OpportunityTemplatesCategoryId);

        public string GetProductTemplateListUrl() => string.Format(WebServices.TemplatesByCategoryId, TemplateId.ProductTemplatesCategoryId);

        public string GetContactsUrl() => string.Format(WebServices.Contacts, Member.Id);

        public string GetContactsImportUrl() => string.Format(WebServices.ContactsUpload, Member.Id);

        public string GetFusionProVideosUrl() => WebServices.FusionProVideos;

        public string GetUserVideosUrl() => string.Format(WebServices.UserVideos, Member.Id);

        /// <summary>
        /// Both video addresses pass the member id first and the video id second.
        /// </summary>
        public string GetEditUserVideoUrl(int videoId) => string.Format(WebServices.EditUserVideo, Member.Id, videoId);

        public string GetDeleteUserVideoUrl(int videoId) => string.Format(WebServices.DeleteUserVideo, Member.Id, videoId);

        public string GetVideoUploadUrl() => string.Format(WebServices.VideoUpload, Member.Id);

        public string GetMemberSendEmail() => string.Format(WebServices.SendVideoEmail, Member.Id);

        #endregion
    }
}
