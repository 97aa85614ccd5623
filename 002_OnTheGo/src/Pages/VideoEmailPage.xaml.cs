using Com.BribeRa.OnTheGo.Theme;
using BribeRa.Mobile.Analytics.Helper;
using OnTheGo.Helpers;
using OnTheGo.Models;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    public partial class VideoEmailPage : ContentPage
    {
        /// <summary>
        /// Page-side controller for composing a video email; all state lives in this view model,
        /// and the page only mirrors it into labels, indicators and button states.
        /// </summary>
        VideoEmailPageViewModel Model;
        public VideoEmailPage()
        {
            InitializeComponent();
            Model = new VideoEmailPageViewModel();
            BindingContext = Model;
            setupVideoCollectionChange();
            HandleCollectionChange();
            // Passing null leaves the template image and model untouched; the call does nothing
            // until a template is chosen.
            TemplateSelected(null);
            SetupLoadButton();
            SetupSaveButton();
            SetupSendButton();
            loadDefaults();

            // A non-empty response holds the addresses that were rejected; the summary is rebuilt
            // either way, and the dialog is cleared so the next open starts from the model's
            // stored list.
            AdhocEmailDialog.PositiveClick += (sender, e) => {
                string response = Model.SetAdhocEmails(AdhocEmailDialog.CurrentText);
                if (response.Length > 0)
                    App.Error(string.Format(AppResources.AdhocEmailInvalid, response));
                AddRecipiants();
                AdhocEmailDialog.CurrentText = "";
            };
        }

        void setupVideoCollectionChange()
        {
            Model.SelectedVideos.CollectionChanged += (sender, e) => {
                HandleCollectionChange();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AddRecipiants();
            SenderLabel.Text = AppResources.From + ' ' + Model.SenderName;
        }

        async void SelecteVideoGestureRecognizer(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("AddVideosClicked");
            await Navigation.PushAsync(new VideoSelectorPage(Model.SelectedVideos));
        }

        async void SelectedTemplateGestureRecognizer(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("SetTemplateClicked");
            await Navigation.PushAsync(new TemplateSelectorPage(new TemplateSelected(TemplateSelected)));
        }

        async void OnSenderFrameTapped(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("FromSenderClicked");
            await Navigation.PushAsync(new SenderPage(Model.VideoEmail));
        }

        async void OnRecipientFrameTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("AddRecipientsClicked");
            string choice = await DisplayActionSheet(AppResources.Recipients, AppResources.Cancel, null,
                AppResources.AddFromContacts, AppResources.TypeEmail);
            if (AppResources.AddFromContacts.Equals(choice))
            {
                await Navigation.PushAsync(new EmailRecipientsPage(Model.GroupFilter, Model.SelectedGroups, Model.SelectedContacts));
            }
            else if (AppResources.TypeEmail.Equals(choice))
            {
                AdhocEmailDialog.CurrentText = Model.GetAdhocEmails();
                AdhocEmailDialog.ShowDialog();
            }
        }

        void TemplateSelected(Template template)
        {
            if (template != null)
            {
                AnalyticsHelper.JustLog("TemplateSelected", new Dictionary<string, string>
                {
                    ["TemplateTitle"] = template.Title,
                    ["IsDefault"] = template.Default.ToString()
                });

                // Building the Uri throws on a malformed thumbnail URL; the exception is swallowed
                // so the old image stays shown, while the template is still stored on the model
                // below.
                var imgSource = new UriImageSource();
                try
                {
                    imgSource.Uri = new Uri(template.GetThumbnailUrl());
                    imgSource.CachingEnabled = true;
                    // Thumbnails are cached for 30 days.
                    imgSource.CacheValidity = new TimeSpan(30, 0, 0, 0);
                    ImageSelectedTemplate.Source = imgSource;
                }
                catch (Exception) { }
                Model.SelectedTemplate = template;
            }
        }

        void LoadDraft(int id)
        {
            AnalyticsHelper.JustLog("LoadDraft");
            Model.LoadDraft(id);
            // Loading a draft replaces the model's template, so the thumbnail is refreshed from
            // it; a draft without a template leaves the old thumbnail shown.
            TemplateSelected(Model.SelectedTemplate);
        }

        /// <summary>
        /// Builds the "To" summary from typed addresses, then groups, then contacts, naming at most
        /// 6 entries in that order. With 4 addresses and 5 contacts, all 4 addresses and 2 contacts
        /// are named and the rest are counted as 3 more.
        /// </summary>
        async void AddRecipiants()
        {
            string value = "";
            int count = 0;
            int total = 0;

            foreach (string adhocEmail in Model.AdhocEmails)
            {
                if (count < 6)
                {
                    if (value.Length > 0)
                        value += ", ";
                    count += 1;
                    value += adhocEmail;
                }
                total += 1;
            }

            foreach (RecipientsGroup group in Model.SelectedGroups)
            {
                if (count < 6)
                {
                    if (value.Length > 0)
                        value += ", ";
                    count += 1;
                    value += group.GroupName;
                }
                total += 1;
            }

            foreach (Recipient contact in Model.SelectedContacts)
            {
                if (count < 6)
                {
                    if (value.Length > 0)
                        value += ", ";
                    count += 1;
                    value += contact.Name;
                }
                total += 1;
            }

            RecipientLabel.Text = AppResources.To + ' ' + value;
            if (count < total)
                RecipientLabel.Text += string.Format(AppResources.MoreRecipients, (total - count));
            // Recipients decide whether sending is allowed, so validation runs after every change
            // to them.
            Model.ValidateForSend();
        }

        public void DefaultTemplateGestureRecognizer(object sender, EventArgs args)
        {
            CheckboxDefaultTemplate.Toggle();
        }

        public void RemoveFreeTrialBannerGestureRecognizer(object sender, EventArgs args)
        {
            CheckboxRemoveFreeTrial.Toggle();
        }

        public void DefaultTemplateInfoGestureRecognizer(object sender, EventArgs args)
        {
            DisplayAlert(AppResources.DefaultTemplateInfoTitle, AppResources.DefaultTemplateInfoMessage, AppResources.Ok);
        }

        public void DefaultVideoEmailGestureRecognizer(object sender, EventArgs args)
        {
            CheckboxDefaultVideoEmail.Toggle();
        }

        public void DefaultVideoEmailInfoGestureRecognizer(object sender, EventArgs args)
        {
            DisplayAlert(AppResources.DefaultDraftInfoTitle, AppResources.DefaultDraftInfoMessage, AppResources.Ok);
        }

        public void UploadErrorGestureRecognizer(object sender, EventArgs args)
        {
            App.Error(AppResources.RemoveFailedVideos);
        }

        void SetupLoadButton()
        {
            LoadButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            LoadButton.Clicked += (sender, e) => {
                AnalyticsHelper.JustLog("LoadButtonClicked");
                Navigation.PushAsync(new VideoEmailDraftPage(new LoadDraft(LoadDraft)));
            };
        }

        void SetupSaveButton()
        {
            SaveButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            SaveButton.Clicked += (sender, e) => {
                AnalyticsHelper.JustLog("SaveButtonClicked");
                Model.SaveDraft();
                App.Message(AppResources.DraftSaved);
            };
        }

        void SetupSendButton()
        {
            SendButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            SendButton.Clicked += async (sender, e) => {
                AnalyticsHelper.JustLog("SendButtonClicked");

               // A null response means the send succeeded; anything else is treated as a failure
               // and is reported only when its IsError flag is set.
               var response = await Model.SendVideoEmail();

                if (response == null)
                {
                    App.Message(AppResources.VideoEmailSubmitted);
                    Model.SelectedTemplate = null;
                    // A new VideoEmail brings a new SelectedVideos collection, so the change
                    // handler is attached again below; otherwise upload progress for the new email
                    // would never update the page.
                    Model.VideoEmail = new VideoEmail();
                    Model.ResetSenderInfo();
                    SenderLabel.Text = AppResources.From + ' ' + Model.SenderName;
                    AddRecipiants();
                    setupVideoCollectionChange();
                    HandleCollectionChange();
                    // Defaults are applied after the reset so the new blank email starts from the
                    // default draft or template, as on first open.
                    loadDefaults();

                    await PageScroll.ScrollToAsync(PageScroll, ScrollToPosition.Start, true);
                    // On iOS a second scroll is issued without awaiting.
                    if ("iOS".Equals(Device.RuntimePlatform))
                    {
                        PageScroll.ScrollToAsync(PageScroll, ScrollToPosition.Start, true);
                    }
                }
                else if (response != null && response.IsError)
                {
                    App.Error(response.Message);
                }
            };
        }

        /// <summary>
        /// A default draft takes precedence over a default template; a draft id of 0 or less means
        /// no default draft exists, and then no template is applied either.
        /// </summary>
        void loadDefaults()
        {

            if (Settings.UseDefaultDraft)
            {
                int defaultDraftId = Model.GetDefaultVideoEmailId();
                if (defaultDraftId > 0)
                {
                    LoadDraft(defaultDraftId);
                }
            }
            else if (Settings.UseDefaultTemplate)
            {
                TemplateSelected(Model.GetDefaultTemplate());
            }
        }

        /// <summary>
        /// Videos upload one at a time: a new upload starts only when nothing is pending, and only
        /// the first video that needs one is started.
        /// </summary>
        void HandleCollectionChange() {
            bool showUploadIndicator = false;
            bool showErrorIndicator = false;
            int needsUpload = 0;
            int pendingCount = 0;
            foreach (SelectedVideo video in Model.SelectedVideos)
            {
                if (video.NeedsUpload())
                {
                    showUploadIndicator = true;
                    needsUpload++;
                }
                if (video.IsPendingUpload())
                {
                    showUploadIndicator = true;
                    pendingCount++;
                }
                if (video.IsUploadError())
                {
                    showErrorIndicator = true;
                }
            }

            if (needsUpload > 0 && pendingCount == 0)
            {
                foreach (SelectedVideo video in Model.SelectedVideos)
                {
                    if (video.NeedsUpload())
                    {
                        // The state is set without raising a notification, so this handler does
                        // not run again from inside its own loop; the video is already PENDING by
                        // the time the upload begins.
                        video.SetVideoStateWithoutNotify(VideoState.PENDING);
                        Model.UploadVideo(video);
                        break;
                    }
                }
            }
            // The handler can fire from background upload callbacks, so UI updates are marshalled
            // to the main thread.
            Device.BeginInvokeOnMainThread(() => {
                // A draft can be saved only when every video has finished uploading and none
                // failed.
                SaveButton.IsEnabled = (needsUpload == 0 && pendingCount == 0 && !showErrorIndicator);
                Model.ValidateForSend();
                if (needsUpload == 0 && pendingCount == 0)
                {
                    SelectedVideoCount.Text = string.Format(AppResources.VideoCount,
                        Model.SelectedVideos.Count);
                }
                else {
                    // The in-progress figure counts the video that is uploading plus the ones
                    // still waiting; with 5 videos, 1 pending and 2 waiting, it reports 3 of 5.
                    SelectedVideoCount.Text = string.Format(AppResources.VideoCountUploading, 
                        Model.SelectedVideos.Count, (pendingCount + needsUpload));
                }
                UploadErrorIndicator.IsVisible = showErrorIndicator;
                UploadIndicator.IsVisible = showUploadIndicator;
            });
        }
    }
}
