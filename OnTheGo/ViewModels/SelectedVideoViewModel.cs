using System.Collections.Generic;
using System.Collections.ObjectModel;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Edits the videos chosen for an e-mail. The collection is the e-mail's own, so the e-mail
    /// page sees every change and uploads new videos.
    /// </summary>
    public class SelectedVideoViewModel : OnTheGoWebServiceViewModel
    {
        public ObservableCollection<SelectedVideo> Videos { get; }

        public SelectedVideoViewModel(ObservableCollection<SelectedVideo> videos)
        {
            Videos = videos;
        }

        public void AddVideo(string path, string title)
        {
            Videos.Add(new SelectedVideo(title, Videos.Count, path));
        }

        public void RemoveVideo(SelectedVideo video)
        {
            Videos.Remove(video);
        }

        /// <summary>
        /// A video not uploaded yet only changes its title here; an uploaded one of the member's is
        /// renamed on the service and in the database too.
        /// </summary>
        public async void UpdateVideoTitle(string title, SelectedVideo video)
        {
            video.DisplayName = title;
            if (!video.IsUploaded() || video.VideoType != VideoType.USER)
            {
                return;
            }

            IsLoading = true;
            var values = new[] { new KeyValuePair<string, string>(Constants.WebServices.EditUserVideoTitleParameter, title) };
            var response = await Post<UserVideo>(GetEditUserVideoUrl(video.Id), values, "UpdateVideoTitle");
            IsLoading = false;

            if (response != null && response.IsError)
            {
                AnalyticsHelper.JustLog("UpdateVideoTitleError", new Dictionary<string, string> { { "Message", response.Message } });
                App.Error(response.Message);
                return;
            }
            Database.UpdateVideoName(video.Id, title);
        }
    }
}
