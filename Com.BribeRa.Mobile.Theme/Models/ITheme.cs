/*
 * Declares what every theme must supply: a ResourceDictionary produced by InitializeTheme, plus
 * read-only colors, padding sizes and font sizes. Callers can read style values through this
 * contract without knowing which theme is active.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    public interface ITheme
    {
        ResourceDictionary InitializeTheme();

        Color PrimaryColor { get; }

        Color PrimaryColorDark { get; }

        Color AccentColor { get; }

        Color PageBackgroundColor { get; }

        Color HeaderTextColor { get; }

        Color PageTextColor { get; }

        Color ButtonTextColor { get; }

        Color ListGroupHeaderTextColor { get; }

        int InnerPadding { get; }

        int OuterPadding { get; }

        Color LoginGradientStart { get; }

        Color LoginGradientEnd { get; }

        int EntryLabelFontSize { get; }

        int EntryFontSize { get; }

        int FontSize { get; }
    }
}
