/*
 * `FusionProVideo` is a video record read from JSON and stored per member in SQLite, and it also
 * serves as a video cell item. The nested `Category` cannot be stored as an object, so
 * `CategoryName` flattens it into a single text column and rebuilds it on load. `Category` is a
 * plain JSON shape with an id, a name and a short name.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace OnTheGo.Models
{
    [Table("FusionProVideo")]
    public class FusionProVideo : IVideoCellItem, IComparable
    {
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int SqlId { get; set; }

        [JsonIgnore]
        [Column("MemberId")]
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
        /// Not stored itself; it reaches the database only through the `CategoryName` column below.
        /// </summary>
        [JsonProperty("category")]
        [Ignore]
        public Category Category { get; set; }

        [JsonProperty("thumbnail")]
        [Column("Thumbnail")]
        public string Thumbnail { get; set; }

        [Column("Category")]
        public string CategoryName
        {
            // A video without a category is saved as "(No Category)". When that row is loaded, the
            // setter turns it into a `Category` whose `Name` is "(No Category)", not back into
            // null.
            get { return Category != null ? Category.Name : "(No Category)"; }
            // The rebuilt `Category` carries only `Name`; its `Id` and `ShortName` stay at their
            // defaults after a database load.
            set { Category = new Category { Name = value }; }
        }

        public FusionProVideo() { }

        /// <summary>
        /// Copies `VideoId`, `FileName`, `Title` and `Category` only. `FileLocation`, `Thumbnail`,
        /// `MemberId` and `SqlId` keep their defaults, and the copy shares the same `Category`
        /// instance.
        /// </summary>
        public FusionProVideo (FusionProVideo arg)
        {
            VideoId = arg.VideoId;
            FileName = arg.FileName;
            Title = arg.Title;
            Category = arg.Category;
        }

        public int GetId()
        {
            return VideoId;
        }

        public string GetTitle()
        {
            return Title;
        }

        /// <summary>
        /// These videos report no creation date, cannot be deleted and are always shown as
        /// landscape.
        /// </summary>
        public string GetDateCreated()
        {
            return null;
        }

        public string GetThumbnailUrl()
        {
            return Thumbnail;
        }

        public string GetUrl()
        {
            return FileLocation;
        }

        public bool CanDelete()
        {
            return false;
        }

        public bool IsLandscape()
        {
            return true;
        }

        /// <summary>
        /// Sorts by `Title`. A null argument sorts before this item, and an argument of any other
        /// type fails the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            FusionProVideo test = (FusionProVideo)obj;
            return Title.CompareTo(test.Title);
        }
    }

    public class Category
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("ShortName")]
        public string ShortName { get; set; }
    }
}
