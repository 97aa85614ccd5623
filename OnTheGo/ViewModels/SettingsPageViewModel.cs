/*
 * Binds the settings switches directly to the stored settings: each getter reads the stored value
 * and each setter writes it before raising the change notice, so the model caches nothing.
 */
using OnTheGo.Helpers;
using OnTheGo.Resources;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// The settings page's switches, each kept in the app's settings.
    /// </summary>
    public class SettingsPageViewModel : OnTheGoViewModel
    {
        public bool UseDefaultDraft
        {
            get => Settings.UseDefaultDraft;
            set
            {
                Settings.UseDefaultDraft = value;
                OnPropertyChanged("UseDefaultDraft");
            }
        }

        public bool UseDefaultTemplate
        {
            get => Settings.UseDefaultTemplate;
            set
            {
                Settings.UseDefaultTemplate = value;
                OnPropertyChanged("UseDefaultTemplate");
            }
        }

        public bool SaveToAlbum
        {
            get => Settings.SaveNewVideoToAlbum;
            set
            {
                Settings.SaveNewVideoToAlbum = value;
                OnPropertyChanged("SaveToAlbum");
            }
        }

        /// <summary>
        /// Joined without a separator, so any spacing before the version number has to come from
        /// the resource text.
        /// </summary>
        public string Version => AppResources.SettingsVersion + App.Version;
    }
}
