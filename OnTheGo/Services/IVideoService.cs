/*
 * Uploads a SelectedVideo for a Member to a URL, builds a thumbnail ImageSource from a file path,
 * and deletes a video by path.
 */
using OnTheGo.Models;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.Services
{
    public interface IVideoService
    {
        void UploadVideo(string url, SelectedVideo video, Member member);

        ImageSource GenerateThumbnail(string path);

        void DeleteVideo(string path);
    }
}
