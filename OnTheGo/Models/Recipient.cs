/*
 * `Recipient` is a contact that belongs to a recipient group, read from JSON and stored per member
 * in the `RecipientContact` table. Its selection and visibility flags exist only in memory and
 * notify bound views when they change. Sorting places selected contacts first, and equality
 * depends on both the contact id and the group id.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace OnTheGo.Models
{
    [Table("RecipientContact")]
    public class Recipient : ObservableBaseModel, IComparable
    {
        [JsonIgnore]
        [Column("MemberId")]
        public string MemberId { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("user_id")]
        [Column("UserId")]
        public int UserId { get; set; }

        [JsonProperty("name")]
        [Column("Name")]
        public string Name { get; set; }

        [JsonProperty("email_address")]
        [Column("EmailAddress")]
        public string Email { get; set; }

        [JsonProperty("group_id")]
        [Column("GroupId")]
        public int GroupId { get; set; }

        [JsonIgnore]
        bool isSelected;
        [JsonIgnore]
        [Ignore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        [JsonIgnore]
        bool isVisable;
        [JsonIgnore]
        [Ignore]
        public bool IsVisable
        {
            get { return isVisable; }
            set
            {
                if (this.isVisable != value)
                {
                    this.isVisable = value;
                    OnPropertyChanged("IsVisable");
                }
            }
        }

        /// <summary>
        /// Selected recipients come first: when this item is selected and `test` is not,
        /// false.CompareTo(true) gives -1. Ties are broken by `Name`.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            Recipient test = (Recipient)obj;
            int compare = test.IsSelected.CompareTo(this.IsSelected);
            if (compare == 0)
            {
                compare = Name.CompareTo(test.Name);
            }
            return compare;
        }

        /// <summary>
        /// Matches on `Id` and `GroupId`, so the same contact listed in two groups counts as two
        /// different recipients.
        /// </summary>
        public override bool Equals(object obj)
        {
            Recipient input = obj as Recipient;
            return input.Id == Id && input.GroupId == GroupId;
        }

        /// <summary>
        /// Built from both fields that `Equals` uses. For example, `Id` 2 and `GroupId` 3 give (91
        /// + 2) * 7 + 3 = 654.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (13 * 7 + this.Id.GetHashCode()) * 7 + this.GroupId.GetHashCode();
            }
        }
    }
}
