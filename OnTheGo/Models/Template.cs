/*
 * `Template` describes a card or frame template read from JSON and stored per member in the SQLite
 * `Template` table. It holds the category and subcategory ids and the image parts that make up the
 * template: thumbnail, photo, inner and outer frames, top banner and background. A template counts
 * as the user's own when its subcategory id equals the custom-templates constant. For those
 * templates, the background image is used as the thumbnail. Templates sort by title.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace OnTheGo.Models
{
    [Table("Template")]
    public class Template : IComparable
    {
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int SqlId { get; set; }

        [JsonIgnore]
        [Column("MemberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// Copied from the JSON field `category_id`; `CategoryName` below is JSON-only and is not
        /// kept in the table.
        /// </summary>
        [JsonProperty("category_id")]
        [Column("CategoryId")]
        public int CategoryId { get; set; }

        [JsonProperty("subcategory_id")]
        [Column("SubCategoryId")]
        public int SubCategoryId { get; set; }

        [JsonProperty("id")]
        [Column("TemplateId")]
        public int TemplateId { get; set; }

        [JsonProperty("title")]
        [Column("Title")]
        public string Title { get; set; }

        [JsonProperty("thumbnail")]
        [Column("Thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("photo")]
        [Column("Photo")]
        public string Photo { get; set; }

        [JsonProperty("outer_frame")]
        [Column("OuterFrame")]
        public string OuterFrame { get; set; }

        [JsonProperty("inner_frame")]
        [Column("InnerFrame")]
        public string InnerFrame { get; set; }

        [JsonProperty("banner")]
        [Column("TopBanner")]
        public string TopBanner { get; set; }

        [JsonProperty("background")]
        [Column("Background")]
        public string Background { get; set; }

        /// <summary>
        /// Mapped from `is_default` and stored in a column named `Default`.
        /// </summary>
        [JsonProperty("is_default")]
        [Column("Default")]
        public bool Default { get; set; }

        [JsonProperty("category_name")]
        [Ignore]
        public string CategoryName { get; set; }

        public Template()
        { }

        /// <summary>
        /// Whether the template is custom depends only on `SubCategoryId`, not on `CategoryId`.
        /// </summary>
        public bool IsUserTemplate()
        {
            return SubCategoryId == Constants.TemplateId.CustomTemplatesSubCategoryId;
        }

        /// <summary>
        /// User templates have their `Background` returned in place of `Thumbnail`. For example, a
        /// template in the custom subcategory shows its background image as its thumbnail.
        /// </summary>
        public string GetThumbnailUrl()
        {
            return IsUserTemplate() ? Background : Thumbnail;
        }

        /// <summary>
        /// A null argument sorts before this template, and a non-`Template` argument fails the
        /// cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            Template test = (Template)obj;
            return Title.CompareTo(test.Title);
        }
    }
}
