/*
 * Builds, in code, a form for composing a video email with template, videos, sender, recipients,
 * subject, message and draft sections, all bound by name to a VideoEmailPageViewModel set as
 * BindingContext. The constructor builds the layout, creates the model, hooks the model's video
 * collection, wires the three bottom buttons and applies a default draft or template. Child pages
 * for videos, templates, sender, recipients and drafts are pushed onto the navigation stack;
 * template and draft choices come back through the TemplateSelected and LoadDraft delegates.
 * HandleCollectionChange refreshes the upload indicators and starts one upload at a time, and
 * AddRecipiants rebuilds the "To" summary and revalidates. After a successful send the model gets
 * a fresh VideoEmail, and the collection handler and defaults are applied again.
 */
using Com.BribeRa.OnTheGo.Theme;
using FFImageLoading.Forms;
using BribeRa.Mobile.Controls;
using BribeRa.Mobile.Helpers.Converters;
using BribeRa.Mobile.Views;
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
        /// <summary>
        /// The order of the steps matters: controls must exist before anything touches them, and
        /// the model must exist before bindings, handlers or defaults can read it.
        /// </summary>
        public VideoEmailPage()
        {
            // Creates every control field and the bindings; each later step dereferences those
            // fields, so this call comes first.
            InitializeComponent();
            Model = new VideoEmailPageViewModel();
            // From here the bindings created in InitializeComponent resolve against this model
            // instance.
            BindingContext = Model;
            // Subscribes to the collection the model holds right now; a later replacement of that
            // collection needs a new subscription.
            setupVideoCollectionChange();
            // Run once directly, because no change event has fired yet and the count label and
            // indicators would otherwise stay at their initial state.
            HandleCollectionChange();
            // Passing null leaves the template image and model untouched; the call does nothing
            // until a template is chosen.
            TemplateSelected(null);
            // The three button setups each attach one Clicked handler; calling one twice would
            // attach a second handler and run its action twice per click.
            SetupLoadButton();
            SetupSaveButton();
            SetupSendButton();
            // Applied last, so the thumbnail control, the button handlers and the collection
            // handler are already in place when a draft or template is loaded.
            loadDefaults();

            // A non-empty invalidEmails holds the addresses that were rejected; the summary is rebuilt
            // either way, and the dialog is cleared so the next open starts from the model's
            // stored list.
            AdhocEmailDialog.PositiveClick += (sender, e) => {
                // The raw dialog text goes to the model, which parses it; its return value drives
                // the error below.
                string invalidEmails = Model.SetAdhocEmails(AdhocEmailDialog.CurrentText);
                if (invalidEmails.Length > 0)
                    App.Error(string.Format(AppResources.AdhocEmailInvalid, invalidEmails));
                // Rebuilds the summary from the model's lists, so the label shows the addresses
                // the model kept.
                AddRecipiants();
                AdhocEmailDialog.CurrentText = "";
            };
        }

        /// <summary>
        /// The handler is tied to the collection instance that Model.SelectedVideos returns at this
        /// moment. Each call adds one more subscription to that instance, so it is called once per
        /// collection: in the constructor and after a send replaces the email.
        /// </summary>
        void setupVideoCollectionChange()
        {
            // Any add, remove or replace in the collection re-runs the full scan in
            // HandleCollectionChange.
            Model.SelectedVideos.CollectionChanged += (sender, e) => {
                HandleCollectionChange();
            };
        }

        /// <summary>
        /// OnAppearing also fires when a pushed child page is popped, so the recipient and sender
        /// pages' edits show up here on return.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recipients may have changed on EmailRecipientsPage, so the summary and the send
            // check are redone every time the page shows.
            AddRecipiants();
            // Adding the char ' ' to a string concatenates it, giving for example "From" followed
            // by a space and the sender name.
            SenderLabel.Text = AppResources.From + ' ' + Model.SenderName;
        }

        async void SelecteVideoGestureRecognizer(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("AddVideosClicked");
            // Passes the model's own collection object, not a copy, so changes made to it raise
            // the CollectionChanged handler attached on this page.
            await Navigation.PushAsync(new VideoSelectorPage(Model.SelectedVideos));
        }

        async void SelectedTemplateGestureRecognizer(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("SetTemplateClicked");
            // The selector page is handed a delegate wrapping TemplateSelected, the path by which
            // a chosen template reaches this page and its model.
            await Navigation.PushAsync(new TemplateSelectorPage(new TemplateSelected(TemplateSelected)));
        }

        async void OnSenderFrameTapped(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("FromSenderClicked");
            // Hands over the current VideoEmail object; the sender label is refreshed from the
            // model in OnAppearing after the page returns.
            await Navigation.PushAsync(new SenderPage(Model.VideoEmail));
        }

        async void OnRecipientFrameTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            AnalyticsHelper.JustLog("AddRecipientsClicked");
            // DisplayActionSheet returns the text of the tapped button, the cancel text, or null
            // when dismissed without a choice.
            string choice = await DisplayActionSheet(AppResources.Recipients, AppResources.Cancel, null,
                AppResources.AddFromContacts, AppResources.TypeEmail);
            // Equals is called on the resource string, so a null choice simply compares false
            // instead of throwing; cancel and dismissal fall through both branches and do nothing.
            if (AppResources.AddFromContacts.Equals(choice))
            {
                // The filter and both selection lists go to the recipients page as the model's
                // objects; the summary is rebuilt in OnAppearing on return.
                await Navigation.PushAsync(new EmailRecipientsPage(Model.GroupFilter, Model.SelectedGroups, Model.SelectedContacts));
            }
            else if (AppResources.TypeEmail.Equals(choice))
            {
                // The dialog is prefilled with the model's current addresses, so confirming
                // replaces the whole typed list rather than appending to it.
                AdhocEmailDialog.CurrentText = Model.GetAdhocEmails();
                AdhocEmailDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Called at startup, from the template selector, after loading a draft and from
        /// loadDefaults; a null template leaves both the image and the model as they are.
        /// </summary>
        void TemplateSelected(Template template)
        {
            if (template != null)
            {
                // Logs the title and the default flag; template.Title and template.Default are
                // read before the try, so only the Uri step below is guarded.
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
                    // new Uri throws UriFormatException for a malformed or relative string and
                    // ArgumentNullException for null; either skips the image assignment.
                    imgSource.Uri = new Uri(template.GetThumbnailUrl());
                    imgSource.CachingEnabled = true;
                    // Thumbnails are cached for 30 days.
                    imgSource.CacheValidity = new TimeSpan(Constants.Video.ThumbnailCacheDays, 0, 0, 0);
                    // The image source is swapped only after the Uri and cache settings succeed,
                    // so a failed build never leaves a half-set source.
                    ImageSelectedTemplate.Source = imgSource;
                }
                catch (Exception) { }
                Model.SelectedTemplate = template;
            }
        }

        /// <summary>
        /// Target of the LoadDraft delegate given to VideoEmailDraftPage, and also used by
        /// loadDefaults with the stored default draft id.
        /// </summary>
        void LoadDraft(int id)
        {
            AnalyticsHelper.JustLog("LoadDraft");
            // The model replaces its own state from the draft; the page then mirrors only the
            // template, since the other fields reach the screen through bindings.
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
            // value holds the joined names, count how many were named, and total how many
            // recipients exist across all three lists.
            string value = "";
            int count = 0;
            int total = 0;

            // Typed addresses come first, so they fill the six named slots before any group or
            // contact does.
            foreach (string adhocEmail in Model.AdhocEmails)
            {
                // The cap of 6 is checked per item; once reached, later items are only counted in
                // total.
                if (count < 6)
                {
                    // A separator goes in only after the first named entry, so the text never
                    // starts with a comma.
                    if (value.Length > 0)
                        value += ", ";
                    count += 1;
                    value += adhocEmail;
                }
                // Every item is counted here whether or not it was named, which gives the figure
                // for the "more" suffix.
                total += 1;
            }

            // Groups are named by GroupName and share the same six-slot budget as typed addresses.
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

            // Contacts are named last, so with many addresses or groups they may appear only in
            // the "more" count.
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

            // With no recipients at all, the label reads just the "To" text followed by a space.
            RecipientLabel.Text = AppResources.To + ' ' + value;
            // count falls short of total only once more than six recipients exist; for 10
            // recipients the suffix is formatted with 4.
            if (count < total)
                RecipientLabel.Text += string.Format(AppResources.MoreRecipients, (total - count));
            // Recipients decide whether sending is allowed, so validation runs after every change
            // to them.
            Model.ValidateForSend();
        }

        /// <summary>
        /// The whole default-template row is tappable, so the tap flips the checkbox even when it
        /// lands on the label beside it.
        /// </summary>
        public void DefaultTemplateGestureRecognizer(object sender, EventArgs args)
        {
            // Toggle changes IsSelected, and the two-way binding carries the new value into the
            // model's DefaultTemplate property.
            CheckboxDefaultTemplate.Toggle();
        }

        public void RemoveFreeTrialBannerGestureRecognizer(object sender, EventArgs args)
        {
            // Flips the remove-banner checkbox; its two-way binding writes RemoveFreeTrialBanner
            // on the model.
            CheckboxRemoveFreeTrial.Toggle();
        }

        public void DefaultTemplateInfoGestureRecognizer(object sender, EventArgs args)
        {
            // DisplayAlert is not awaited, so the handler returns at once while the alert stays
            // open.
            DisplayAlert(AppResources.DefaultTemplateInfoTitle, AppResources.DefaultTemplateInfoMessage, AppResources.Ok);
        }

        public void DefaultVideoEmailGestureRecognizer(object sender, EventArgs args)
        {
            // Flips the default-draft checkbox, whose two-way binding writes the model's
            // DefaultDraft property.
            CheckboxDefaultVideoEmail.Toggle();
        }

        public void DefaultVideoEmailInfoGestureRecognizer(object sender, EventArgs args)
        {
            DisplayAlert(AppResources.DefaultDraftInfoTitle, AppResources.DefaultDraftInfoMessage, AppResources.Ok);
        }

        public void UploadErrorGestureRecognizer(object sender, EventArgs args)
        {
            // Tapping the red error icon only shows a message asking the user to remove failed
            // videos; nothing is removed here.
            App.Error(AppResources.RemoveFailedVideos);
        }

        void SetupLoadButton()
        {
            // The button text colour comes from the current theme at setup time and is not updated
            // if the theme changes later.
            LoadButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            LoadButton.Clicked += (sender, e) => {
                AnalyticsHelper.JustLog("LoadButtonClicked");
                // PushAsync is not awaited in this handler; the draft page reports its choice back
                // through the LoadDraft delegate.
                Navigation.PushAsync(new VideoEmailDraftPage(new LoadDraft(LoadDraft)));
            };
        }

        void SetupSaveButton()
        {
            SaveButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            SaveButton.Clicked += (sender, e) => {
                AnalyticsHelper.JustLog("SaveButtonClicked");
                // The Save button is enabled only when no video is waiting, uploading or failed,
                // as set in HandleCollectionChange.
                Model.SaveDraft();
                // The confirmation is shown right after SaveDraft returns.
                App.Message(AppResources.DraftSaved);
            };
        }

        void SetupSendButton()
        {
            SendButton.TextColor = ThemeHelper.Theme.PrimaryColor;
            // An async lambda on Clicked runs as async void, so exceptions from the awaited send
            // are not caught by this handler.
            SendButton.Clicked += async (sender, e) => {
                AnalyticsHelper.JustLog("SendButtonClicked");

               // A null response means the send succeeded; anything else is treated as a failure
               // and is reported only when its IsError flag is set.
               var response = await Model.SendVideoEmail();

                // Only a null response leads to the reset below; a non-null response without
                // IsError set shows nothing.
                if (response == null)
                {
                    App.Message(AppResources.VideoEmailSubmitted);
                    // Clearing the template flips every view bound through the null converters
                    // back to the "no template" row.
                    Model.SelectedTemplate = null;
                    // A new VideoEmail brings a new SelectedVideos collection, so the change
                    // handler is attached again below; otherwise upload progress for the new email
                    // would never update the page.
                    Model.VideoEmail = new VideoEmail();
                    // Sender information goes back to its initial state, and the label is
                    // rewritten from SenderName once the defaults are in.
                    Model.ResetSenderInfo();
                    // The fresh email has empty recipient lists, so the summary drops to the bare
                    // "To" text and the send check runs again.
                    AddRecipiants();
                    setupVideoCollectionChange();
                    // Rescans the new, usually empty, collection so the count and indicators reset
                    // without waiting for a change event.
                    HandleCollectionChange();
                    // Defaults are applied after the reset so the new blank email starts from the
                    // default draft or template, as on first open.
                    loadDefaults();
                    // Set after loadDefaults, so a default draft's sender, if it carries one, is
                    // what the label shows.
                    SenderLabel.Text = AppResources.From + ' ' + Model.SenderName;

                    // Scrolls the page back to the top so the template section of the new email is
                    // in view.
                    await PageScroll.ScrollToAsync(PageScroll, ScrollToPosition.Start, true);
                    // On iOS a second scroll is issued without awaiting.
                    if ("iOS".Equals(Device.RuntimePlatform))
                    {
                        PageScroll.ScrollToAsync(PageScroll, ScrollToPosition.Start, true);
                    }
                }
                else if (response != null && response.IsError)
                {
                    // The server's message is shown as given; a response with IsError false is
                    // dropped without notice.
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

            // Both flags are read from the persistent settings store; UseDefaultDraft defaults to
            // false and UseDefaultTemplate to true.
            if (Settings.UseDefaultDraft)
            {
                // The model supplies the id of the stored default draft.
                int defaultDraftId = Model.GetDefaultVideoEmailId();
                if (defaultDraftId > 0)
                {
                    LoadDraft(defaultDraftId);
                }
            }
            else if (Settings.UseDefaultTemplate)
            {
                // When the model has no default template and returns null, TemplateSelected does
                // nothing and the "no template" row stays.
                TemplateSelected(Model.GetDefaultTemplate());
            }
        }

        /// <summary>
        /// Videos upload one at a time: a new upload starts only when nothing is pending, and only
        /// the first video that needs one is started.
        /// </summary>
        void HandleCollectionChange() {
            // Upload indicator, error indicator and the two counts are gathered in one pass over
            // the collection.
            bool showUploadIndicator = false;
            bool showErrorIndicator = false;
            int needsUploadCount = 0;
            int pendingCount = 0;
            foreach (SelectedVideo video in Model.SelectedVideos)
            {
                // The three state checks are independent, so one video can add to more than one
                // flag or count.
                if (video.NeedsUpload())
                {
                    showUploadIndicator = true;
                    needsUploadCount++;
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

            // The handler can fire from background upload callbacks, so UI updates are marshalled
            // to the main thread.
            Device.BeginInvokeOnMainThread(() => {
                // A draft can be saved only when every video has finished uploading and none
                // failed.
                SaveButton.IsEnabled = (needsUploadCount == 0 && pendingCount == 0 && !showErrorIndicator);
                // Send permission depends on upload state, so the model revalidates on every
                // collection change, on the main thread next to the button updates.
                Model.ValidateForSend();
                // With nothing waiting or uploading, the plain count format is used even when some
                // videos failed; failure shows only through the red icon.
                if (needsUploadCount == 0 && pendingCount == 0)
                {
                    SelectedVideoCount.Text = string.Format(AppResources.VideoCount,
                        Model.SelectedVideos.Count);
                }
                else {
                    // The in-progress figure counts the video that is uploading plus the ones
                    // still waiting; with 5 videos, 1 pending and 2 waiting, it reports 3 of 5.
                    SelectedVideoCount.Text = string.Format(AppResources.VideoCountUploading, 
                        Model.SelectedVideos.Count, (pendingCount + needsUploadCount));
                }
                // The error icon and the spinner are toggled on their own; both can be visible
                // together.
                UploadErrorIndicator.IsVisible = showErrorIndicator;
                UploadIndicator.IsVisible = showUploadIndicator;
            });
            // The upload starts after the screen update is queued: a video refused before its first
            // await runs this handler again, and that newer update must land last.
            if (needsUploadCount > 0 && pendingCount == 0)
            {
                // Scans in collection order, so the earliest video that needs an upload goes
                // first.
                foreach (SelectedVideo video in Model.SelectedVideos)
                {
                    if (video.NeedsUpload())
                    {
                        // The state is set without raising a notification, so this handler does
                        // not run again from inside its own loop; the video is already PENDING by
                        // the time the upload begins.
                        video.SetVideoStateWithoutNotify(VideoState.PENDING);
                        Model.UploadVideo(video);
                        // Only one upload starts per call; the remaining ones wait for later runs
                        // of this method.
                        break;
                    }
                }
            }
        }

        #region Layout

        /// <summary>
        /// Every control field below is assigned by InitializeComponent or one of the Create
        /// methods and stays null until the constructor has called it.
        /// </summary>
        private StackLayout MainContainer;
        private ScrollView PageScroll;
        private StackLayout EmailContainer;
        private Frame FrameTemplate;
        private Label LabelNoTemplate;
        private Label LabelCategory;
        private Label LabelTemplate;
        private CachedImage ImageSelectedTemplate;
        /// <summary>
        /// The three checkboxes are the library's CheckBox view, named in full to avoid a clash
        /// with other CheckBox types.
        /// </summary>
        private BribeRa.Mobile.Views.CheckBox CheckboxDefaultTemplate;
        private CachedImage BtnTemplateInfo;
        private BribeRa.Mobile.Views.CheckBox CheckboxRemoveFreeTrial;
        private Frame FrameVideos;
        private Label SelectedVideoCount;
        /// <summary>
        /// The spinner is Xamarin.Forms' ActivityIndicator, named in full because ActivityIndicator
        /// is also the name of the overlay field below.
        /// </summary>
        private Xamarin.Forms.ActivityIndicator UploadIndicator;
        private CachedImage UploadErrorIndicator;
        private Frame SenderFrame;
        private Label SenderLabel;
        private Frame RecipientFrame;
        private Label RecipientLabel;
        private Frame FrameSubject;
        private Entry SubjectEntry;
        private Frame FrameMessage;
        private Editor MessageEditor;
        private Frame FrameDraft;
        private Entry DraftEntry;
        private BribeRa.Mobile.Views.CheckBox CheckboxDefaultVideoEmail;
        private StackLayout ButtonContainer;
        private EnhancedButton LoadButton;
        private EnhancedButton SaveButton;
        private EnhancedButton SendButton;
        /// <summary>
        /// The address dialog is placed in the page grid hidden and opened with ShowDialog from the
        /// recipient action sheet.
        /// </summary>
        private EntryDialog AdhocEmailDialog;
        /// <summary>
        /// The overlay is bound to the model's IsLoading and sits last in the grid, so it draws
        /// above everything else.
        /// </summary>
        private ActivityIndicatorOverlay ActivityIndicator;

        /// <summary>
        /// The layout is built in code. Each part is bound by property name to VideoEmailViewModel
        /// through BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            var nonNullConverter = new NonNullValueConverter();
            var nullConverter = new NullValueConverter();

            Resources = new ResourceDictionary
            {
                { "NonNullConverter", nonNullConverter },
                { "NullConverter", nullConverter }
            };

            Style = GetStaticStyle("NavigationPage");
            Title = LanguageHelper.TranslatedString("TitleVideoEmail");

            EmailContainer = new StackLayout
            {
                StyleId = "EmailContainer",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };
            EmailContainer.Children.Add(CreateTemplateFrame(nonNullConverter, nullConverter));
            EmailContainer.Children.Add(CreateVideosFrame());
            EmailContainer.Children.Add(CreateSenderFrame());
            EmailContainer.Children.Add(CreateRecipientFrame());
            EmailContainer.Children.Add(CreateSubjectFrame());
            EmailContainer.Children.Add(CreateMessageFrame());
            EmailContainer.Children.Add(CreateDraftFrame());
            EmailContainer.Children.Add(new StackLayout { HeightRequest = 60, StyleId = "Spacer" });

            PageScroll = new ScrollView
            {
                Style = GetStaticStyle("PageScrollContainer"),
                Content = EmailContainer
            };

            MainContainer = new StackLayout
            {
                StyleId = "MainContainer",
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainContainer.Children.Add(PageScroll);

            CreateButtonContainer();

            AdhocEmailDialog = new EntryDialog
            {
                DialogText = LanguageHelper.TranslatedString("AdhocEmailTitle"),
                PositiveText = LanguageHelper.TranslatedString("Ok"),
                NegativeText = LanguageHelper.TranslatedString("Cancel"),
                IsVisible = false
            };
            AdhocEmailDialog.SetValue(EntryDialog.KeyboardProperty, Keyboard.Text);
            AdhocEmailDialog.SetValue(EntryDialog.MaxLengthProperty, 500);
            AdhocEmailDialog.SetValue(EntryDialog.AllowEmptyTextProperty, true);

            ActivityIndicator = new ActivityIndicatorOverlay { StyleId = "ActivityIndicator" };
            ActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            var layoutGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layoutGrid.Children.Add(MainContainer);
            layoutGrid.Children.Add(ButtonContainer);
            layoutGrid.Children.Add(AdhocEmailDialog);
            layoutGrid.Children.Add(ActivityIndicator);

            Content = layoutGrid;
        }

        /// <summary>
        /// All the detail views are bound to SelectedTemplate through NonNullConverter, and the "no
        /// template" row through NullConverter. Exactly one of the two groups shows at a time.
        /// </summary>
        private Frame CreateTemplateFrame(IValueConverter nonNullConverter, IValueConverter nullConverter)
        {
            // This label sits inside the "no template" row and inherits that row's visibility
            // instead of having its own binding.
            LabelNoTemplate = new Label
            {
                Text = LanguageHelper.TranslatedString("NoTemplateSelected"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var noTemplateTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 5, 0)
            };
            noTemplateTextLayout.Children.Add(LabelNoTemplate);

            var noTemplateLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            // This row is visible only while SelectedTemplate is null.
            noTemplateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nullConverter));
            noTemplateLayout.Children.Add(noTemplateTextLayout);
            // The plus icon shares the row's visibility and invites the user to tap to pick a
            // template.
            noTemplateLayout.Children.Add(CreateIcon("ic_plus_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.CenterAndExpand));

            LabelCategory = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            LabelCategory.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
            // Category and name texts come from separate model properties, while their visibility
            // still follows SelectedTemplate.
            LabelCategory.SetBinding(Label.TextProperty, "SelectedTemplateCategory");

            LabelTemplate = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            LabelTemplate.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
            LabelTemplate.SetBinding(Label.TextProperty, "SelectedTemplateName");

            // DownsampleToViewSize makes FFImageLoading decode at about the 190-unit view height, not at
            // the full image size, which limits memory.
            ImageSelectedTemplate = new CachedImage
            {
                StyleId = "ImageSelectedTemplate",
                HeightRequest = 190,
                DownsampleToViewSize = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };
            // The image shows only once a template is set; its source is assigned in code by
            // TemplateSelected, not through a binding.
            ImageSelectedTemplate.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));

            var freeTrialBannerLabel = new Label
            {
                Text = LanguageHelper.TranslatedString("FreeTrialBanner"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 10
            };
            // The label hides with no template even if the banner container's own binding says to
            // show it.
            freeTrialBannerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));

            var freeTrialBanner = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                BackgroundColor = Color.FromHex("#3BD7C9"),
                HorizontalOptions = LayoutOptions.Center
            };
            // The banner also depends on ShowFreeTrialBannerPreview, so the label shows only when the
            // view model asks for the preview.
            freeTrialBanner.SetBinding(VisualElement.IsVisibleProperty, "ShowFreeTrialBannerPreview");
            // The banner has to pass both its own ShowFreeTrialBannerPreview binding and the
            // label's template check before any text appears.
            freeTrialBanner.Children.Add(freeTrialBannerLabel);

            var selectedTemplateLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0)
            };
            // The container repeats the template check, so the image and banner hide together when
            // the template is cleared.
            selectedTemplateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
            selectedTemplateLayout.Children.Add(ImageSelectedTemplate);
            selectedTemplateLayout.Children.Add(freeTrialBanner);

            // With the default-template checkbox bound two-way, both a tap on the row and a model
            // change update the same value.
            CheckboxDefaultTemplate = new BribeRa.Mobile.Views.CheckBox { StyleId = "CheckboxDefaultTemplate" };
            // Two-way bindings write checkbox taps straight into the view model. The tap handlers then
            // read the new value.
            CheckboxDefaultTemplate.SetBinding(BribeRa.Mobile.Views.CheckBox.IsSelectedProperty, new Binding("DefaultTemplate", BindingMode.TwoWay));

            // The info icon carries its own tap handler that opens an explanation alert.
            BtnTemplateInfo = CreateIcon("ic_info_outline_darkblue_24dp", LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand);
            BtnTemplateInfo.StyleId = "BtnTemplateInfo";
            BtnTemplateInfo.GestureRecognizers.Add(CreateTapGesture(DefaultTemplateInfoGestureRecognizer));

            var defaultTemplateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            defaultTemplateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
            // The row's tap flips the checkbox, so the checkbox and label act as one larger
            // target.
            defaultTemplateLayout.GestureRecognizers.Add(CreateTapGesture(DefaultTemplateGestureRecognizer));
            defaultTemplateLayout.Children.Add(CheckboxDefaultTemplate);
            defaultTemplateLayout.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("DefaultTemplate"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            defaultTemplateLayout.Children.Add(BtnTemplateInfo);

            CheckboxRemoveFreeTrial = new BribeRa.Mobile.Views.CheckBox { StyleId = "CheckboxRemoveFreeTrial" };
            // RemoveFreeTrialBanner is written back to the model through the two-way binding
            // whenever the checkbox flips.
            CheckboxRemoveFreeTrial.SetBinding(BribeRa.Mobile.Views.CheckBox.IsSelectedProperty, new Binding("RemoveFreeTrialBanner", BindingMode.TwoWay));

            var removeFreeTrialLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            removeFreeTrialLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
            // The row's tap flips the remove-banner checkbox.
            removeFreeTrialLayout.GestureRecognizers.Add(CreateTapGesture(RemoveFreeTrialBannerGestureRecognizer));
            removeFreeTrialLayout.Children.Add(CheckboxRemoveFreeTrial);
            removeFreeTrialLayout.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("RemoveFreeTrialBanner"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var templateContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // This tap opens template browsing. The child rows for the default template and the free
            // trial banner carry their own handlers.
            templateContent.GestureRecognizers.Add(CreateTapGesture(SelectedTemplateGestureRecognizer));
            // Child order sets the vertical order: no-template row, category, name, image with
            // banner, then the two checkbox rows.
            templateContent.Children.Add(noTemplateLayout);
            templateContent.Children.Add(LabelCategory);
            templateContent.Children.Add(LabelTemplate);
            templateContent.Children.Add(selectedTemplateLayout);
            templateContent.Children.Add(defaultTemplateLayout);
            templateContent.Children.Add(removeFreeTrialLayout);

            // The frame takes its look from the application-level PageFrameContent style, shared
            // by every section frame.
            FrameTemplate = new Frame
            {
                StyleId = "FrameTemplate",
                Style = GetStaticStyle("PageFrameContent"),
                Content = templateContent
            };

            return FrameTemplate;
        }

        private Frame CreateVideosFrame()
        {
            // The count text is set only by HandleCollectionChange; until that first run it is
            // empty.
            SelectedVideoCount = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // IsRunning stays true, so showing or hiding the spinner only needs IsVisible.
            UploadIndicator = new Xamarin.Forms.ActivityIndicator
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsRunning = true,
                IsVisible = false
            };

            // The error icon starts hidden and is shown by HandleCollectionChange when any video
            // reports an upload error.
            UploadErrorIndicator = CreateIcon("ic_report_red_24dp", LayoutOptions.End, LayoutOptions.CenterAndExpand);
            UploadErrorIndicator.IsVisible = false;
            // The icon's own tap shows the removal hint.
            UploadErrorIndicator.GestureRecognizers.Add(CreateTapGesture(UploadErrorGestureRecognizer));

            var videosContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal
            };
            // Tapping anywhere in this row, including the count, either opens the editor or starts a
            // template pick.
            videosContent.GestureRecognizers.Add(CreateTapGesture(SelecteVideoGestureRecognizer));
            // Child order in the row: count, spinner, error icon, then the plus icon pushed to the
            // far end by EndAndExpand.
            videosContent.Children.Add(SelectedVideoCount);
            videosContent.Children.Add(UploadIndicator);
            videosContent.Children.Add(UploadErrorIndicator);
            videosContent.Children.Add(CreateIcon("ic_plus_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.CenterAndExpand));

            FrameVideos = new Frame
            {
                StyleId = "FrameVideos",
                Style = GetStaticStyle("PageFrameContent"),
                Content = videosContent
            };

            return FrameVideos;
        }

        private Frame CreateSenderFrame()
        {
            // The label starts with only the bare "From" text; OnAppearing and the send reset
            // replace it with the sender name. Tail truncation cuts a long name with an ellipsis.
            SenderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                StyleId = "RecipientLabel",
                Text = LanguageHelper.TranslatedString("From"),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var senderTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 5, 0)
            };
            senderTextLayout.Children.Add(SenderLabel);

            var senderContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            // Any tap in the row opens SenderPage for the current email.
            senderContent.GestureRecognizers.Add(CreateTapGesture(OnSenderFrameTapped));
            senderContent.Children.Add(senderTextLayout);
            senderContent.Children.Add(CreateIcon("ic_plus_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.CenterAndExpand));

            SenderFrame = new Frame
            {
                StyleId = "RecipientFrame",
                Style = GetStaticStyle("PageFrameContent"),
                Content = senderContent
            };

            return SenderFrame;
        }

        private Frame CreateRecipientFrame()
        {
            // The label starts with only the bare "To" text and is rewritten by AddRecipiants,
            // which runs in the constructor's default loading and on every appearance.
            RecipientLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                StyleId = "RecipientLabel",
                Text = LanguageHelper.TranslatedString("To")
            };

            var recipientTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 5, 0)
            };
            recipientTextLayout.Children.Add(RecipientLabel);

            var recipientContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            // Any tap in the row opens the recipients action sheet.
            recipientContent.GestureRecognizers.Add(CreateTapGesture(OnRecipientFrameTapGestureRecognizerTapped));
            recipientContent.Children.Add(recipientTextLayout);
            recipientContent.Children.Add(CreateIcon("ic_plus_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.CenterAndExpand));

            RecipientFrame = new Frame
            {
                StyleId = "RecipientFrame",
                Style = GetStaticStyle("PageFrameContent"),
                Content = recipientContent
            };

            return RecipientFrame;
        }

        private Frame CreateSubjectFrame()
        {
            SubjectEntry = new Entry
            {
                StyleId = "SubjectEntry",
                Placeholder = LanguageHelper.TranslatedString("SubjectHint"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Entry.Text binds two-way by default, so typing writes the model's Subject and model
            // changes show here.
            SubjectEntry.SetBinding(Entry.TextProperty, "Subject");

            var subjectContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            subjectContent.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("Subject"),
                Style = GetStaticStyle("SectionText")
            });
            subjectContent.Children.Add(SubjectEntry);

            FrameSubject = new Frame
            {
                Style = GetStaticStyle("PageFrameContent"),
                Content = subjectContent
            };

            return FrameSubject;
        }

        private Frame CreateMessageFrame()
        {
            MessageEditor = new Editor
            {
                StyleId = "MessageEditor",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100
            };
            // Editor.Text also binds two-way by default, keeping Message in the model in step with
            // the editor.
            MessageEditor.SetBinding(Editor.TextProperty, "Message");

            var messageContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            messageContent.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("Message"),
                Style = GetStaticStyle("SectionText")
            });
            messageContent.Children.Add(MessageEditor);

            FrameMessage = new Frame
            {
                Style = GetStaticStyle("PageFrameContent"),
                Content = messageContent
            };

            return FrameMessage;
        }

        private Frame CreateDraftFrame()
        {
            DraftEntry = new Entry
            {
                StyleId = "DraftEntry",
                Placeholder = LanguageHelper.TranslatedString("DraftHint"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The draft name entry binds to the model's Name property two-way by default.
            DraftEntry.SetBinding(Entry.TextProperty, "Name");

            var draftNameLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            draftNameLayout.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("Draft"),
                Style = GetStaticStyle("SectionText")
            });
            draftNameLayout.Children.Add(DraftEntry);

            CheckboxDefaultVideoEmail = new BribeRa.Mobile.Views.CheckBox { StyleId = "CheckboxDefaultVideoEmail" };
            // The default-draft checkbox writes DefaultDraft on the model through its two-way
            // binding.
            CheckboxDefaultVideoEmail.SetBinding(BribeRa.Mobile.Views.CheckBox.IsSelectedProperty, new Binding("DefaultDraft", BindingMode.TwoWay));

            var defaultDraftCheckLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 5, 0)
            };
            defaultDraftCheckLayout.Children.Add(CheckboxDefaultVideoEmail);
            defaultDraftCheckLayout.Children.Add(new Label
            {
                Text = LanguageHelper.TranslatedString("DefaultDraft"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // The info icon is pushed to the row's end and carries its own tap handler for the
            // draft explanation alert.
            var defaultVideoEmailInfo = CreateIcon("ic_info_outline_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.FillAndExpand);
            defaultVideoEmailInfo.StyleId = "DefaultVideoEmailInfo";
            defaultVideoEmailInfo.GestureRecognizers.Add(CreateTapGesture(DefaultVideoEmailInfoGestureRecognizer));

            var defaultDraftLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 10, 0, 0)
            };
            // The whole row handles the tap, and the info icon inside it has its own handler.
            defaultDraftLayout.GestureRecognizers.Add(CreateTapGesture(DefaultVideoEmailGestureRecognizer));
            defaultDraftLayout.Children.Add(defaultDraftCheckLayout);
            defaultDraftLayout.Children.Add(defaultVideoEmailInfo);

            var draftContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            draftContent.Children.Add(draftNameLayout);
            draftContent.Children.Add(defaultDraftLayout);

            FrameDraft = new Frame
            {
                Style = GetStaticStyle("PageFrameContent"),
                Content = draftContent
            };

            return FrameDraft;
        }

        private void CreateButtonContainer()
        {
            // Load and Save both use Start alignment and sit on the left of the bar.
            LoadButton = new EnhancedButton
            {
                BackgroundColor = Color.Transparent,
                StyleId = "LoadButton",
                Text = LanguageHelper.TranslatedString("Load"),
                HorizontalOptions = LayoutOptions.Start
            };

            SaveButton = new EnhancedButton
            {
                BackgroundColor = Color.Transparent,
                StyleId = "SaveButton",
                Text = LanguageHelper.TranslatedString("Save"),
                HorizontalOptions = LayoutOptions.Start
            };

            // EndAndExpand takes the remaining width, which pushes Send to the right end of the
            // bar.
            SendButton = new EnhancedButton
            {
                StyleId = "SendButton",
                BackgroundColor = Color.Transparent,
                Text = LanguageHelper.TranslatedString("Send"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // Send is disabled until the view model allows sending.
            SendButton.SetBinding(VisualElement.IsEnabledProperty, "AllowSend");

            // This container sits in the same grid cell as the scroll view and overlaps its bottom 50
            // units. The 60-unit spacer at the end of EmailContainer keeps the last frame scrollable
            // above these buttons.
            ButtonContainer = new StackLayout
            {
                Style = GetStaticStyle("EndButtonContainer"),
                HeightRequest = 50
            };
            // Add order sets left-to-right order: Load, Save, then Send.
            ButtonContainer.Children.Add(LoadButton);
            ButtonContainer.Children.Add(SaveButton);
            ButtonContainer.Children.Add(SendButton);
        }

        /// <summary>
        /// The source is a file name that the platform resolves from the bundled app resources.
        /// </summary>
        private static CachedImage CreateIcon(string source, LayoutOptions horizontalOptions, LayoutOptions verticalOptions)
        {
            // Downsampling to view size keeps the small icons from being decoded at a larger
            // source resolution.
            return new CachedImage
            {
                Source = ImageSource.FromFile(source),
                DownsampleToViewSize = true,
                HorizontalOptions = horizontalOptions,
                VerticalOptions = verticalOptions
            };
        }

        /// <summary>
        /// A single tap triggers the handler. Several recognizers can share one handler method.
        /// </summary>
        private static TapGestureRecognizer CreateTapGesture(EventHandler tapped)
        {
            // A single tap is enough; the gesture is added to whichever view the caller passes it
            // to.
            var gesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            gesture.Tapped += tapped;

            return gesture;
        }

        /// <summary>
        /// The key must be defined in the application's resource dictionary. A missing key fails when
        /// the page is built, not later.
        /// </summary>
        private static Style GetStaticStyle(string key)
        {
            // The ResourceDictionary indexer throws KeyNotFoundException for an absent key, and
            // the cast throws if the entry is not a Style.
            return (Style)Application.Current.Resources[key];
        }

        #endregion
    }
}
