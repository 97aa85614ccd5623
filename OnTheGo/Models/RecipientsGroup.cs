/*
 * `RecipientsGroup` is an observable list of recipients with a group id, a name and a selection
 * flag, used in memory for display and filtering. `RecipientsGroupJson` is the shape read from
 * JSON and stored in the `RecipientGroup` table; its contacts list is not stored there. In-memory
 * groups sort selected-first and then by name, and equality uses `GroupId` only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using BribeRa.Mobile.Helpers.Models;

namespace OnTheGo.Models
{
    public class RecipientsGroup : ObservableCollection<Recipient>, IComparable
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Returns a new list on each read, so changes to that list do not reach the group.
        /// </summary>
        public List<Recipient> Contacts { get { return new List<Recipient>(Items); } }

        public RecipientsGroup()
        { }

        /// <summary>
        /// Shallow copy: the clone holds the same `Recipient` instances, so selecting a contact in
        /// the clone also selects it in the original.
        /// </summary>
        public RecipientsGroup Clone()
        {
            RecipientsGroup clone = new RecipientsGroup
            {
                GroupId = GroupId,
                GroupName = GroupName,
                IsSelected = IsSelected
            };
            foreach (var i in Items)
                clone.Add(i);

            return clone;
        }

        /// <summary>
        /// Keeps only recipients whose lowercased name or email contains `filter`. `filter` itself
        /// is not lowercased, so callers pass it in lower case. Dropped recipients are gone from
        /// this instance; filter a `Clone` to keep the full group.
        /// </summary>
        public void Filter(string filter)
        {
            var list = new List<Recipient>(Items.Where(contact => contact.Name.ToLower().Contains(filter) || contact.Email.ToLower().Contains(filter)).ToList());

            // Changes go through the protected `Items` list, which bypasses `ObservableCollection`
            // notifications, so no `CollectionChanged` is raised for this filtering.
            Items.Clear();
            foreach (var i in list)
                Items.Add(i);
        }

        /// <summary>
        /// Selected groups come first, then groups are ordered by `GroupName`.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            RecipientsGroup test = (RecipientsGroup)obj;
            int compare = test.IsSelected.CompareTo(this.IsSelected);
            if (compare == 0)
            {
                compare = GroupName.CompareTo(test.GroupName);
            }
            return compare;
        }

        public override bool Equals(object obj)
        {
            RecipientsGroup input = obj as RecipientsGroup;
            return input.GroupId == GroupId && input.GroupId == GroupId;
        }

        /// <summary>
        /// Matches `Equals`, which compares `GroupId` only. For example, `GroupId` 5 gives 96.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return 13 * 7 + this.GroupId.GetHashCode();
            }
        }
    }

    [Table("RecipientGroup")]
    public class RecipientsGroupJson
    {
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int SqlId { get; set; }

        [JsonIgnore]
        [Column("MemberId")]
        public string MemberId { get; set; }

        [JsonProperty("id")]
        [Column("GroupId")]
        public int GroupId { get; set; }

        [JsonProperty("name")]
        [Column("Name")]
        public string GroupName { get; set; }

        [JsonProperty("contacts")]
        [Ignore]
        public List<Recipient> Items { get; set; }
    }
}
