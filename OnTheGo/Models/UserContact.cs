/*
 * `UserContact` is a contact with a name, an optional email and an optional phone, built through
 * chained constructors. It can be selected in the UI, and `PropertyChanged` fires only on a real
 * change. When serialized, `IsSelected` is left out, as are a null email and a null phone.
 */
using Newtonsoft.Json;
using BribeRa.Mobile.Helpers.Models;

namespace OnTheGo.Models
{
    public class UserContact : ObservableBaseModel
    {
        public UserContact()
        { }

        public UserContact(string name, string email) : this()
        {
            Name = name;
            Email = email;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which chains to the empty one, so the name and
        /// email are set before the phone.
        /// </summary>
        public UserContact(string name, string email, string phone) : this(name, email)
        {
            Phone = phone;
        }

        bool isSelected;
        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if(isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A null email is left out of the serialized JSON instead of being written as null;
        /// `Phone` below works the same way.
        /// </summary>
        [JsonProperty("email_address", NullValueHandling =NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("phone", NullValueHandling = NullValueHandling.Ignore)]
        public string Phone { get; set; }
    }
}
