using System;
using System.Collections.ObjectModel;
using System.IO;
using FFImageLoading.Forms;
using OnTheGo.Analytics;
using OnTheGo.Components;
using OnTheGo.Constants;
using OnTheGo.Enums;
using OnTheGo.Helpers;
using OnTheGo.Managers;
using OnTheGo.Models;
using OnTheGo.ViewModels;
using BribeRa.Mobile.Analytics;
using BribeRa.Mobile.Controls;
using BribeRa.Mobile.Helpers;
using BribeRa.Mobile.Helpers.Converters;
using BribeRa.Mobile.ScreenTypes;
using BribeRa.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace OnTheGo.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class VideoEmailPage : ContentPage
  {
    /// <summary>
    /// The view model owns all draft state; the page only routes taps, dialogs and navigation to
    /// it.
    /// </summary>
    private readonly VideoEmailViewModel _viewModel;
    private readonly int _permissionedVideoId;

    /// <summary>
    /// The same id goes to the view model, which loads the draft and video for it.
    /// </summary>
    public VideoEmailPage(int permissionedVideoId)
    {
      InitializeComponent();

      _permissionedVideoId = permissionedVideoId;
      _viewModel = new VideoEmailViewModel(permissionedVideoId);
      BindingContext = _viewModel;

      // Subscribed for the page's lifetime. OnDraftSaved closes the page after a successful save.
      _viewModel.DraftSaved += OnDraftSaved;
    }

    public EventHandler CloseRequested;
    public EventHandler ChangesSaved;
    public ObservableCollection<CmsTemplateCategory> CmsTemplateCategories { get; set; }

    #region Override Methods

    /// <summary>
    /// This runs every time the page appears, including on return from child pages, so
    /// initialization and video selection repeat each time.
    /// </summary>
    protected override async void OnAppearing()
    {
      // HasPermission is read after Initialize, so the await must finish before the check below.
      await _viewModel.Initialize();

      if (_viewModel.HasPermission)
      {
        _viewModel.SelectVideoCommand.Execute(null);

        // CheckUserId runs only when the stored sender address is exactly the empty string. A null
        // value gives null through ?. and does not match.
        if (Application.Current.Properties[AppPropertyKey.SENDERS_EMAIL_ADDRESS]?.ToString() == string.Empty)
          _viewModel.CheckUserId();

        // The saved template is loaded after the sender check.
        _viewModel.LoadSelectedTemplate();
      }
    }

    #endregion

    #region Events

    private void OnRecipientFrameTapGestureRecognizerTapped(object sender, EventArgs e)
    {
      GoToContacts(VideoEmailMessageType.Recipient);
    }

    private void OnSenderFrameTapped(object sender, EventArgs e)
    {
      GoToContacts(VideoEmailMessageType.Sender);
    }

    /// <summary>
    /// The page closes only when the save succeeds. On failure the user stays on the page with the
    /// edits intact.
    /// </summary>
    private async void OnDraftSaved(object sender, EventArgs e)
    {
      bool success = await _viewModel.SaveChanges();

      if (success)
        CloseRequested?.Invoke(this, EventArgs.Empty);
      else
        await DisplayAlert(LanguageHelper.TranslatedString("SaveChangesError"));
    }

    /// <summary>
    /// Order matters here: preload the template, apply it on the view model, then select it.
    /// UploaderTemplate is read after the awaits, so analytics records the template that was
    /// applied.
    /// </summary>
    private async void DefaultTemplateGestureRecognizer(object sender, EventArgs e)
    {
      PreloadUploaderTemplate();

      await _viewModel.ApplySelectedTemplate();
      await SelectTemplate(_viewModel.UploaderTemplate);

      AnalyticsHelper.TrackUsage(TrackableScreenType.BrowseTemplates,
        _viewModel.UploaderTemplate.TemplateId,
        _viewModel.UploaderTemplate.Name);
    }

    private void DefaultVideoEmailInfoGestureRecognizer(object sender, EventArgs e)
    {
      ShowAdhocEmailDialog();
    }

    private void SelectedTemplateGestureRecognizer(object sender, EventArgs e)
    {
      // "None" is a literal sentinel from the view model. Browsing is offered only when some
      // template is already chosen.
      if(_viewModel.SelectedTemplate != "None")
      {
        GoToBrowseTemplates();
      }
    }

    /// <summary>
    /// Same sequence as DefaultTemplateGestureRecognizer, except that it ends in a confirmation
    /// instead of a direct selection.
    /// </summary>
    private async void DefaultTemplateInfoGestureRecognizer(object sender, EventArgs e)
    {
      PreloadUploaderTemplate();

      await _viewModel.ApplySelectedTemplate();
      await ConfirmTemplate(_viewModel.UploaderTemplate);

      AnalyticsHelper.TrackUsage(TrackableScreenType.BrowseTemplates,
        _viewModel.UploaderTemplate.TemplateId,
        _viewModel.UploaderTemplate.Name);
    }

    /// <summary>
    /// A tap can only turn the default flag on. An existing default is reported and left unchanged,
    /// so untapping never clears it here.
    /// </summary>
    private async void DefaultVideoEmailGestureRecognizer(object sender, EventArgs e)
    {
      if (_viewModel.DefaultDraft)
      {
        await DisplayAlert("NotificationAlreadyDefaultTitle", "NotificationAlreadyDefaultMessage", "Ok");
      }
      else
      {
        _viewModel.DefaultDraft = true;
      }
    }

    /// <summary>
    /// The checkbox is two-way bound to RemoveFreeTrialBanner. Its value at the moment of the tap
    /// is kept so every path except a confirmed removal can put it back.
    /// </summary>
    private async void RemoveFreeTrialBannerGestureRecognizer(object sender, EventArgs e)
    {
      var backupValue = _viewModel.RemoveFreeTrialBanner;
      bool hasInternet = IsConnected();

      if (hasInternet == false)
      {
        await DisplayAlert("Notification", "NoInternetMessage", "Ok");
        _viewModel.RemoveFreeTrialBanner = backupValue;
        return;
      }
      else
      {
        bool selection = await DisplayAlert("RemoveFreeTrial", "RemoveFreeTrial", "Yes", "No");
        if (selection)
        {
          // This is a synchronous service call made on the UI path, and it completes before the
          // result is read.
          garreTix.ApplicationConfirmWhiteLabel confirm = OnTheGo.WebServices.GarreTixWebServiceManager.ConfirmWhiteLabel(
            WebUserManager.Instance.GetUser().App.AppID,
            WebUserManager.Instance.GetUser().UserID
          );

          // Only on success is the app configuration fetched again, and the new banner value is
          // left in place.
          if (confirm.Successful)
          {
            await DisplayAlert("OnTheGo", "RemoveFreeTrialSuccessful", "Ok");
            await OnTheGo.WebServices.GarreTixWebServiceManager.GetAppMobile(
              WebUserManager.Instance.GetUser().App.AppID
            );
          }
          else
          {
            await DisplayAlert("Notification", "RemoveFreeTrialFail", "Ok");
            _viewModel.RemoveFreeTrialBanner = backupValue;
          }
        }
        else
        {
          _viewModel.RemoveFreeTrialBanner = backupValue;
        }
      }
    }

    /// <summary>
    /// Only "Custom Template" fetches templates from the server and asks the user to pick one.
    /// Every other selection goes straight to the editor with UploaderTemplate.
    /// </summary>
    private async void SelecteVideoGestureRecognizer(object sender, EventArgs e)
    {
      UploaderTemplate template = null;

      if (_viewModel.SelectedTemplate == "Custom Template")
      {
        CmsPortalApiCallResult result = await _viewModel.GetCmsTemplatesCommand.ExecuteAsync(null);
        // The cast assumes that GetCmsTemplatesCommand always returns this subtype.
        CmsPortalApiCallResultCustomTemplate resultTemplate = (CmsPortalApiCallResultCustomTemplate)result;

        if (resultTemplate.Success)
        {
          if (resultTemplate != null)
          {
            // This is stored on the page so the template chooser can read the categories.
            CmsTemplateCategories = new ObservableCollection<CmsTemplateCategory>(resultTemplate.CustomTemplates);
            template = await NavigateToChooseTemplate();
          }
          else
          {
            return;
          }
        }
        else
        {
          await DisplayAlert("Error", "Error during server data retrieval", "Ok");
          return;
        }

        // A null template means the chooser was left without a pick, so the editor is not opened.
        if (template == null)
          return;
      }
      else
      {
        template = _viewModel.UploaderTemplate;
      }

      await GoToVisualEditor(_viewModel._newImageFilename, template);
    }

    private async void UploadErrorGestureRecognizer(object sender, EventArgs e)
    {
      bool retry = await DisplayAlert(
        LanguageHelper.TranslatedString("VideoEmailCreationAlertTitle"),
        LanguageHelper.TranslatedString("UploadImageAndMatchVideoErrorMessage"),
        "Ok",
        LanguageHelper.TranslatedString("Cancel")
      );

      // Retrying means saving the draft again, not resending the upload.
      if (retry)
        SaveChangesCommand.Execute(null);
    }

    #endregion

    #region Commands

    /// <summary>
    /// The commands are created lazily, and each property returns the same instance on every read.
    /// </summary>
    private Command _selectVideoCommand;

    public Command SelectVideoCommand
    {
      get
      {
        if (_selectVideoCommand == null)
          _selectVideoCommand = new Command(SelectedVideo);

        return _selectVideoCommand;
      }
    }

    private Command _sendMessageCommand;

    public Command SendMessageCommand
    {
      get
      {
        if (_sendMessageCommand == null)
          _sendMessageCommand = new Command(SendMessage);

        return _sendMessageCommand;
      }
    }

    private Command _saveChangesCommand;

    public Command SaveChangesCommand
    {
      get
      {
        if (_saveChangesCommand == null)
          _saveChangesCommand = new Command(SaveChanges);

        return _saveChangesCommand;
      }
    }

    #endregion

    #region Methods

    private async void SelectedVideo()
    {
      GoToVideosListView();
    }

    /// <summary>
    /// Connectivity is checked first, so offline attempts are neither tracked nor uploaded.
    /// </summary>
    private async void SendMessage()
    {
      if(!IsConnected())
      {
        await DisplayAlert("Notification", "NoInternetMessage");
        return;
      }
      else
      {
        TrackUpload();
        // This call is not awaited. SendMessage returns while the upload goes on, and the result
        // is reported by UploadImageAndMatchVideoEmail itself.
        UploadImageAndMatchVideoEmail();
      }
    }

    private async void SaveChanges()
    {
      bool success = await _viewModel.SaveChanges();

      if (success)
      {
        AnalyticsHelper.TrackUsage(TrackableScreenType.SaveVideoEmailDraft, _viewModel.PermissionedVideo.PermissionedVideoId.ToString());

        // A default draft keeps its template and image after saving. Any other draft clears the
        // template preview, image, category and name, so the page is ready for a new email.
        if (!_viewModel.DefaultDraft)
        {
          RestoreVisualTemplateViewAfterSave();
          await ResetTemplateImage();
          _viewModel._newImage = null;
          _viewModel.SelectedTemplateCategory = null;
          _viewModel.SelectedTemplateName = null;
        }

        // This runs on every successful save, whether or not the draft is the default.
        _viewModel.CheckEmailState();

        await DisplayAlert("", LanguageHelper.TranslatedString("SaveChangesOk"));
      }
      else
      {
        await DisplayAlert(LanguageHelper.TranslatedString("SaveChangesError"));
      }
    }

    private async void UploadImageAndMatchVideoEmail()
    {
      // This repeats the AllowSend rule that also disables SendButton, so the method refuses to
      // send even when it is called another way.
      if (_viewModel.AllowSend)
      {
        TemplateImageFileResult fileResult = new TemplateImageFileResult();

        try
        {
          // The indicator is turned on before the image is rendered. Every exit turns it off
          // again: the catch here, or the line after the upload.
          _viewModel.EnableUploadIndicatorCommand.Execute(null);
          fileResult = await GetTemplateImageFile();
        }
        catch (Exception e)
        {
          _viewModel.DisableUploadIndicatorCommand.Execute(null);
          // This shows the red error icon, and tapping that icon offers a retry.
          _viewModel.ShowUploadImageErrorCommand.Execute(null);

          await DisplayAlert(
            LanguageHelper.TranslatedString("Error"),
            e.Message
          );

          return;
        }

        var file = fileResult.File;
        ApiCallResult result = await _viewModel.UploadImageCommand.ExecuteAsync(file);
        _viewModel.DisableUploadIndicatorCommand.Execute(null);

        // The cast assumes that UploadImageCommand returns ApiCallResultFileUpload. Any other type
        // throws here.
        WebServices.ApiCallResultFileUpload fileUploadResult = (WebServices.ApiCallResultFileUpload)result;
        if (fileUploadResult.Success)
        {
          _viewModel.CheckEmailState();

          await DisplayAlert(
            LanguageHelper.TranslatedString("Info"),
            LanguageHelper.TranslatedString("VideoEmailCreationSuccessMessage")
          );

          // The page closes only after the user dismisses the success alert.
          CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        else
        {
          await DisplayAlert(
            LanguageHelper.TranslatedString("Info"),
            fileUploadResult.ErrorMessage
          );
        }
      }
      else
      {
        await DisplayAlert(
          LanguageHelper.TranslatedString("Info"),
          LanguageHelper.TranslatedString("NoVideoSelectedMessage")
        );
      }
    }

    #endregion

    #region Layout

    private StackLayout MainContainer;
    private ScrollView PageScroll;
    private StackLayout EmailContainer;
    private Frame FrameTemplate;
    private Label LabelNoTemplate;
    private Label LabelCategory;
    private Label LabelTemplate;
    private CachedImage ImageSelectedTemplate;
    private BribeRa.Mobile.Views.CheckBox CheckboxDefaultTemplate;
    private CachedImage BtnTemplateInfo;
    private BribeRa.Mobile.Views.CheckBox CheckboxRemoveFreeTrial;
    private Frame FrameVideos;
    private Label SelectedVideoCount;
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
    private EntryDialog AdhocEmailDialog;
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
      noTemplateLayout.Children.Add(CreateIcon("ic_plus_darkblue_24dp", LayoutOptions.EndAndExpand, LayoutOptions.CenterAndExpand));

      LabelCategory = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
      LabelCategory.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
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
      ImageSelectedTemplate.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));

      var freeTrialBannerLabel = new Label
      {
        Text = LanguageHelper.TranslatedString("FreeTrialBanner"),
        FontAttributes = FontAttributes.Bold,
        TextColor = Color.White,
        FontSize = 10
      };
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
      freeTrialBanner.Children.Add(freeTrialBannerLabel);

      var selectedTemplateLayout = new StackLayout
      {
        Spacing = 0,
        Padding = new Thickness(0)
      };
      selectedTemplateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
      selectedTemplateLayout.Children.Add(ImageSelectedTemplate);
      selectedTemplateLayout.Children.Add(freeTrialBanner);

      CheckboxDefaultTemplate = new BribeRa.Mobile.Views.CheckBox { StyleId = "CheckboxDefaultTemplate" };
      // Two-way bindings write checkbox taps straight into the view model. The tap handlers then
      // read the new value.
      CheckboxDefaultTemplate.SetBinding(BribeRa.Mobile.Views.CheckBox.IsSelectedProperty, new Binding("DefaultTemplate", BindingMode.TwoWay));

      BtnTemplateInfo = CreateIcon("ic_info_outline_darkblue_24dp", LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand);
      BtnTemplateInfo.StyleId = "BtnTemplateInfo";
      BtnTemplateInfo.GestureRecognizers.Add(CreateTapGesture(DefaultTemplateInfoGestureRecognizer));

      var defaultTemplateLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.CenterAndExpand
      };
      defaultTemplateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
      defaultTemplateLayout.GestureRecognizers.Add(CreateTapGesture(DefaultTemplateGestureRecognizer));
      defaultTemplateLayout.Children.Add(CheckboxDefaultTemplate);
      defaultTemplateLayout.Children.Add(new Label
      {
        Text = LanguageHelper.TranslatedString("DefaultTemplate"),
        VerticalOptions = LayoutOptions.CenterAndExpand
      });
      defaultTemplateLayout.Children.Add(BtnTemplateInfo);

      CheckboxRemoveFreeTrial = new BribeRa.Mobile.Views.CheckBox { StyleId = "CheckboxRemoveFreeTrial" };
      CheckboxRemoveFreeTrial.SetBinding(BribeRa.Mobile.Views.CheckBox.IsSelectedProperty, new Binding("RemoveFreeTrialBanner", BindingMode.TwoWay));

      var removeFreeTrialLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.CenterAndExpand
      };
      removeFreeTrialLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedTemplate", converter: nonNullConverter));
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
      templateContent.Children.Add(noTemplateLayout);
      templateContent.Children.Add(LabelCategory);
      templateContent.Children.Add(LabelTemplate);
      templateContent.Children.Add(selectedTemplateLayout);
      templateContent.Children.Add(defaultTemplateLayout);
      templateContent.Children.Add(removeFreeTrialLayout);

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

      UploadErrorIndicator = CreateIcon("ic_report_red_24dp", LayoutOptions.End, LayoutOptions.CenterAndExpand);
      UploadErrorIndicator.IsVisible = false;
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
      ButtonContainer.Children.Add(LoadButton);
      ButtonContainer.Children.Add(SaveButton);
      ButtonContainer.Children.Add(SendButton);
    }

    /// <summary>
    /// The source is a file name that the platform resolves from the bundled app resources.
    /// </summary>
    private static CachedImage CreateIcon(string source, LayoutOptions horizontalOptions, LayoutOptions verticalOptions)
    {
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
      return (Style)Application.Current.Resources[key];
    }

    #endregion
  }
}
