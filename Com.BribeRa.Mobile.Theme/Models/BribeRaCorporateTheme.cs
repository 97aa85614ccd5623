/*
 * Supplies the corporate colors and the 16-unit paddings that BaseTheme.InitializeTheme reads when
 * it builds the resource dictionary. Only the abstract members and ListGroupHeaderTextColor are
 * overridden, so the font sizes and the list group header background keep the base defaults.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    public class BribeRaCorporateTheme : BaseTheme
    {
        #region Constructor

        public BribeRaCorporateTheme()
            : base()
        {
        }

        #endregion

        #region Theme-specific colors and padding

        public override Color PrimaryColor => Color.FromHex("#353B4A");

        public override Color PrimaryColorDark => Color.FromHex("#2A2F3B");

        public override Color AccentColor => Color.FromHex("#389DC6");

        public override Color PageBackgroundColor => Color.FromHex("#ECF0F1");

        public override Color HeaderTextColor => Color.FromHex("#737373");

        public override Color PageTextColor => Color.FromHex("#737373");

        public override Color ButtonTextColor => Color.White;

        /// <summary>
        /// Replaces the base default, which follows PrimaryColor, with white text on the base group
        /// header background.
        /// </summary>
        public override Color ListGroupHeaderTextColor => Color.White;

        /// <summary>
        /// InnerPadding and OuterPadding each become a uniform Thickness, so 16 means 16 on every
        /// side.
        /// </summary>
        public override int InnerPadding => 16;

        public override int OuterPadding => 16;

        public override Color LoginGradientStart => Color.FromHex("#353B4A");
        public override Color LoginGradientEnd => Color.FromHex("#389DC6");



        #endregion
    }
}
