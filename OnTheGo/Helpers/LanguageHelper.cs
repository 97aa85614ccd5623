using OnTheGo.Resources;

namespace OnTheGo.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// The text of the key in the app's resources for the culture in use; the key itself when
        /// there is none, as TranslateExtension does.
        /// </summary>
        public static string TranslatedString(string key)
        {
            return AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? key;
        }
    }
}
