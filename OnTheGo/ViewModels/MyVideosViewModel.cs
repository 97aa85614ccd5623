/*
 * Loads two video lists: the member's own videos and the shared company videos. Each list is read
 * from the local database when its stored hash check passes; otherwise it is fetched from the
 * service, saved to the database, and the hash is set. The member list is kept in a field so a
 * later delete can remove the matching item from what is shown. Chosen videos are appended to a
 * collection handed in by the caller, so the composer sees them at once. IsLoading starts true and
 * is cleared when a load ends, whether it failed or succeeded.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Helpers.Models;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Lists the member's videos and the company's videos, from the database while its hash holds
    /// and from the service otherwise; a chosen video joins the e-mail's selection.
    /// </summary>
    public class MyVideosViewModel : OnTheGoWebServiceViewModel
    {
        /// <summary>
        /// Owned by the caller that built this model; adding to it is the only way a choice reaches
        /// the e-mail.
        /// </summary>
        private readonly ObservableCollection<SelectedVideo> videos;
        /// <summary>
        /// Stays null until GetUserVideos runs, which is why DeleteUserVideo reaches it through a
        /// null-conditional.
        /// </summary>
        private ListResponse<UserVideo> userVideos;

        public MyVideosViewModel(ObservableCollection<SelectedVideo> videos)
        {
            this.videos = videos;
            IsLoading = true;
        }

        public async Task<ListResponse<UserVideo>> GetUserVideos()
        {
            // Replaced on every call, so items from an earlier load never linger.
            userVideos = new ListResponse<UserVideo>();
            // When the hash check fails, stored is null and the branch below goes to the service.
            var stored = Database.CheckDatabaseHash("UserVideo") ? Database.RetrieveUserVideos() : null;
            if (stored != null)
            {
                AnalyticsHelper.JustLog("UsingDatabaseForUserVideos");
                userVideos.Items = new ObservableCollection<UserVideo>(stored);
            }
            else
            {
                AnalyticsHelper.JustLog("UsingWebserviceForUserVideos");
                var response = await GetList<UserVideo>(GetUserVideosUrl(), "GetUserVideos");
                if (response.IsError)
                {
                    // The service's error response is returned in place of userVideos, which is
                    // left without loaded items.
                    IsLoading = false;
                    return response;
                }
                Database.SaveUserVideos(response.Items);
                Database.SetDatabaseHash("UserVideo");
                // Only the service result is sorted, descending by UserVideo's default comparison;
                // items from the database keep the order it returns them in.
                userVideos.Items = new ObservableCollection<UserVideo>(response.Items.OrderByDescending(i => i));
            }

            IsLoading = false;
            return userVideos;
        }

        /// <summary>
        /// Company videos grouped by their category, categories and titles in order.
        /// </summary>
        public async Task<GroupListResponse<string, FusionProVideo>> GetFusionProVideos()
        {
            var result = new GroupListResponse<string, FusionProVideo>();
            var stored = Database.CheckDatabaseHash("FusionProVideo") ? Database.RetrieveFusionProVideos() : null;
            if (stored == null)
            {
                AnalyticsHelper.JustLog("UsingWebserviceForFusionProVideos");
                var response = await GetList<FusionProVideo>(GetFusionProVideosUrl(), "GetFusionProVideos");
                if (response.IsError)
                {
                    // The list error is copied field by field because the grouped response is a
                    // different type.
                    result.Code = response.Code;
                    result.Message = response.Message;
                    result.IsError = true;
                    IsLoading = false;
                    return result;
                }
                Database.SaveFusionProVideos(response.Items);
                Database.SetDatabaseHash("FusionProVideo");
                stored = response.Items.ToList();
            }

            // Sorting by category before grouping keeps each category together, and GroupBy keeps
            // first-seen order. For example, videos in categories B, A, A come out as group A with
            // two videos, then group B.
            foreach (var group in stored.OrderBy(v => v.CategoryName).ThenBy(v => v).GroupBy(v => v.CategoryName))
            {
                result.GroupList.Add(new Grouping<string, FusionProVideo>(group.Key, group));
            }

            IsLoading = false;
            return result;
        }

        public void SelectVideo(UserVideo video)
        {
            // The current count becomes the new entry's position. With two videos already chosen,
            // the third gets 2.
            videos.Add(new SelectedVideo(video, videos.Count));
        }

        public void SelectVideo(FusionProVideo video)
        {
            videos.Add(new SelectedVideo(video, videos.Count));
        }

        /// <summary>
        /// Deleted on the service first; only then from the database and the shown list.
        /// </summary>
        public async Task<WebServiceError> DeleteUserVideo(int id)
        {
            IsLoading = true;
            // An empty success body reads as null and becomes a non-error WebServiceError, so the
            // local delete still runs.
            var response = await Delete<WebServiceError>(GetDeleteUserVideoUrl(id), "DeleteUserVideo") ?? new WebServiceError();
            if (!response.IsError)
            {
                Database.DeleteUserVideo(id);
                // Covers a delete made before any list was loaded, and an id that is not in the
                // shown list.
                var shown = userVideos?.Items.FirstOrDefault(v => v.VideoId == id);
                if (shown != null)
                {
                    userVideos.Items.Remove(shown);
                }
            }
            IsLoading = false;
            return response;
        }
    }
}
