/*
 * Names the selectable themes; Default is zero, the enum's default value.
 */
namespace Com.BribeRa.Mobile.Theme.Models
{
    public enum ThemeType
    {
        Default,
        BribeRaCorporate,
        BribeRaGreen,
    }
}
