/*
 * The behavior listens to TextChanged from attachment until detaching, and compares each new text
 * with the length given at construction. Setting Text to a shorter value raises TextChanged again,
 * and that second pass finds nothing to cut.
 */
using Xamarin.Forms;

namespace BribeRa.Mobile.Helpers.Behaviors
{
    /// <summary>
    /// Cuts the entry's text to the given length whenever it grows longer.
    /// </summary>
    public class MaxLengthBehavior : Behavior<Entry>
    {
        private readonly int maxLength;

        public MaxLengthBehavior(int maxLength)
        {
            this.maxLength = maxLength;
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;
            // For example, with maxLength 3, typing "abcd" leaves "abc". With maxLength 0, any
            // text becomes "".
            if (text != null && text.Length > maxLength)
            {
                ((Entry)sender).Text = text.Substring(0, maxLength);
            }
        }
    }
}
