using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BribeRa.Mobile.Helpers.Behaviors
{
    /// <summary>
    /// Keeps IsValid up to date with the entry's text: true only for an address of the form
    /// local@domain.tld. An empty text is not valid.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        private static readonly Regex EmailRegex = new Regex(
            @"^[A-Za-z0-9.!#$%&'*+/=?^_`{|}~-]+@[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)*\.[A-Za-z]{2,}$",
            RegexOptions.CultureInvariant);

        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            Validate(bindable.Text);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The entry's text, not e.NewTextValue: another behavior may have changed it since.
            Validate(((Entry)sender).Text);
        }

        private void Validate(string text)
        {
            IsValid = text != null && EmailRegex.IsMatch(text);
        }
    }
}
