/*
 * Supplies a green palette to BaseTheme. The page background, text colors, list header text color
 * and paddings match the corporate theme, so only the primary, dark, accent and login gradient
 * colors differ between the two.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    public class BribeRaGreenTheme : BaseTheme
    {
        #region Constructor

        public BribeRaGreenTheme()
            : base()
        {
        }

        #endregion

        #region Theme-specific colors and padding

        public override Color PrimaryColor => Color.FromHex("#24B3A6");

        public override Color PrimaryColorDark => Color.FromHex("#21A397");

        public override Color AccentColor => Color.FromHex("#8CE8E0");

        public override Color PageBackgroundColor => Color.FromHex("#ECF0F1");

        public override Color HeaderTextColor => Color.FromHex("#737373");

        public override Color PageTextColor => Color.FromHex("#737373");

        public override Color ButtonTextColor => Color.White;

        public override Color ListGroupHeaderTextColor => Color.White;

        public override int InnerPadding => 16;

        public override int OuterPadding => 16;

        /// <summary>
        /// InitializeTheme never adds either gradient color to the dictionary, so these values
        /// exist only as properties.
        /// </summary>
        public override Color LoginGradientStart => Color.FromHex("#3bd7c9");
        public override Color LoginGradientEnd => Color.FromHex("#166b64");

        #endregion
    }
}
