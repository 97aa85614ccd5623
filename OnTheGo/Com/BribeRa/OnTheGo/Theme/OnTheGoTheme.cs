using Com.BribeRa.Mobile.Theme.Models;
using Xamarin.Forms;

namespace Com.BribeRa.OnTheGo.Theme
{
    /// <summary>
    /// App theme; the colour, padding and font values here feed BaseTheme's style setup when
    /// ThemeHelper calls InitializeTheme.
    /// </summary>
    public class OnTheGoTheme : BaseTheme
    {
        public OnTheGoTheme()
        {
        }

        /// <summary>
        /// The page's text color, typically used for list-item headers and control labels
        /// </summary>
        public override Color PrimaryColor => Color.FromHex("#353B4A");

        /// <summary>
        /// Darker version of the page's text color, typically used for page titles
        /// </summary>
        public override Color PrimaryColorDark => Color.FromHex("#2A2F3B");

        /// <summary>
        /// The page's accent color, typically used for links, headers, and buttons
        /// </summary>
        public override Color AccentColor => Color.FromHex("#389DC6");

        /// <summary>
        /// The page's background color
        /// </summary>
        public override Color PageBackgroundColor => Color.FromHex("#ECF0F1");

        /// <summary>
        /// The page's header text color, typically used for page titles
        /// </summary>
        public override Color HeaderTextColor => Color.FromHex("#737373");

        /// <summary>
        /// The page's body text color
        /// </summary>
        public override Color PageTextColor => Color.FromHex("#737373");

        /// <summary>
        /// The button's text color
        /// </summary>
        public override Color ButtonTextColor => Color.White;

        /// <summary>
        /// The text color used within ListView headers
        /// </summary>
        public override Color ListGroupHeaderTextColor => this.PrimaryColor;

        /// <summary>
        /// The margin between the controls within a visible control container
        /// </summary>
        public override int InnerPadding => 16;

        /// <summary>
        /// The margin between a visible control container's border and controls it contains
        /// </summary>
        public override int OuterPadding => 16;


        /// <summary>
        /// Start and end of the login gradient; they match PrimaryColor and AccentColor, so keep
        /// them in step if either changes.
        /// </summary>
        public override Color LoginGradientStart => Color.FromHex("#353B4A");

        public override Color LoginGradientEnd => Color.FromHex("#389DC6");
        /// <summary>
        /// Entry text and its label share one size, two points below the general FontSize.
        /// </summary>
        public override int EntryFontSize => 14;

        public override int EntryLabelFontSize => 14;

        public override int FontSize => 16;
    }
}
