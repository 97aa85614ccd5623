/*
 * A member as the service's JSON describes it, with its account nested inside; each JsonProperty
 * maps a snake_case key to a property. Both type checks compare Type while ignoring case.
 */
using System;
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
    public class Member : WebServiceError
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("account_number")]
        public string AccountNumber { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email_address")]
        public string Email { get; set; }

        [JsonProperty("phone_number")]
        public string Phone { get; set; }

        [JsonProperty("profile_image_url")]
        public string ProfileImageUrl { get; set; }

        /// <summary>
        /// "affiliate" or "customer".
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("account")]
        public MemberAccount Account { get; set; }

        public bool IsAffiliate()
        {
            // "AFFILIATE" matches as well. A null Type, or any other value, makes both checks
            // false without throwing.
            return string.Equals(Type, "affiliate", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsCustomer()
        {
            return string.Equals(Type, "customer", StringComparison.OrdinalIgnoreCase);
        }
    }
}
