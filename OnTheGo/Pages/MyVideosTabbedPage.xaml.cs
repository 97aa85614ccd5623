/*
 * Builds a tabbed page with one tab for the user's own videos and, for members who aren't
 * customers, a second tab; each tab is a MyVideosPage built over one shared video collection.
 */
using OnTheGo.Extensions;
using OnTheGo.Models;
using OnTheGo.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BribeRa.Mobile.Analytics.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyVideosTabbedPage : TabbedPage
    {
        ObservableCollection<SelectedVideo> Videos;
        public MyVideosTabbedPage(ObservableCollection<SelectedVideo> VideosArg)
        {

            InitializeComponent();

            AnalyticsHelper.JustLog("MyVideoTabbedLoading");

            //create the list of tabs
            Videos = VideosArg;
            List<VideoTab> VideoTabSources = new List<VideoTab>();
            VideoTabSources.Add(new VideoTab(VideoType.USER, AppResources.MyVideos, "ic_video_library_white_24dp.png"));

            // Customers get only the single user-videos tab.
            if (!App.Member.IsCustomer())
            {
                VideoTabSources.Add(new VideoTab(VideoType.FUSION, AppResources.FusionProVideos, "LoopsGrey.png"));
            }


            //set the item source
            this.ItemsSource = VideoTabSources;
            //add the templet
            this.ItemTemplate = new DataTemplate(() =>
            {
                // Every tab page receives the same collection instance, while TabbedPage sets each
                // page's binding context to its VideoTab item.
                return new MyVideosPage(Videos);
            });


            // Paired with the earlier log entry to mark the end of tab setup.
            AnalyticsHelper.JustLog("MyVideoTabbedLoaded");

        }
    }
}
