/*
 * Holds the models behind composing a video email. These are an in-memory form with observable
 * recipient, group and video collections, a display view of a saved draft, and the SQLite row that
 * persists drafts. ToTableModel flattens the form into that row: it stores template ids directly
 * and the chosen videos as a JSON array of id, type and order. VideoEmailDraft formats its
 * subject, date and name through localized format strings, and SelectedVideoId sorts by Order.
 */
using Com.BribeRa.Mobile.Core.Date;
using Newtonsoft.Json;
using OnTheGo.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OnTheGo.Models
{
    public class VideoEmail
    {
        public Template Template;

        public string SenderName { get; set; }
        public string SenderBusiness { get; set; }
        public string SenderPhone { get; set; }
        public string SenderEmail { get; set; }
        public string SenderWebsite { get; set; }

        public string Name { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }

        public bool DefaultDraft { get; set; }

        public bool RemoveFreeTrialBanner { get; set; }

        /// <summary>
        /// The collections start empty, so items can be added without null checks.
        /// </summary>
        public ObservableCollection<Recipient> Recipients { get; set; } = new ObservableCollection<Recipient>();
        public ObservableCollection<RecipientsGroup> RecipientGroups { get; set; } = new ObservableCollection<RecipientsGroup>();
        public TrulyObservableCollection<SelectedVideo> Videos { get; set; } = new TrulyObservableCollection<SelectedVideo>();

        /// <summary>
        /// Builds a new row stamped with the current UTC time, so each call gives a fresh
        /// creation date. Without a template the template ids become -1 and the category an empty
        /// string; VideoEmailTable.HasTemplate relies on that -1.
        /// </summary>
        public VideoEmailTable ToTableModel()
        {
            VideoEmailTable model = new VideoEmailTable();
            model.DateCreated = DateTime.UtcNow;
            model.Name = Name;
            model.Subject = Subject;
            model.Message = Message;
            model.CategoryId = Template != null ? Template.CategoryId : -1;
            model.SubCategoryId = Template != null ? Template.SubCategoryId : -1;
            model.TemplateId = Template != null ? Template.TemplateId : -1;
            model.TemplateCategory = Template != null ? Template.CategoryName : "";
            model.DefaultVideoEmailDraft = DefaultDraft;
            model.RemoveFreeTrialBanner = RemoveFreeTrialBanner; 

            model.SenderName = SenderName;
            model.SenderBusiness = SenderBusiness;
            model.SenderPhone = SenderPhone;
            model.SenderEmail = SenderEmail;
            model.SenderWebsite = SenderWebsite;

            // Only id, type and order are kept for each video. For example, Id 7 with Order 2
            // becomes an object holding Id 7, Order 2 and VideoType written as the enum member's
            // name, because of the converter on SelectedVideoId.
            List<SelectedVideoId> selected = new List<SelectedVideoId>();
            // Videos are read in collection order, and their Order values are copied as they are,
            // not renumbered.
            foreach (SelectedVideo selectedVideo in Videos)
            {
                selected.Add(new SelectedVideoId { Id = selectedVideo.Id, VideoType = selectedVideo.VideoType, Order = selectedVideo.Order });
            }

            model.SelectedVideoIds = JsonConvert.SerializeObject(selected);

            return model;
        }

    }

    public class VideoEmailDraft
    {
        /// <summary>
        /// Holds the raw subject. The public getter wraps it in the localized format, so reading
        /// Subject back does not return the exact text that was set.
        /// </summary>
        private string subject;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Subject {
            get
            {
                // If no subject was set, the null argument is rendered by string.Format as empty
                // text.
                return string.Format(AppResources.SubjectLoad, subject);
            }

            set
            {
                subject = value;
            }
        }
        public DateTime DateCreated { get; set; }
        public string DisplayDate
        {
            get
            {
                // DateCreated is converted to local time before formatting, and ToLocalTime treats
                // a value of unspecified kind as UTC.
                return string.Format(AppResources.Created, DateUtil.FormatDateTime(DateCreated.ToLocalTime(), AppResources.Culture));
            }
        }
        public string TemplateThumbnail { get; set; }
        public bool Default { get; set; }

        public string DisplayName
        {
            get
            {
                // Default drafts get the localized default label appended after a single space.
                if (Default)
                {
                    return string.Format(AppResources.DraftLoad, Name) + " " + AppResources.DefaultName;
                }
                return string.Format(AppResources.DraftLoad, Name);
            }
        }

        /// <summary>
        /// Here a template counts as present when there is thumbnail text, unlike
        /// VideoEmailTable.HasTemplate, which checks for the -1 category id.
        /// </summary>
        public bool HasTemplate()
        {
            return !string.IsNullOrWhiteSpace(TemplateThumbnail);
        }

    }

    /// <summary>
    /// One row per saved draft, keyed by an auto-increment _id. Some property names differ from
    /// their columns: CategoryId maps to TemplateCategoryId and GroupIds to GroupContactIds. Raw
    /// SQL queries must use the column names.
    /// </summary>
    [Table("VideoEmail")]
    public class VideoEmailTable
    {
        [Column("_id"), PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Column("MemberId")]
        public string MemberId { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("Subject")]
        public string Subject { get; set; }

        [Column("Message")]
        public string Message { get; set; }

        [Column("DateCreated")]
        public DateTime DateCreated { get; set; }




        [Column("TemplateCategoryId")]
        public int CategoryId { get; set; }

        [Column("TemplateSubCategoryId")]
        public int SubCategoryId { get; set; }

        [Column("TemplateId")]
        public int TemplateId { get; set; }

        [Column("TemplateCategory")]
        public string TemplateCategory { get; set; }


        [Column("ContactIds")]
        public string ContactIds { get; set; }

        [Column("GroupContactIds")]
        public string GroupIds { get; set; }

        /// <summary>
        /// Holds the JSON array written by ToTableModel. It has to be deserialized into
        /// SelectedVideoId items before use.
        /// </summary>
        [Column("SelectedVideoIds")]
        public string SelectedVideoIds { get; set; }


        [Column("DefaultVideoEmailDraft")]
        public bool DefaultVideoEmailDraft { get; set; }

        [Column("RemoveFreeTrialBanner")]
        public bool RemoveFreeTrialBanner { get; set; }


        [Column("SenderName")]
        public string SenderName { get; set; }

        [Column("SenderBusiness")]
        public string SenderBusiness { get; set; }

        [Column("SenderPhone")]
        public string SenderPhone { get; set; }

        [Column("SenderEmail")]
        public string SenderEmail { get; set; }

        [Column("SenderWebsite")]
        public string SenderWebsite { get; set; }


        public bool HasTemplate()
        {
            // Only CategoryId is checked, which is enough because ToTableModel writes -1 to all
            // three template ids together when there is no template.
            return CategoryId != -1;
        }
    }

    /// <summary>
    /// Base type holding just the id. SelectedVideoId adds the video type and the order.
    /// </summary>
    public class SelectedId
    {
        public int Id { get; set; }

    }

    public class SelectedVideoId : SelectedId, IComparable
    {
        /// <summary>
        /// Serialized as the enum member's name rather than its number, so renaming a member
        /// changes how JSON already stored in SelectedVideoIds reads back.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public VideoType VideoType { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Sorts by Order, lowest first. A null argument sorts first because this instance compares
        /// greater, and an argument that is not a SelectedVideoId throws InvalidCastException at
        /// the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            SelectedVideoId selectedVideo = (SelectedVideoId)obj;
            return Order.CompareTo(selectedVideo.Order);
        }
    }

}
