/*
 * Models for template categories. `TemplateCategory` is an observable group of subcategories for
 * display; it derives a one-letter `Key` from its name and takes its text color from the current
 * theme. `TemplateCategoryJson` is the category shape read from JSON and stored in SQLite without
 * its subcategory list. It sorts the my-templates category ahead of all others and the rest by
 * name. Each `TemplateSubCategory` is stored in its own table under an auto-increment row id that
 * is separate from its server `SubCategoryId`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Com.BribeRa.OnTheGo.Theme;
using Newtonsoft.Json;
using OnTheGo.Constants;
using SQLite;
using Xamarin.Forms;

namespace OnTheGo.Models
{
    public class TemplateCategory : ObservableCollection<TemplateSubCategory>
    {
        string name;
        public string Key { get; set; }

        [JsonProperty("CatID")]
        public int CategoryId { get; set; }

        [JsonProperty("Cat")]
        public string Name
        {
            get { return name; }
            // `Key` changes only for a non-empty name, such as "Birthday" giving "B". Setting null
            // or "" leaves the previous `Key` in place.
            set
            {
                name = value;
                if (!string.IsNullOrEmpty(name))
                    Key = name.Substring(0, 1);
            }
        }

        /// <summary>
        /// Read from the theme on every get, so it follows the theme active at that moment.
        /// </summary>
        public Color TextColor
        {
            get { return ThemeHelper.Theme.PageTextColor; }
        }
    }

    [Table("TemplateCategory")]
    public class TemplateCategoryJson : IComparable
    {
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int SqlId { get; set; }

        [JsonIgnore]
        [Column("MemberId")]
        public string MemberId { get; set; }

        [JsonProperty("id")]
        [Column("CategoryId")]
        public int CategoryId { get; set; }

        [JsonProperty("name")]
        [Column("CategoryName")]
        public string Name { get; set; }

        /// <summary>
        /// Subcategories arrive in the JSON but are not stored with the category row; they have
        /// their own table.
        /// </summary>
        [JsonProperty("subcategories")]
        [Ignore]
        public List<TemplateSubCategory> Items { get; set; }

        /// <summary>
        /// Sorts by Name, but the category with CategoryId -10000 comes before every other one.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            TemplateCategoryJson test = (TemplateCategoryJson)obj;
            if (test.CategoryId == TemplateId.MyTemplatesCategoryId)
                return 1;
            if (CategoryId == TemplateId.MyTemplatesCategoryId)
                return -1;

            return Name.CompareTo(test.Name);
        }
    }

    [Table("TemplateSubCategory")]
    public class TemplateSubCategory : IComparable
    {
        /// <summary>
        /// Auto-increment database row id, unrelated to the server's `SubCategoryId`.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }

        [JsonIgnore]
        [Column("MemberId")]
        public string MemberId { get; set; }

        [JsonProperty("category_id")]
        [Column("CategoryId")]
        public int CategoryId { get; set; }

        /// <summary>
        /// Ignored in JSON, so it is empty after parsing until the code assigns it before saving.
        /// </summary>
        [JsonIgnore]
        [Column("CategoryName")]
        public string CategoryName { get; set; }

        [JsonProperty("id")]
        [Column("SubCategoryId")]
        public int SubCategoryId { get; set; }

        [JsonProperty("name")]
        [Column("SubCategoryName")]
        public string Name { get; set; }

        /// <summary>
        /// Sorts by `Name`; a null argument sorts before this item.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            TemplateSubCategory test = (TemplateSubCategory)obj;
            return Name.CompareTo(test.Name);
        }
    }
}
