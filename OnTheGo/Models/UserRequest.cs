/*
 * Serializes a user profile or password update into a JSON string for a web service request. The
 * id is always sent, and the other fields are sent only when they carry text.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using SQLite;
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Models;
using BribeRa.Mobile.WebServices.Json;
using System;

namespace OnTheGo.Models
{
    public class UserRequest : IJsonWebServiceContent
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public string ToJsonContent()
        {
            JObject json = new JObject();
            json.Add("id", Id);

            if (!string.IsNullOrWhiteSpace(Name))
            {
                json.Add("name", Name);
            }
            if (!string.IsNullOrWhiteSpace(Email))
            {
                json.Add("email", Email);
            }
            // Unlike the other fields, a phone that is blank but not null is still sent, as an
            // explicit JSON null. For example, "  " gives "phone": null, while a null Phone leaves
            // the key out.
            if (Phone != null)
            {
                json.Add("phone", Phone.Trim().Length == 0 ? null : Phone);
            }
            if (!string.IsNullOrWhiteSpace(OldPassword))
            {
                json.Add("oldPassword", OldPassword);
            }
            if (!string.IsNullOrWhiteSpace(NewPassword))
            {
                // The new password goes out under the key password, not newPassword.
                json.Add("password", NewPassword);
            }
            return json.ToString();
        }

    }


}
