using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BribeRa.Mobile.Analytics;
using BribeRa.Mobile.Helpers;
using BribeRa.Mobile.WebServices.Messaging;
using BribeRa.Mobile.Views;

using FFImageLoading.Forms;
using System.Linq;
using BribeRa.Mobile.Controls;
using BribeRa.Mobile.WebServices.Files;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoEmailPage : ContentPage
    {
	    /// <summary>
	    /// Compared with the provider string of the selected video; any other provider shows the
	    /// free-trial checkbox.
	    /// </summary>
	    private static string VIDEO_PROVIDER_YOUTUBE = "YOUTUBE";

	    /// <summary>
	    /// These fields are static, so the provider, source id, selected video and sender carry
	    /// over between instances of this page until they are overwritten.
	    /// </summary>
	    private static string provider;
	    private static string sourceId;
	    /// <summary>
	    /// Static, so a video picked on an earlier instance still counts as selected in Save and
	    /// Send until ApplyVideos(null) clears it.
	    /// </summary>
	    private static Video selectedVideo;
	    private Template selectedTemplate;

	    private static string senderEmail;
	    private static string senderEmailType;

	    #region CONSTRUCTOR

	    public VideoEmailPage()
        {
            InitializeComponent();

		    WS.Analytics.TrackScreen("Send Video Email");

		    // The two default checkboxes are set from the stored default template's library type,
		    // so at most one of them starts checked.
		    CheckboxDefaultTemplate.Value = !String.IsNullOrWhiteSpace(S.TemplateId) && S.DefaultLibraryType.Equals(TemplateLibrary.UserLibraryType);
		    CheckboxDefaultVideoEmail.Value = !String.IsNullOrWhiteSpace(S.TemplateId) && S.DefaultLibraryType.Equals(TemplateLibrary.VideoLibraryType);

		    //================================================================
		    //  Get the sender email
		    //================================================================
		    if (S.IsAuthenticated)
		    {
			    senderEmail = S.UserEmail;
			    senderEmailType = S.UserEmailType;
		    }
		    else
		    {
			    // An unauthenticated user falls back to the session email; if that email or its
			    // type is blank, the ad hoc email dialog is shown.
			    senderEmail = S.SessionEmail;
			    senderEmailType = S.SessionEmailType;
			    if (String.IsNullOrWhiteSpace(senderEmail) || String.IsNullOrWhiteSpace(senderEmailType))
			    {
				    ShowAdhocEmailDialog();
			    }
		    }

		    // Set after the branch, so it shows whichever sender was chosen, even when that is
		    // empty.
		    SenderLabel.Text = senderEmail;

		    //================================================================
		    //  Get the recipient email
		    //================================================================
		    if (S.IsContactListSelected && (S.ContactId != null))
		    {
			    RecipientLabel.Text = S.ContactEmailAddress;
		    }
	    }

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults and the sender are in place
        /// before the template overrides the default-template checkbox.
        /// </summary>
        public VideoEmailPage(Template template)
            : this()
        {
            ApplyTemplate(template);
        }

        #endregion

        #region TEMPLATE METHODS

        /// <summary>
        /// Fills the template frame for a user-library template (image) or a global-library
        /// template (name and category); null resets the frame to its empty "CHOOSE" state.
        /// </summary>
        public void ApplyTemplate(BribeRa.Mobile.WebServices.Messaging.Template emailTemplate)
        {
			if (emailTemplate != null)
            {
				CheckboxDefaultTemplate.Value = emailTemplate.IsDefault;
				FrameTemplate.BackgroundColor = Color.LightGray;

                // A template from any other library type gets neither the image nor the labels,
                // but still becomes the selected template.
                if(emailTemplate.DefaultLibraryType.Equals(TemplateLibrary.UserLibraryType))
                {
                    Log.Debug("[template]", "Template belongs to user library");

                    LabelNoTemplate.IsVisible = false;
                    LabelTemplate.IsVisible = false;
                    LabelCategory.IsVisible = false;

                    ImageSelectedTemplate.BackgroundColor = Color.Maroon;
                    ImageSelectedTemplate.IsVisible = true;
                    ImageSelectedTemplate.LoadingPlaceholder = "loader.png";
                    ImageSelectedTemplate.Source = Templates.GetUserTemplateImage(emailTemplate);

                    // A handler is added on every call, so applying user templates repeatedly
                    // stacks handlers on the same image.
                    ImageSelectedTemplate.Finish += (s, e) =>
                    {
                        // A loaded image narrower than the threshold (75, or 50 on phones) is
                        // treated as too small and gets more height and a left margin.
                        int threshold = 75;
                        if(Device.Idiom == TargetIdiom.Phone)
                        {
                            threshold = 50;
                        }
                        
                        if(ImageSelectedTemplate.Width <= threshold)
                        {
                            int vthreshold = 30;
                            if(Device.Idiom == TargetIdiom.Phone)
                            {
                                vthreshold = 20;
                            }

                            // The height is raised until it is at least vthreshold more than the
                            // width request; e.g. width 100, height 110, vthreshold 20 adds 10.
                            double neededHeight = ImageSelectedTemplate.HeightRequest - ImageSelectedTemplate.WidthRequest;
                            if(neededHeight < vthreshold)
                            {
                                ImageSelectedTemplate.HeightRequest += vthreshold - neededHeight;
                            }

                            // Centres the image in the frame with 30 units reserved; e.g. frame
                            // 300, image 100 gives a left margin of 85.
                            double padding = (FrameTemplate.WidthRequest - ImageSelectedTemplate.WidthRequest - 30) / 2;
                            ImageSelectedTemplate.Margin = new Thickness(
                                padding,
                                0,
                                0,
                                0
                            );
                        }
                    };
                }
                else if(emailTemplate.DefaultLibraryType.Equals(TemplateLibrary.GlobalLibraryType))
                {
                    Log.Debug("[template]", "Template belongs to global library");

                    LabelNoTemplate.IsVisible = false;

                    LabelTemplate.Text = emailTemplate.Name;
                    LabelCategory.Text = emailTemplate.Category;

                    LabelTemplate.IsVisible = true;
                    LabelCategory.IsVisible = true;

                    ImageSelectedTemplate.IsVisible = false;
                }

				// Assumes the frame's content is still the button; ApplyVideos swaps the video
				// frame's content for an image, but this frame is never changed.
				var btn = (EnhancedButton)FrameTemplate.Content;
				btn.Text = "CHANGE";

				selectedTemplate = emailTemplate;
            }
            else
            {
				var btn = (EnhancedButton)FrameTemplate.Content;
				btn.Text = "CHOOSE";

				LabelNoTemplate.IsVisible = true;
                LabelTemplate.IsVisible = false;
                LabelCategory.IsVisible = false;

                ImageSelectedTemplate.IsVisible = false;
                CheckboxDefaultTemplate.Value = false;
				FrameTemplate.BackgroundColor = Color.FromRgb(254, 254, 254);

				selectedTemplate = null;
            }
        }

	    /// <summary>
	    /// The parameter hides the static provider field, so this reads only the argument; a
	    /// non-null provider requires selectedVideo to be set already.
	    /// </summary>
	    private void ApplyVideos(string provider)
	    {
		    if (provider != null)
		    {
			    FrameVideos.BackgroundColor = Color.FromRgb(254, 254, 254);

			    // After a video has been applied, FrameVideos.Content is a CachedImage, so this
			    // cast would throw on a second apply or on a reset.
			    var btn = (EnhancedButton) FrameVideos.Content;
			    btn.Text = "CHANGE";

			    SelectedVideoCount.Text = "1";

			    CheckboxRemoveFreeTrial.IsVisible = provider != VIDEO_PROVIDER_YOUTUBE;

			    var image = new CachedImage()
			    {
				    Source = selectedVideo.ThumbnailUrl
			    };

			    FrameVideos.Content = image;

			    // The frame is resized to the thumbnail's height plus 10 once it has a real
			    // height; zero heights during layout are ignored.
			    image.SizeChanged += (sender, args) =>
			    {
				    if (image.Height > 0)
				    {
					    FrameVideos.HeightRequest = image.Height + 10;
				    }
			    };
		    }
		    else
		    {
			    FrameVideos.BackgroundColor = Color.FromRgb(254, 254, 254);

				var btn = (EnhancedButton) FrameVideos.Content;
				btn.Text = "CHOOSE";

			    selectedVideo = null;
			    SelectedVideoCount.Text = "0";
			}
	    }

	    #endregion

	    #region DIALOGS

	    private void ShowAdhocEmailDialog()
	    {
			AdhocEmailDialog.IsVisible = true;
	    }

	    #endregion

        #region FILE METHODS

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Templates.InitTemplate();
        }

        /// <summary>
        /// Routes a picked item by its runtime type; no selection (or an unknown type) clears the
        /// frame for whatever is being picked.
        /// </summary>
        private async void LoadIntoFrame(ItemSelectedEventArgs args)
        {
			Log.Debug("----------------", "args.SelectedItem = " + args.SelectedItem?.GetType());
	        switch (args.SelectedItem)
            {
                case LibraryItem libraryItem:
                {
                    // A library item is downloaded only if its file is not already on disk.
                    if (!FileUtils.Exists(libraryItem.FilePath))
                    {
                        try
                        {
                            WS.Analytics.TrackEvent("Asset Download Start", new Dictionary<string, string>
                            {
                                {"Asset", libraryItem.Name}
                            });

                            ActivityIndicator.Show();
                            var ok = await WSFiles.Instance.DownloadLibraryFile(
                                libraryItem.Id,
                                libraryItem.Name,
                                libraryItem.BribeRaUrl,
                                LibraryType.LibraryVideo.Value,
                                false,
                                libraryItem.FilePath,
                                true,
                                CancellationS.Token);
                            ActivityIndicator.Hide();

                            // A failed download leaves selectedVideo unchanged and shows the last
                            // service error code if there is one.
                            if (!ok)
                            {
                                var msg = "The selected Video could not be downloaded. Make sure you have a good internet connection and try again";
                                var error = WS.LastError;
                                if (error != null)
                                {
                                    msg += $" ({error.Code})";
                                }

                                await DisplayAlert("Oops", msg, "Dismiss");
                                return;
                            }

                            WS.Analytics.TrackEvent("Asset Download End");
                        }
                        catch (Exception e)
                        {
                            ActivityIndicator.Hide();
                            ActivityIndicator.Reset();

                            S.ReportException(e);
                            return;
                        }
                    }

                    var fileSize = new FileInfo(libraryItem.FilePath).Length;
                    Log.Debug("[files]", "Using video: " + libraryItem.FilePath + " and file size: " + fileSize);

                    // The size limit is strict: a file of exactly MaximumFileSize is rejected.
                    // Sizes shown in MB are rounded down by integer division.
                    if (fileSize < Video.MaximumFileSize)
                    {
                        selectedVideo = new Video
                        {
                            Id = libraryItem.Id,
                            FilePath = libraryItem.FilePath,
                            Name = libraryItem.Name,
                            ThumbnailUrl = Video.DEFAULT_THUMBNAIL_URL,
                            Filesize = fileSize.ToString()
                        };

                        ApplyVideos(Video.LOCAL_PROVIDER);
                    }
                    else
                    {
                        var msg = "The selected Video is too large to send (" + (fileSize / (1024 * 1024)) + "MB). Files must be less than " + (Video.MaximumFileSize / (1024 * 1024)) + "MB";
                        await DisplayAlert("File Too Large", msg, "Dismiss");
                        return;
                    }
                    break;
                }
                case Video video:
                    selectedVideo = video;
                    ApplyVideos(video.Provider);
                    break;
                case Template template:
                    ApplyTemplate(template);
                    break;
                default:
                    LoadNoItemSelected();
                    break;
            }
        }

	    /// <summary>
	    /// Clears only the frame that matches the kind of item being picked; None leaves both
	    /// frames as they are.
	    /// </summary>
	    private void LoadNoItemSelected()
	    {
		    switch (PickerS.Instance.PickedItemType)
		    {
			    case PickedItemType.None:
				    break;

			    case PickedItemType.EmailTemplate:
					ApplyTemplate(null);
				    break;

			    case PickedItemType.LibraryItem:
			    case PickedItemType.Video:
					ApplyVideos(null);
				    break;
		    }
	    }

	    #endregion

	    #region TOOLBAR ACTIONS

	    /// <summary>
	    /// Invoked when the user taps the "Cancel" action
	    /// </summary>
	    protected override bool OnBackButtonPressed()
	    {
		    // Back is always handled here: the user confirms on ExitPage, which clears all picker
		    // selections and pops this page.
		    var page = new ExitPage(this)
		    {
			    Title = "Video Email",
			    ClickAction = () =>
			    {
				    PickerS.ClearAllSelections();
				    Navigation.PopAsync();
			    }
		    };
		    Navigation.PushModalAsync(page);
		    // Returning true stops the default back navigation while the modal is shown.
		    return true;
	    }

	    #endregion

	    #region SCREEN ACTIONS

	    private async void BtnTemplate_OnClicked(object sender, EventArgs e)
	    {
		    PickerS.Instance.PickedItemType = PickedItemType.EmailTemplate;

		    var page = new TabsPage(PickerS.Instance.PickedItemType);

		    page.ItemSelectedHandler += (_, eventArgs) =>
		    {
			    LoadIntoFrame(eventArgs);
		    };

		    // Kept on the picker so it can raise this handler when the selection changes; the
		    // video picker does not register it.
		    PickerS.Instance.ItemSelectedEventHandler = page.ItemSelectedHandler;	// need this to detect selected-item change

		    await Navigation.PushAsync(page);
	    }

	    private async void BtnVideos_OnClicked(object sender, EventArgs e)
	    {
		    PickerS.Instance.PickedItemType = PickedItemType.Video;

		    var page = new TabsPage(PickerS.Instance.PickedItemType);

			page.ItemSelectedHandler += (_, eventArgs) =>
		    {
			    LoadIntoFrame(eventArgs);
		    };

		    await Navigation.PushAsync(page);
	    }

		private void BtnTemplateInfo_OnTapped(object sender, EventArgs e)
		{
			var templateInfoPage = new TemplateInfoPage();
			PopupNavigation.PushAsync(templateInfoPage);
		}

		/// <summary>
		/// Checks template, video, sender presence, sender format and subject in that order; the
		/// first failure shows an alert and stops.
		/// </summary>
		private async void SaveButton_OnClicked(object sender, EventArgs e)
	    {
		    //1. Make sure there's a template
		    if (selectedTemplate == null)
		    {
			    await DisplayAlert("Error", "You must specify a template to save this video email", "OK");
			    return;
		    }

		    //2. Make sure there's a valid video
		    if (selectedVideo == null)
		    {
			    await DisplayAlert("Error", "You must specify a video to save this video email", "OK");
			    return;
		    }

		    //3a. Make sure there's a sender name
		    if (String.IsNullOrEmpty(senderEmail))
		    {
                await DisplayAlert("Error", "Sender email is missing. Please contact admin@videoemail.example", "OK");
		    }
		    else
		    {
			    //3b. Make sure it's a valid email
			    if (!Util.IsValidEmail(senderEmail))
			    {
                    await DisplayAlert("Error", "The Sender email is invalid. Please contact admin@videoemail.example", "OK");
			    }
			    else
			    {
				    //4. Make sure there's a valid subject
				    if (String.IsNullOrWhiteSpace(SubjectEntry.Text))
				    {
					    await DisplayAlert("Error", "You must enter a subject for a video email", "OK");
				    }
				    else
				    {
					    //signal we're willing to show the modal
					    if (!PickerS.ShowContactListDialog(this, this, EmailContainer))
					    {
						    return;
					    }

					    if (!S.IsAuthenticated)
					    {
						    await DisplayAlert("Error", "Please Create an account to continue,\n" +
							                                "or contact admin@videoemail.example if you already have an account.", "OK");
						    return;
					    }

					    //ok to save now
					    ActivityIndicator.Show();

					    // One recipient only: the current contact id and its company email address
					    // type id.
					    var toIds = new List<string>() { S.ContactId };
					    var toCompanyIds = new List<string>() { S.ContactCompanyEmailAddressTypeId };

					    var t = new VideoEmailMessage
					    {

						    MergeType = VideoEmailMergeType.Merge1,

						    Body = MessageEditor.Text,
						    Draft = DraftEntry.Text,

						    RecipientUserEmailAddressIds = toIds,
						    RecipientContactEmailAddressIds = toCompanyIds,

						    SenderUserEmailAddressId = senderEmailType == EmailAddressType.EmailAddressTypeUser ? senderEmail : null,
						    SenderContactEmailAddressId = senderEmailType == EmailAddressType.EmailAddressTypeCompany ? senderEmail : null,

						    Subject = SubjectEntry.Text,

						    TemplateId = selectedTemplate.Id,
						    VideoId = selectedVideo.Id
					    };

					    var result = await WS.Messaging.SaveVideoEmail(t);
					    ActivityIndicator.Hide();

					    if (result == null)
					    {
						    var msg = "Video Email could not be saved. Please check your internet connection and retry";
						    var error = WS.LastError;
						    if (error != null)
						    {
							    msg += $" ({error.Code})";
						    }

						    await DisplayAlert("Oops", msg, "Dismiss");
					    }
					    else
					    {
						    await DisplayAlert("Success", "Video Email saved as Draft", "OK");

						    // The template becomes the stored default only after a successful
						    // save.
						    if (CheckboxDefaultTemplate.Value)
						    {
							    Log.Debug("[template]", "Template: " + selectedTemplate.Name);
							    S.DefaultLibraryType = selectedTemplate.DefaultLibraryType;
							    S.TemplateId = selectedTemplate.Id;
							    S.TemplateCategory = selectedTemplate.Category;
						    }
					    }
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Invoked when the user taps the "Send" action
	    /// </summary>
	    private async void SendButton_OnClicked(object sender, EventArgs e)
	    {
		    //1. Make sure there's a template
		    if (selectedTemplate == null)
		    {
			    await DisplayAlert("Error", "You must specify a template to send this video email", "OK");
			    return;
		    }

		    // The indicator is shown before the remaining checks, so each of the early exits below
		    // must hide it.
		    await ActivityIndicator.ShowAsync("Uploading Video");

		    //2. Make sure there's a valid video
		    if (selectedVideo == null)
		    {
				ActivityIndicator.Hide();
				await DisplayAlert("Error", "You must specify a video to save this video email", "OK");
				return;
		    }

		    //3a. Make sure there's a sender name
		    if (String.IsNullOrEmpty(senderEmail))
		    {
				ActivityIndicator.Hide();
				await DisplayAlert("Error", "Sender email is missing. Please contact admin@videoemail.example", "OK");
				return;
		    }

		    //3b. Make sure it's a valid email
		    if (!Util.IsValidEmail(senderEmail))
		    {
				ActivityIndicator.Hide();
				await DisplayAlert("Error", "The Sender email is invalid. Please contact admin@videoemail.example", "OK");
				return;
		    }

		    //4. Make sure there's a valid subject
		    if (String.IsNullOrWhiteSpace(SubjectEntry.Text))
		    {
				ActivityIndicator.Hide();
				await DisplayAlert("Error", "You must enter a subject for a video email", "OK");
				return;
		    }

			//5. Signal that we're willing to show the modal
		    if (!PickerS.ShowContactListDialog(CallbackHandleSendButton, this, EmailContainer))
		    {
			    ActivityIndicator.Hide();
			    return;
		    }

		    CallbackHandleSendButton();
	    }

	    private async void CallbackHandleSendButton()
	    {
		    if (!S.IsAuthenticated)
		    {
			    ActivityIndicator.Hide();
			    await DisplayAlert("Error", "Please create an account to continue,\n" +
			                                "or contact admin@videoemail.example if you already have an account.", "OK");
			    return;
		    }

		    try
		    {
			    //ok to send now

			    //================================================================
			    //  Send video.
			    //================================================================
			    await ActivityIndicator.ShowAsync("Uploading Video");

			    var videoResult = await WSFiles.Instance.UploadVideo(selectedVideo, S.VideoUploadProgressCallback);
			    ActivityIndicator.Hide();

			    if (videoResult == null)
			    {
				    var errorType = WS.LastErrorType;
				    // "Video in use" is treated as success: the already known video id is used as
				    // the DordeRix source.
				    if (errorType == ServiceError.ErrorTypeVideoInUse)
				    {
					    provider = "DordeRix";
					    sourceId = selectedVideo.Id;
				    }
				    else
				    {
					    var msg = "Videos could not be uploaded. Please check your internet connection and retry";
					    var error = WS.LastError;
					    if (error != null)
					    {
						    msg += $" ({error.Code})";
					    }
					    await DisplayAlert("Oops", msg, "Dismiss");
					    return;
				    }
			    }
			    else
			    {
				    provider = videoResult.Provider;

				    // Any other provider leaves sourceId unchanged from an earlier send, since the
				    // field is static.
				    switch (provider)
				    {
					    case "DordeRix":
						    sourceId = videoResult.Id;
						    break;

					    case "YOUTUBE":
						    string videoId = "";

						    try
						    {
							    // The YouTube id is whatever follows "?v=" in the URL; a URL
							    // without it throws out of range and is handled as an empty id.
							    videoId = videoResult.Url.Split(new[] {"?v="}, StringSplitOptions.None)[1];
						    }
						    catch (IndexOutOfRangeException exception)
						    {
							    Log.Error("[Error]", "Regex exception: " + exception);
						    }

						    if (string.IsNullOrEmpty(videoId))
						    {
							    await DisplayAlert("Invalid Link", "Youtube video link is invalid. Please contact us regarding this issue.", "Ok");
							    return;
						    }

						    sourceId = videoId;
						    break;
				    }
			    }

				//================================================================
				//  Send recipients
				//================================================================
			    var toIds = new List<string>() { S.ContactId };
			    var toCompanyIds = new List<string>() { S.ContactCompanyEmailAddressTypeId };

				//================================================================
				//  Merge template with member profile & video
				//================================================================
			    var draft = DraftEntry.Text;
			    var mergeType = VideoEmailMergeType.Merge1;

			    // The default video-email option swaps in the default draft and Merge0; otherwise
			    // a null draft is sent as an empty string.
			    if (CheckboxDefaultVideoEmail.Value)
			    {
				    draft = V.DefaultDraft;
				    mergeType = VideoEmailMergeType.Merge0;
			    }
			    else if (draft == null)
			    {
				    draft = "";
			    }

			    var videoEmail = new VideoEmailMessage
			    {
				    MergeType = mergeType,

				    RecipientUserEmailAddressIds = toIds,
				    RecipientContactEmailAddressIds = toCompanyIds,

				    SenderUserEmailAddressId = senderEmailType == EmailAddressType.EmailAddressTypeUser ? senderEmail : null,
				    SenderContactEmailAddressId = senderEmailType == EmailAddressType.EmailAddressTypeCompany ? senderEmail : null,

				    Subject = SubjectEntry.Text,
				    Body = MessageEditor.Text,
				    Draft = draft,
				    TemplateId = selectedTemplate.Id,
				    VideoId = selectedVideo.Id,
			    };

			    await ActivityIndicator.ShowAsync("Sending Video Email");
			    // Merge must succeed first: its VideoEmailId is what gets sent and what is used
			    // for the detail record.
			    var mergeResult = await WS.Messaging.MergeVideoEmail(videoEmail);
			    ActivityIndicator.Hide();

			    if (mergeResult == null)
			    {
				    var msg = "Video Email could not be merged. Please retry";
				    var error = WS.LastError;
				    if (error != null)
				    {
					    msg += $" ({error.Code})";
				    }
					await DisplayAlert("Oops", msg, "Dismiss");
				    return;
			    }

			    await ActivityIndicator.ShowAsync("Sending Video Email");
			    var sendResult = await WS.Messaging.SendVideoEmail(mergeResult.VideoEmailId);
			    ActivityIndicator.Hide();

			    if (sendResult == null)
			    {
				    // Limit, quota and embed errors get their own messages; any other failure
				    // falls through to the generic message with the error code.
				    var errorType = WS.LastErrorType;
				    if (errorType == ServiceError.ErrorTypeLimitReached)
				    {
						var msg = "Cannot perform this action because you have used up all your emails for this subscription term";
						await DisplayAlert("Oops", msg, "Dismiss");
					    return;
				    }

					if (errorType == ServiceError.ErrorTypeVimeoQuotaExceeded)
					{
						var msg = "Cannot perform this action because you have used up all your video quota for this month";
						await DisplayAlert("Oops", msg, "Dismiss");
						return;
					}

					if (errorType == ServiceError.ErrorTypeYouTubeQuotaExceeded)
					{
						var msg = "Cannot perform this action because you have used up all your video quota for this week";
						await DisplayAlert("Oops", msg, "Dismiss");
						return;
					}

					if (errorType == ServiceError.ErrorTypeNoVide0Embed)
					{
						var msg = "We could not embed a video in your email. This is due to your PIN authentication setting under account";
						await DisplayAlert("Oops", msg, "Dismiss");
						return;
					}

					{
						var msg = "Video Email could not be sent. Please check your internet connection and retry";
						var error = WS.LastError;
						if (error != null)
						{
							msg += $" ({error.Code})";
						}
						await DisplayAlert("Oops", msg, "Dismiss");
						return;
					}
			    }

				//================================================================
				//  Check if the member wants to save the template as default
				//================================================================
			    if (CheckboxDefaultTemplate.Value)
			    {
				    S.DefaultLibraryType = selectedTemplate.DefaultLibraryType;
				    S.TemplateId = selectedTemplate.Id;
				    S.TemplateCategory = selectedTemplate.Category;
			    }

			    await ActivityIndicator.ShowAsync("Sending Video Email");

			    //================================================================
			    //  Send Emails
			    //================================================================
			    var videoEmailDetail = new VideoEmailMessageDetail()
			    {
				    VideoEmailId = mergeResult.VideoEmailId,
				    UserEmailAddressId = toIds.First(),
				    CompanyEmailAddressId = toCompanyIds.First()
			    };

				// The detail record is sent only when online; skipping it still reports success to
				// the user.
				if (S.HasInternet)
				{
					await WS.Messaging.SendVideoEmailDetail(videoEmailDetail);
				}

			    ActivityIndicator.Hide();

			    ActivityIndicator.Reset();

			    // Selections are cleared only after a full send, so failed attempts keep the
			    // chosen template and video.
			    PickerS.ClearAllSelections();

			    await DisplayAlert("Upload Done", "Email has been successfully uploaded.\nVideo Email Sent", "Ok");
		    }
		    catch (Exception exception)
		    {
			    ActivityIndicator.Hide();
			    ActivityIndicator.Reset();

			    S.ReportException(exception);
		    }
        }

        private async void LoadButton_OnClicked(object sender, EventArgs e)
	    {
			PickerS.Instance.PickedItemType = PickedItemType.VideoEmail;

			var page = new TabsPage(PickerS.Instance.PickedItemType);

			page.ItemSelectedHandler += (_, eventArgs) =>
			{
				LoadIntoFrame(eventArgs);
			};

		    PickerS.Instance.ItemSelectedEventHandler = page.ItemSelectedHandler;	// need this to detect selected-item change

			await Navigation.PushAsync(page);
		}

		private async void BtnEmail_OnTap(object sender, EventArgs e)
	    {
			// Only unauthenticated users enter a recipient; the input is pre-filled with the
			// session email and, once valid, saved back to it.
			if (!S.IsAuthenticated)
		    {
				string email = await ActivityIndicator.ShowForInputAsync("Recipient Email", S.SessionEmail, "Enter the email address you want to send the email to");

				// Null means the input was cancelled, so it is handled apart from blank text.
				if (email == null)
				{
					// the user must have chosen CANCEL
					return;
				}

				if (String.IsNullOrWhiteSpace(email))
				{
					ActivityIndicator.ShowToast("You must enter an email address", 3.0);
					return;
				}

				if (!Util.IsValidEmail(email))
				{
					ActivityIndicator.ShowToast("You must enter a valid email address", 3.0);
					return;
				}

				S.SessionEmail = email;
			}
		}

		private async void CheckboxRemoveFreeTrial_OnClicked(object sender, CheckBox.CheckedChangedEventArgs e)
	    {
		    // Only checking the box shows a confirmation; unchecking does nothing.
		    if (e.Checked)
		    {
				await DisplayAlert("Confirm removal of free trial text",
					"Please confirm that you selected the right video. " +
					"By checking this box, you are removing the default " +
					"\"freetrial\" text that exists on all video emails that our system embeds.", "OK");
			}
	    }

		#endregion

		public enum EmailMode
		{
			Save,
			Send
		}
    }
}
