/*
 * Exposes app-wide preferences as static properties that read and write the platform settings
 * store through the Settings plugin, so the values persist across launches. Each public property
 * pairs a constant string key with a default. The getter returns that default when nothing is
 * stored under the key. The setter writes straight through to the store with no caching, so a get
 * right after a set reads the stored value back.
 */
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using System.Collections.Generic;

namespace OnTheGo.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Fetched on every access rather than kept in a field, so each get and set goes to
        /// whatever store the plugin currently provides.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return Plugin.Settings.CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// These key strings identify values already saved on devices. Changing one leaves the old
        /// value stored under the old key, and the getter returns the default instead.
        /// </summary>
        private const string IsLoggedInKey = "isloggedinkey_key";
        /// <summary>
        /// A default is only returned on read and is never written back, so the key stays absent
        /// until a setter runs.
        /// </summary>
        private static readonly bool IsLoggedInDefault = false;
        public static bool IsLoggedIn
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsLoggedInKey, IsLoggedInDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsLoggedInKey, value);
            }
        }


        private const string KeepLoggedInKey = "keeplogedIn_key";
        /// <summary>
        /// True by default, so on a fresh install KeepLoggedIn reads as on until a false is stored.
        /// </summary>
        private static readonly bool KeepLoggedInDefault = true;
        public static bool KeepLoggedIn
        {
            get
            {
                return AppSettings.GetValueOrDefault(KeepLoggedInKey, KeepLoggedInDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(KeepLoggedInKey, value);
            }
        }

        private const string DatabaseVersionKey = "DatabaseVersionIn_key";
        /// <summary>
        /// Reads 0 until a version has been stored, so 0 stands for no recorded version, for
        /// example on first run.
        /// </summary>
        private static readonly int DatabaseVersionDefault = 0;
        public static int DatabaseVersion
        {
            get
            {
                return AppSettings.GetValueOrDefault(DatabaseVersionKey, DatabaseVersionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DatabaseVersionKey, value);
            }
        }

        private const string DefaultTemplateKey = "DefaultTemplate_key";
        /// <summary>
        /// Reads null until a value has been stored, so callers have to handle null.
        /// </summary>
        private static readonly string DefaultTemplateDefault = null;
        public static string DefaultTemplate
        {
            get
            {
                return AppSettings.GetValueOrDefault(DefaultTemplateKey, DefaultTemplateDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DefaultTemplateKey, value);
            }
        }

        private const string UseDefaultDraftKey = "UseDefaultDraft_key";
        /// <summary>
        /// The two template and draft flags default differently: UseDefaultDraft starts false and
        /// UseDefaultTemplate starts true.
        /// </summary>
        private static readonly bool UseDefaultDraftDefault = false;
        public static bool UseDefaultDraft
        {
            get
            {
                return AppSettings.GetValueOrDefault(UseDefaultDraftKey, UseDefaultDraftDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UseDefaultDraftKey, value);
            }
        }

        private const string UseDefaultTemplateKey = "UseDefaultTemplate_key";
        private static readonly bool UseDefaultTemplateDefault = true;
        public static bool UseDefaultTemplate
        {
            get
            {
                return AppSettings.GetValueOrDefault(UseDefaultTemplateKey, UseDefaultTemplateDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UseDefaultTemplateKey, value);
            }
        }

        private const string SaveNewVideoToAlbumKey = "SaveNewVideoToAlbum_key";
        /// <summary>
        /// True by default, so on a fresh install SaveNewVideoToAlbum reads as on until it is
        /// turned off.
        /// </summary>
        private static readonly bool SaveNewVideoToAlbumDefault = true;
        public static bool SaveNewVideoToAlbum
        {
            get
            {
                return AppSettings.GetValueOrDefault(SaveNewVideoToAlbumKey, SaveNewVideoToAlbumDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SaveNewVideoToAlbumKey, value);
            }
        }

        private const string AuthTokenKey = "AuthToken_key";
        /// <summary>
        /// Reads null until a token has been stored.
        /// </summary>
        private static readonly string AuthTokenDefault = null;
        public static string AuthToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(AuthTokenKey, AuthTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AuthTokenKey, value);
            }
        }

        #endregion

    }
}
