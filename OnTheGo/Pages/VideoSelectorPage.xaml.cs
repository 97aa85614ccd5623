/*
 * Lets the user build a list of selected videos by picking one from the device, recording a new
 * one, or opening a separate page over the same collection, and then renaming or removing entries.
 * A SelectedVideoViewModel built from the passed collection is both the binding context and the
 * list's item source. A single title dialog serves adding and renaming: each flow stores its
 * confirm step in positiveAction just before showing the dialog, and the dialog's positive click
 * runs whichever action was stored last. ToggleUiForVideoSelection runs at start and on every
 * collection change to switch between the empty label and the list and to disable three buttons at
 * the video limit.
 */
using Com.BribeRa.Mobile.Shared.Controls;
using OnTheGo.Cells;
using OnTheGo.Models;
using OnTheGo.Resources;
using OnTheGo.Services;
using OnTheGo.ViewModels;
using System;
using System.Collections.ObjectModel;
using BribeRa.Mobile.Analytics.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoSelectorPage : ContentPage
    {
        /// <summary>
        /// Owns the Videos collection that drives the list, the default title number and the limit
        /// check.
        /// </summary>
        SelectedVideoViewModel ViewModel;
        /// <summary>
        /// Replaced by each flow right before ShowDialog, so a confirm always applies to the most
        /// recent request; it stays null until the first flow sets it, hence the null-conditional
        /// invoke.
        /// </summary>
        Action positiveAction;

        public VideoSelectorPage(ObservableCollection<SelectedVideo> VideosArg)
        {
            // Must run first because the named controls used below are created here.
            InitializeComponent();

            AnalyticsHelper.JustLog("VideoSelectorPageLoading");

            ViewModel = new SelectedVideoViewModel(VideosArg);

            BindingContext = ViewModel;

            // Keeps the label, list and button states in step with adds and removes from any
            // source, including the page pushed by SelectMyVideos.
            ViewModel.Videos.CollectionChanged += (sender, e) =>
            {
                ToggleUiForVideoSelection();
            };

            // Each cell gets EditVideoMethod as its callback, so a cell's rename, remove and error
            // actions are handled on this page.
            ListSelectedVideos.ItemTemplate = new DataTemplate(() =>
            {
                return new SelectedVideoCell(EditVideoMethod);
            });
            ListSelectedVideos.ItemsSource = ViewModel.Videos;
            ListSelectedVideos.HasUnevenRows = true;
            // Clearing the selection right after a tap keeps rows from staying highlighted.
            ListSelectedVideos.ItemTapped += (sender, e) =>
            {
                ListSelectedVideos.SelectedItem = null;
            };


            // CollectionChanged only fires on later changes, so the starting state is set here; an
            // empty collection shows LabelNoVideos and hides the list.
            ToggleUiForVideoSelection();

            SetupDoneAction();
            // Subscribed once for the page's lifetime; the flows swap the action it runs instead
            // of adding handlers.
            EditTitleDialog.PositiveClick += (sender, e) => positiveAction?.Invoke();

            AnalyticsHelper.JustLog("VideoSelectorPageLoaded");
        }

        /// <summary>
        /// Any Operation value other than these three cases falls through and does nothing.
        /// </summary>
        void EditVideoMethod(SelectedVideo video, Operation type)
        {
            switch (type)
            {
                case Operation.EditTitle:

                    AnalyticsHelper.JustLog("EditVideoTitle",
                        new System.Collections.Generic.Dictionary<string, string>
                        {
                            { "Id", video.Id + "" },
                            { "Name", video.DisplayName },
                            { "State", video.State.ToString() },
                        });

                    // Renaming offers a Cancel button, while the add flows set the negative text
                    // to empty.
                    EditTitleDialog.NegativeText = AppResources.Cancel;
                    // The closure captures this video and reads CurrentText only when confirmed,
                    // so it gets the text as the user edited it.
                    positiveAction = () =>
                    {
                        ViewModel.UpdateVideoTitle(EditTitleDialog.CurrentText, video);
                    };
                    EditTitleDialog.CurrentText = video.DisplayName;
                    EditTitleDialog.ShowDialog();
                    break;
                case Operation.Remove:

                    AnalyticsHelper.JustLog("RemoveVideo",
                       new System.Collections.Generic.Dictionary<string, string>
                       {
                            { "Id", video.Id + "" },
                            { "Name", video.DisplayName },
                            { "State", video.State.ToString() },
                      });

                    ViewModel.RemoveVideo(video);
                    break;
                case Operation.ShowError:

                    AnalyticsHelper.JustLog("ShowUploadError");

                    // VideoTooLarge picks the specific message; every other error shows the
                    // generic upload failure.
                    if (video.VideoTooLarge)
                        App.Error(AppResources.VideoTooLarge);
                    else
                        App.Error(AppResources.UploadFailed);

                    break;
            }
        }

        void AddVideoClicked(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("AddVideoFromDeviceClicked");

            SelectLocalVideo();
        }

        void MyVideosClicked(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("MyVideosClicked");

            SelectMyVideos();
        }

        void MakeVideoClicked(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("CreateVideoCliced");

            MakeNewVideo();
        }

        /// <summary>
        /// async void, so an exception from PopAsync is not seen by the toolbar command that calls
        /// it.
        /// </summary>
        private async void DoneClicked()
        {
            AnalyticsHelper.JustLog("VideoSelectionDoneClicked");

            await Navigation.PopAsync();
        }

        /// <summary>
        /// Order: initialize the media plugin, check support, pick, request a thumbnail, then
        /// prompt for a title; the video is only added when the dialog is confirmed. Only
        /// InvalidOperationException is caught here.
        /// </summary>
        async void SelectLocalVideo()
        {
            var CrossMedia = Plugin.Media.CrossMedia.Current;

            await CrossMedia.Initialize();

            if (CrossMedia.IsPickVideoSupported)
            {
                try
                {
                    var result = await CrossMedia.PickVideoAsync();

                    if (result != null)
                    {

                        AnalyticsHelper.JustLog("LocalVideoSelected",
                            new System.Collections.Generic.Dictionary<string, string>
                            {
                                { "Path", result.Path },
                            });

                        // The thumbnail is requested before the title prompt, so it is requested
                        // even if the dialog is never confirmed.
                        Xamarin.Forms.DependencyService.Get<IVideoService>().GenerateThumbnail(result.Path);

                        EditTitleDialog.NegativeText = "";
                        positiveAction = () =>
                        {
                            // Adds with the title as confirmed, then refreshes the UI directly as
                            // well as through CollectionChanged.
                            ViewModel.AddVideo(result.Path, EditTitleDialog.CurrentText);
                            ToggleUiForVideoSelection();
                        };
                        // Default title is numbered one past the current count; with 2 videos
                        // listed, the format receives 3.
                        EditTitleDialog.CurrentText = string.Format(AppResources.VideoLabel, ViewModel.Videos.Count + 1);
                        EditTitleDialog.ShowDialog();
                    }
                    else
                    {
                        // A null result means the picker was dismissed, so nothing is shown and
                        // nothing is added.
                        AnalyticsHelper.JustLog("LocalVideoSelectionCanceled");
                    }
                }
                catch (InvalidOperationException ioex)
                {
                    AnalyticsHelper.Report("LocalVideoSelectionException", ioex);
                }
            }
            else
            {
                AnalyticsHelper.JustLog("VideoPickerNotSupported");

                await DisplayAlert(AppResources.Error, AppResources.PickerNotSupported, AppResources.Ok);
            }
        }

        async void SelectMyVideos()
        {
            AnalyticsHelper.JustLog("SelectVideosClicked");

            // The pushed page receives the same collection instance the list shows.
            await Navigation.PushAsync(new MyVideosTabbedPage(ViewModel.Videos));
        }

        /// <summary>
        /// Same flow as SelectLocalVideo but records a new video, and it catches every exception
        /// and shows its message to the user.
        /// </summary>
        async void MakeNewVideo()
        {
            var CrossMedia = Plugin.Media.CrossMedia.Current;

            await CrossMedia.Initialize();

            if (CrossMedia.IsTakeVideoSupported)
            {
                try
                {
                    // Records at low quality; whether the clip is also saved to the album comes
                    // from the app settings.
                    var result = await CrossMedia.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions()
                    {
                        Quality = Plugin.Media.Abstractions.VideoQuality.Low,
                        SaveToAlbum = Helpers.Settings.SaveNewVideoToAlbum
                    });

                    if (result != null)
                    {
                        AnalyticsHelper.JustLog("LocalVideoCreated",
                            new System.Collections.Generic.Dictionary<string, string>
                            {
                                { "path", result.Path },
                            });

                        Xamarin.Forms.DependencyService.Get<IVideoService>().GenerateThumbnail(result.Path);

                        EditTitleDialog.NegativeText = "";
                        positiveAction = () =>
                        {
                            ViewModel.AddVideo(result.Path, EditTitleDialog.CurrentText);
                            ToggleUiForVideoSelection();
                        };
                        // Same numbering as the pick flow: one past the number of videos already
                        // listed.
                        EditTitleDialog.CurrentText = string.Format(AppResources.VideoLabel, ViewModel.Videos.Count + 1);
                        EditTitleDialog.ShowDialog();
                    }
                    else
                    {
                        AnalyticsHelper.JustLog("LocalVideoCreationCanceled");
                    }
                }
                catch (Exception ioex)
                {
                    AnalyticsHelper.Report("LocalVideoCreationException", ioex);

                    await DisplayAlert(AppResources.Error, ioex.Message, AppResources.Ok);
                }
            }
            else
            {
                AnalyticsHelper.JustLog("MakingVideoNotSupported");

                await DisplayAlert(AppResources.Error, AppResources.TakingVideoNotSupported, AppResources.Ok);
            }
        }

        void ToggleUiForVideoSelection()
        {
            // Guards against a null collection before counting.
            var hasVideos = ViewModel.Videos != null && ViewModel.Videos.Count > 0;

            LabelNoVideos.IsVisible = !hasVideos;
            ListSelectedVideos.IsVisible = hasVideos;

            // Equality test: the three buttons are disabled once Count equals
            // Constants.Video.MaxVideoCount and enabled again after a removal brings it below.
            var limitReached = ViewModel.Videos.Count == Constants.Video.MaxVideoCount;

            ButtonMyVideos.IsEnabled = !limitReached;
            ButtonFusionProVideos.IsEnabled = !limitReached;
            ButtonMakeNewVideo.IsEnabled = !limitReached;
        }

        void SetupDoneAction()
        {
            // Android shows an icon on the Done item; other platforms pass no icon. Both items are
            // primary with priority 0 and pop the page through DoneClicked.
            if ("Android".Equals(Device.RuntimePlatform))
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Done, "ic_done_white_24dp", () =>
                {
                    DoneClicked();
                }, ToolbarItemOrder.Primary, 0));
            }
            else
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, () =>
                {
                    DoneClicked();
                }, ToolbarItemOrder.Primary, 0));
            }
        }
    }
}
