namespace OnTheGo.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SQLite;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using BribeRa.Mobile.WebServices.Models;

    /// <summary>
    /// Base class that represents the observable changes of this data model class to subscribers who subscribe to the INPC.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ObservableBaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes this object out to a JSON string.
        /// </summary>
        /// <returns>This object out to a JSON string.</returns>
        public string ToJSON() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// Writes this object out to a JSON token.
        /// </summary>
        /// <returns>This object out to a JSON token.</returns>
        public JToken ToJToken() => JToken.FromObject(this);

        /// <summary>
        /// Gets the member.
        /// </summary>
        /// <value>The member.</value>
        [Ignore]
        [JsonIgnore]
        public Member Member
        {
            // Read through to App.Member on every access, so it always reflects the current
            // signed-in member; the attributes keep it out of SQLite columns and JSON output.
            get => App.Member;
            private set
            {
            }
        }

        /// <summary>
        /// Actions to perform when the value of a property of a subclass is updated.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Without subscribers the null-conditional makes this a no-op. Called from a setter
            // with no argument, the caller's property name is filled in.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
