/*
 * Keeps one VideoEmail and exposes its fields as bindable properties for the compose screen. Edits
 * to subject, message, template, videos, groups or contacts call ValidateForSend, which recomputes
 * AllowSend. LoadDraft and SaveDraft move drafts between the local database and the current email.
 * SetAdhocEmails turns typed addresses into AdhocEmails. UploadVideo posts each file and updates
 * the video's state, which validation then checks. SendVideoEmail turns videos, groups, recipients
 * and template into comma-joined form fields and posts them, using the inherited Member, Database
 * and Settings along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OnTheGo.Helpers;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Backs the compose screen. Most properties pass straight through to the wrapped VideoEmail,
    /// and any edit that affects sending calls ValidateForSend again.
    /// </summary>
    public class VideoEmailPageViewModel : OnTheGoWebServiceViewModel
    {
        ///
        /// PROPERTIES
        ///

        private bool allowSend;
        /// <summary>
        /// Set by ValidateForSend; the setter raises the change so a bound send control follows
        /// every revalidation.
        /// </summary>
        public bool AllowSend
        {
            get { return allowSend; }
            set { allowSend = value; OnPropertyChanged("AllowSend"); }
        }

        public string Subject
        {
            // Reads and writes go straight to the wrapped email, so replacing VideoEmail changes
            // what this returns.
            get { return videoEmail.Subject; }
            set
            {
                videoEmail.Subject = value;
                OnPropertyChanged("Subject");
                ValidateForSend();
            }
        }

        public string Message
        {
            get { return videoEmail.Message; }
            set
            {
                videoEmail.Message = value;
                OnPropertyChanged("Message");
                ValidateForSend();
            }
        }

        public string Name
        {
            get { return videoEmail.Name; }
            // Name plays no part in sending, so unlike Subject and Message its setter does not
            // revalidate.
            set { videoEmail.Name = value; OnPropertyChanged("Name"); }
        }
        public string SenderName
        {
            // Falls back to the member's name when no sender name is set, so a blank value still
            // sends a name.
            get { if (string.IsNullOrWhiteSpace(videoEmail.SenderName)) return Member.Name; else return videoEmail.SenderName; }
            // The raw value is stored, so assigning null or whitespace makes the getter read back
            // as Member.Name; no change notification is raised.
            set { videoEmail.SenderName = value; }
        }

        public string SenderBusiness
        {
            get { return videoEmail.SenderBusiness; }
            // The sender fields raise no notifications and do not revalidate; they only feed the
            // optional post fields in SendVideoEmail.
            set {  videoEmail.SenderBusiness = value;  }
        }
        public string SenderPhone
        {
            get { return videoEmail.SenderPhone; }
            set { videoEmail.SenderPhone = value; }
        }
        public string SenderEmail
        {
            get { return videoEmail.SenderEmail; }
            set { videoEmail.SenderEmail = value; }
        }
        public string SenderWebsite
        {
            get { return videoEmail.SenderWebsite; }
            set { videoEmail.SenderWebsite = value; }
        }

        public bool DefaultDraft
        {
            get { return videoEmail.DefaultDraft; }
            set { videoEmail.DefaultDraft = value; OnPropertyChanged("DefaultDraft"); }
        }

        /// <summary>
        /// ShowFreeTrialBannerPreview is derived from this flag, so both names are raised;
        /// SendVideoEmail also sends this flag inverted.
        /// </summary>
        public bool RemoveFreeTrialBanner
        {
            get { return videoEmail.RemoveFreeTrialBanner; }
            set { videoEmail.RemoveFreeTrialBanner = value; OnPropertyChanged("RemoveFreeTrialBanner"); OnPropertyChanged("ShowFreeTrialBannerPreview"); }
        }

        /// <summary>
        /// These are public fields, not properties, so swapping them raises no change notification;
        /// the VideoEmail setter replaces both with new instances.
        /// </summary>
        public ObservableCollection<ItemChoice> GroupFilter = new ObservableCollection<ItemChoice>();
        public ObservableCollection<string> AdhocEmails = new ObservableCollection<string>();

        public VideoEmailPageViewModel()
        {
            // The field initializer has already made videoEmail by the time this runs, so the
            // member's details fill in the sender fields.
            ResetSenderInfo();
        }

        /// <summary>
        /// Member is read with null-conditionals, so with no member the four sender fields become
        /// null; SenderWebsite is left as it was.
        /// </summary>
        public void ResetSenderInfo()
        {
            // VideoEmail can be assigned null from outside, hence the guard.
            if (videoEmail != null)
            {
                this.videoEmail.SenderName = Member?.Name;
                this.videoEmail.SenderBusiness = Member?.Account?.Name;
                this.videoEmail.SenderPhone = Member?.Phone;
                this.videoEmail.SenderEmail = Member?.Email;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, which is why ResetSenderInfo already
        /// finds an email here.
        /// </summary>
        private VideoEmail videoEmail = new VideoEmail();
        public VideoEmail VideoEmail
        {
            get { return videoEmail; }
            set
            {
                // Assigning the current email again does nothing, so the collections are kept and
                // no notifications fire.
                if (videoEmail != value)
                {
                    // GroupFilter and AdhocEmails live on the view model, not the email, so they
                    // are rebuilt to keep the old email's choices from carrying over.
                    videoEmail = value;
                    GroupFilter = new ObservableCollection<ItemChoice>();
                    AdhocEmails = new ObservableCollection<string>();

                    OnPropertyChanged("VideoEmail");
                    // Runs after AdhocEmails has been emptied, so only the new email's contacts
                    // and groups can satisfy the recipient check.
                    ValidateForSend();
                    OnPropertyChanged("Subject");
                    OnPropertyChanged("Message");
                    OnPropertyChanged("SenderName");
                    OnPropertyChanged("Name");
                    OnPropertyChanged("DefaultDraft");
                    OnPropertyChanged("SelectedVideos");
                    OnPropertyChanged("SelectedTemplate");
                    OnPropertyChanged("SelectedTemplateCategory");
                    OnPropertyChanged("SelectedTemplateName");
                    OnPropertyChanged("DefaultDraft");
                    OnPropertyChanged("DefaultTemplate");
                    OnPropertyChanged("RemoveFreeTrialBanner");
                    OnPropertyChanged("ShowFreeTrialBannerPreview");
                }
            }
        }

        public TrulyObservableCollection<SelectedVideo> SelectedVideos
        {
            // Only replacing the whole collection revalidates; adding or removing items in place
            // does not call ValidateForSend from this class.
            get { return videoEmail.Videos; }
            set { videoEmail.Videos = value; OnPropertyChanged("SelectedVideos"); ValidateForSend(); }
        }

        public ObservableCollection<RecipientsGroup> SelectedGroups
        {
            get { return videoEmail.RecipientGroups; }
            set { videoEmail.RecipientGroups = value; OnPropertyChanged("SelectedGroups"); ValidateForSend(); }
        }

        public ObservableCollection<Recipient> SelectedContacts
        {
            get { return videoEmail.Recipients; }
            set { videoEmail.Recipients = value; OnPropertyChanged("SelectedContacts"); ValidateForSend(); }
        }

        /// <summary>
        /// Every property derived from the template is raised here so labels, the default flag and
        /// the banner preview all refresh together.
        /// </summary>
        public Template SelectedTemplate
        {
            get { return videoEmail.Template; }
            set
            {
                videoEmail.Template = value;
                OnPropertyChanged("SelectedTemplate");
                OnPropertyChanged("SelectedTemplateCategory");
                OnPropertyChanged("SelectedTemplateName");
                OnPropertyChanged("DefaultTemplate");
                OnPropertyChanged("RemoveFreeTrialBanner");
                OnPropertyChanged("ShowFreeTrialBannerPreview");
                ValidateForSend();
            }
        }

        public bool DefaultTemplate
        {
            // With no template this reads false, so SendVideoEmail then skips saving a default
            // template.
            get { if (videoEmail.Template == null) return false; else return videoEmail.Template.Default; }
            // Stores the flag on the template object itself; with no template the value is
            // dropped, and the getter then returns false.
            set { if (videoEmail.Template != null) videoEmail.Template.Default = value; OnPropertyChanged("DefaultTemplate"); }
        }

        public string SelectedTemplateCategory
        {
            // An empty string rather than null is returned when no template is chosen;
            // SelectedTemplateName does the same.
            get { if (videoEmail.Template == null) return ""; else return videoEmail.Template.CategoryName; }
            private set { /* Makes setting the property valid */ }
        }

        public string SelectedTemplateName
        {
            get { if (videoEmail.Template == null) return ""; else return videoEmail.Template.Title; }
            private set { /* Makes setting the property valid */ }
        }

        /// <summary>
        /// Has no setter; its notifications come from the RemoveFreeTrialBanner and
        /// SelectedTemplate setters.
        /// </summary>
        public bool ShowFreeTrialBannerPreview
        {
            get => SelectedTemplate != null && !RemoveFreeTrialBanner;
        }

        ///
        /// METHODS
        ///

        public void LoadDraft(int id)
        {
            // Copies field by field into the current email rather than swapping it, so
            // VideoEmail's setter never resets GroupFilter and AdhocEmails here.
            VideoEmail draft = Database.RetrieveVideoEmail(id);
            // A blank saved sender name means the draft is taken as having no sender details, so
            // all of them come from the member.
            if (string.IsNullOrWhiteSpace(draft.SenderName))
            {
                // Unlike ResetSenderInfo these reads are not null-conditional, so Member and
                // Member.Account must be set before a draft is loaded.
                SenderName = Member.Name;
                SenderBusiness = Member.Account.Name;
                SenderPhone = Member.Phone;
                SenderEmail = Member.Email;
                // The website is cleared because the member supplies no website value.
                SenderWebsite = null;
            }
            else
            {
                SenderName = draft.SenderName;
                SenderBusiness = draft.SenderBusiness;
                SenderPhone = draft.SenderPhone;
                SenderEmail = draft.SenderEmail;
                SenderWebsite = draft.SenderWebsite;
            }
            // Assigning through the properties rather than the email's fields raises change
            // notifications, and the Subject, Message and SelectedTemplate setters each
            // revalidate.
            Name = draft.Name;
            Subject = draft.Subject;
            Message = draft.Message;
            DefaultDraft = draft.DefaultDraft;
            SelectedTemplate = draft.Template;
            // Groups and contacts are cleared, not restored from the draft; only the videos are
            // copied back.
            SelectedGroups.Clear();
            // These clear the current email's own collections in place, so they must be non-null.
            SelectedContacts.Clear();
            GroupFilter.Clear();
            AdhocEmails.Clear();
            SelectedVideos.Clear();
            RemoveFreeTrialBanner = draft.RemoveFreeTrialBanner;

            // The videos are added to the cleared collection one by one; none of the calls after
            // SelectedTemplate revalidates, so AllowSend still reflects the state at that
            // assignment.
            foreach (var video in draft.Videos)
            {
                SelectedVideos.Add(video);
            }
        }

        public string SetAdhocEmails(string adhoc)
        {
            string invalidEmails = "";
            // Each call replaces the previous set rather than adding to it; ValidateForSend is not
            // called here.
            AdhocEmails.Clear();
            if (adhoc != null && adhoc.Length > 0)
            {
                string[] emails = adhoc.Split(',').Select(e => e.Trim()).ToArray();
                foreach(var email in emails)
                {
                    // The 250 ms timeout makes a slow match throw RegexMatchTimeoutException
                    // instead of hanging.
                    if(Regex.IsMatch(email, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    {
                        AdhocEmails.Add(email);
                    }
                    else
                    {
                        if (invalidEmails.Length > 0)
                        {
                            invalidEmails += ", ";
                        }
                        invalidEmails += email;
                    }
                }
            }
            return invalidEmails;
        }

        /// <summary>
        /// Joins with ", ", so passing the result back to SetAdhocEmails gives the same list, since
        /// each piece is trimmed after the split.
        /// </summary>
        public string GetAdhocEmails()
        {
            string adhocEmails = "";
            foreach(var email in AdhocEmails)
            {
                if (adhocEmails.Length > 0)
                {
                    adhocEmails += ", ";
                }
                adhocEmails += email;
            }
            return adhocEmails;
        }

        /// <summary>
        /// Converts the email to its table form and tags the row with Member.AccountNumber before
        /// saving.
        /// </summary>
        public void SaveDraft()
        {
            VideoEmailTable table = VideoEmail.ToTableModel();
            table.MemberId = Member.AccountNumber;
            Database.SaveVideoEmail(table);
        }

        public int GetDefaultVideoEmailId()
        {
            return Database.RetrieveDefaultVideoEmailDraftId();
        }

        /// <summary>
        /// Returns null when the setting is blank; otherwise it deserializes the JSON written by
        /// SetDefaultTemplate.
        /// </summary>
        public Template GetDefaultTemplate()
        {
            Template template = null;
            string defaultTemplate = Settings.DefaultTemplate;
            if(!string.IsNullOrWhiteSpace(defaultTemplate))
            {
                template = JsonConvert.DeserializeObject<Template>(defaultTemplate);
            }
            return template;
        }

        public void SetDefaultTemplate()
        {
            // A null SelectedTemplate is stored as the JSON text null, which GetDefaultTemplate
            // deserializes back to null.
            Settings.DefaultTemplate = JsonConvert.SerializeObject(SelectedTemplate);
        }

        public async Task<WebServiceError> SendVideoEmail()
        {
            IsLoading = true;

            // SelectedTemplate is read below without a null check, so sending relies on AllowSend
            // being true, which requires a template.
            var videosString = "";
            // Ticking "default template" saves the chosen template to settings as JSON at send
            // time, where GetDefaultTemplate can read it back.
            if (DefaultTemplate)
            {
                SetDefaultTemplate();
            }

            // Video ids are comma-joined with no spaces; ids 5 and 9 give "5,9".
            foreach (var video in SelectedVideos)
            {
                if (videosString.Length > 0)
                {
                    videosString += ",";
                }
                videosString += video.Id;
            }

            var groupsString = "";
            // Reads the email's collections directly; these are the same collections that
            // SelectedGroups and SelectedContacts expose.
            foreach (var group in videoEmail.RecipientGroups)
            {
                if (groupsString.Length > 0)
                {
                    groupsString += ",";
                }
                groupsString += group.GroupId;
            }

            var recipientsString = "";
            // When ad-hoc addresses are present, contacts are sent by email address alongside
            // them; otherwise contacts are sent by Id. The service has to tell the two apart.
            if (AdhocEmails.Count > 0)
            {
                foreach (var email in AdhocEmails)
                {
                    if (recipientsString.Length > 0)
                    {
                        recipientsString += ",";
                    }
                    recipientsString += email;
                }
                foreach (var recipient in videoEmail.Recipients)
                {
                    if (recipientsString.Length > 0)
                    {
                        recipientsString += ",";
                    }
                    recipientsString += recipient.Email;
                }
            }
            else
            {
                foreach (var recipient in videoEmail.Recipients)
                {
                    if (recipientsString.Length > 0)
                    {
                        recipientsString += ",";
                    }
                    recipientsString += recipient.Id;
                }
            }

            // Five template fields in a fixed order, comma-joined: outer frame, inner frame, top
            // banner, title, photo.
            var templateString = SelectedTemplate.OuterFrame + ",";
            templateString += SelectedTemplate.InnerFrame + ",";
            templateString += SelectedTemplate.TopBanner + ",";
            templateString += SelectedTemplate.Title + ",";
            templateString += SelectedTemplate.Photo;

            // SenderName is sent through its getter, so a blank sender name goes out as the
            // member's name; show_trial_banner is "0" when the banner is removed and "1"
            // otherwise.
            var postData = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>("videos", videosString),
                new KeyValuePair<string,string>("template", templateString),
                new KeyValuePair<string,string>("recipients", recipientsString),
                new KeyValuePair<string,string>("groups", groupsString),
                new KeyValuePair<string, string>("subject", Subject),
                new KeyValuePair<string, string>("message", Message),
                new KeyValuePair<string, string>("name", SenderName),
                new KeyValuePair<string, string>("show_trial_banner", RemoveFreeTrialBanner ? "0" : "1"),
            };

            // Optional sender fields are left out entirely when blank, not sent empty.
            if (!string.IsNullOrWhiteSpace(SenderBusiness))
            {
                postData.Add(new KeyValuePair<string, string>("company", SenderBusiness));
            }

            if (!string.IsNullOrWhiteSpace(SenderPhone))
            {
                postData.Add(new KeyValuePair<string, string>("phone_number", SenderPhone));
            }

            if (!string.IsNullOrWhiteSpace(SenderEmail))
            {
                postData.Add(new KeyValuePair<string, string>("email_address", SenderEmail));
            }

            if (!string.IsNullOrWhiteSpace(SenderWebsite))
            {
                postData.Add(new KeyValuePair<string, string>("website", SenderWebsite));
            }

            // The service's result is returned as is, so the caller decides what counts as
            // failure.
            var error = await Post<WebServiceError>(GetMemberSendEmail(), postData.ToArray(), "SendVideoEmail");

            IsLoading = false;

            return error;
        }

        /// <summary>
        /// Async void, so callers cannot await it; the outcome shows only through the video's
        /// state.
        /// </summary>
        public async void UploadVideo(SelectedVideo video)
        {
            string localPath = video?.Path;
            try
            {
                AnalyticsHelper.JustLog("VideoUploadBegin", new Dictionary<string, string>(){
                    { "Path", video.Path },
                    { "Display name", video.DisplayName }
                });
                List<KeyValuePair<string, string>> post_params = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("name", video.DisplayName)
                };
                // The upload keeps the local file name, and its content type comes from the
                // extension.
                string filename = System.IO.Path.GetFileName(video.Path);
                string contentType = getFileContentType(video.Path);
                // The using declaration disposes the stream when the try block ends, which is
                // before the finally block deletes the file.
                using var fileInputStream = File.OpenRead(video.Path);
                // Files over 519045120 bytes are marked too large and never posted.
                bool videoLengthValid = ((new System.IO.FileInfo(video.Path)).Length <= Constants.Video.MaxVideoSize);
                AnalyticsHelper.Track("VideoUploadSize", new Dictionary<string, string>(){
                    { "Length", fileInputStream.Length.ToString() },
                    { "Valid", videoLengthValid.ToString() }
                });
                if (videoLengthValid)
                {
                    // On success the video takes the server's id, thumbnail and location, is
                    // marked UPLOADED and is cached in the database.
                    var uploadResponse = await this.PostFile<UserVideo>(GetVideoUploadUrl(), filename, fileInputStream, contentType, post_params.ToArray(), "UploadVideo");
                    if (!uploadResponse.IsError)
                    {
                        video.Id = uploadResponse.VideoId;
                        video.SetVideoState(VideoState.UPLOADED);
                        video.ThumbnailUrl = uploadResponse.Thumbnail;
                        video.Path = uploadResponse.FileLocation;
                        Database.InsertUserVideo(uploadResponse);
                    }
                    else
                    {
                        AnalyticsHelper.JustLog("VideoUploadError", new Dictionary<string, string>(){
                            { "Message", uploadResponse.Message },
                        });
                        video.SetVideoState(VideoState.ERROR);
                    }
                }
                else
                {
                    // VideoTooLarge is set as well as ERROR, so this case can be told apart from a
                    // failed upload.
                    video.VideoTooLarge = true;
                    video.SetVideoState(VideoState.ERROR);
                }
            }
            catch (Exception e)
            {
                // Any exception thrown while opening, measuring or posting the file ends in the
                // ERROR state instead of escaping.
                AnalyticsHelper.Report("VideoUploadException", e, new Dictionary<string, string>(){
                    { "Path", video.Path },
                    { "Display name", video.DisplayName }
                });
                video.SetVideoState(VideoState.ERROR);
            }
            finally
            {
                // Cleanup errors are reported, not thrown, because an exception leaving an async
                // void method cannot be caught by the caller.
                try
                {
                    if (video.IsUploaded())
                    {
                        // The local file and its thumbnail are only deleted after a successful
                        // upload. localPath was captured before video.Path was replaced with the
                        // server location.
                        File.Delete(localPath);
                        File.Delete(getThumbnailPath(localPath));
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report("VideoUploadCleanupFailed", e);
                }
            }
        }

        /// <summary>
        /// For "/tmp/clip.mov" this gives clip.png in the Documents folder, whatever folder the
        /// video was in.
        /// </summary>
        private string getThumbnailPath(string videoPath)
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // The thumbnail is taken to be a .png with the video's base name in the Documents
            // folder.
            string filename = System.IO.Path.GetFileNameWithoutExtension(videoPath) + ".png";
            return Path.Combine(folder, filename);
        }

        /// <summary>
        /// The extension is lowercased first, so "A.MOV" maps to video/quicktime; a path with no
        /// extension gives "".
        /// </summary>
        private string getFileContentType(string path)
        {
            string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
            string contentType = "";
            // Any other extension gets an empty content type.
            if (".mp4".Equals(extension) || ".mp4v".Equals(extension))
            {
                contentType = "video/mp4";
            }
            else if (".mov".Equals(extension))
            {
                contentType = "video/quicktime";
            }
            return contentType;
        }

        /// <summary>
        /// Every condition must hold for AllowSend: a non-blank subject and message, a template, at
        /// least one video with all videos uploaded, and at least one recipient from ad-hoc
        /// addresses, contacts or groups. For example, everything set but no recipients gives
        /// false.
        /// </summary>
        public void ValidateForSend()
        {
            bool subjectOk = !string.IsNullOrWhiteSpace(Subject);
            bool messageOK = !string.IsNullOrWhiteSpace(Message);
            bool templateOK = SelectedTemplate != null;
            // Needs at least one video, and every video has to be uploaded.
            bool videoOk = SelectedVideos.Count > 0;
            // An empty list stays false; otherwise one video not yet uploaded makes videoOk false
            // for the whole list.
            foreach (SelectedVideo video in SelectedVideos)
            {
                videoOk = videoOk && video.IsUploaded();
            }
            // Any one recipient source is enough; VideoEmail's Recipients and RecipientGroups must
            // be non-null here.
            bool recipientOk = (AdhocEmails.Count > 0 || VideoEmail.Recipients.Count > 0 || VideoEmail.RecipientGroups.Count > 0);
            AllowSend = (subjectOk && messageOK && templateOK && videoOk && recipientOk);
        }
    }
}
