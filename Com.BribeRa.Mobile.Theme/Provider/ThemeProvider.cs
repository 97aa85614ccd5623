/*
 * Maps a ThemeType to an ITheme from the Models themes. Each call constructs a new instance, so
 * nothing is cached or shared between callers.
 */
using Com.BribeRa.Mobile.Theme.Models;

namespace Com.BribeRa.Mobile.Theme.Provider
{
    public class ThemeProvider
    {
        /// <summary>
        /// Being private, it leaves the static GetTheme overloads as the only way to use the class.
        /// </summary>
        private ThemeProvider()
        {
        }

        public static ITheme GetTheme()
        {
            return new BribeRaCorporateTheme();
        }

        public static ITheme GetTheme(ThemeType type)
        {
            ITheme theme = null;

            switch (type)
            {
                // Default and BribeRaCorporate both yield the corporate theme, matching the
                // parameterless GetTheme.
                case ThemeType.Default:
                    theme = new BribeRaCorporateTheme();
                    break;

                case ThemeType.BribeRaGreen:
                    theme = new BribeRaGreenTheme();
                    break;
                case ThemeType.BribeRaCorporate:
                    theme = new BribeRaCorporateTheme();
                    break;
            }

            // Any ThemeType value the switch does not name leaves theme at null, and that null is
            // returned.
            return theme;
        }
    }
}
