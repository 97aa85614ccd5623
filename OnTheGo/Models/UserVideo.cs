/*
 * Maps a user's video both to a SQLite row and to the web service's JSON shape, and supplies it to
 * video list cells through the IVideoCellItem getters. The auto-increment SqlId and the MemberId
 * exist only locally and are excluded from JSON, while VideoId carries the server's id. Sorting
 * compares creation times.
 */
using Com.BribeRa.Mobile.Core.Date;
using Newtonsoft.Json;
using OnTheGo.Resources;
using SQLite;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BribeRa.Mobile.WebServices.Json;
using DateTimeConverter = BribeRa.Mobile.WebServices.Json.DateTimeConverter;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    [Table("UserVideo")]
    public class UserVideo : WebServiceError, IVideoCellItem, IComparable
    {
        /// <summary>
        /// Local row key only. GetId returns VideoId, not this value.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_id"),JsonIgnore]
        public int SqlId { get; set; }

        [Column("MemberId"),JsonIgnore]
        public string MemberId { get; set; }

        [JsonProperty("id")]
        [Column("VideoId")]
        public int VideoId { get; set; }

        [JsonProperty("file_name")]
        [Column("FileName")]
        public string FileName { get; set; }

        [JsonProperty("file_location")]
        [Column("FileLocation")]
        public string FileLocation { get; set; }

        [JsonProperty("name")]
        [Column("Title")]
        public string Title { get; set; }

        /// <summary>
        /// Parsed by the web service library's converter. GetDateCreated calls ToLocalTime, which
        /// treats a value of unspecified kind as UTC.
        /// </summary>
        [JsonProperty("created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        [Column("DateCreated")]
        public DateTime Created { get; set; }

        [JsonProperty("duration")]
        [Column("Duration")]
        public int Duration { get; set; }

        [JsonProperty("thumbnail")]
        [Column("Thumbnail")]
        public string Thumbnail { get; set; }


        public int GetId()
        {
            return VideoId;
        }

        public string GetTitle()
        {
            return Title;
        }

        public string GetDateCreated()
        {
            return DateUtil.FormatDateTime(Created.ToLocalTime(), AppResources.Culture);
        }

        public string GetThumbnailUrl()
        {
            return Thumbnail;
        }

        public string GetUrl()
        {
            return FileLocation;
        }

        /// <summary>
        /// Both answers are fixed: every user video can be deleted, and none is reported as
        /// landscape.
        /// </summary>
        public bool CanDelete()
        {
            return true;
        }

        public bool IsLandscape()
        {
            return false;
        }

        /// <summary>
        /// Orders by creation time, earliest first. A null argument sorts first because this
        /// instance compares greater, and any argument that is not a UserVideo throws
        /// InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            UserVideo video = (UserVideo)obj;
            return this.Created.CompareTo(video.Created);
        }
    }
}
