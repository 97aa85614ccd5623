using OnTheGo.Extensions;
using OnTheGo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    /// <summary>
    /// Settings Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private SettingsPageViewModel ViewModel;

        #region - - - - - - Constructors and Destructors - - - - - - Initialization

        /// <summary>
        /// Create a new SettingsPage and initialize all fields with their correct values
        /// </summary>
        public SettingsPage() : base()
        {
            // The named cells are null until InitializeComponent runs, so setupSwitches must come
            // after it.
            InitializeComponent();
            ViewModel = new SettingsPageViewModel();
            BindingContext = ViewModel;
            setupSwitches();
        }

        /// <summary>
        /// Subscribe event handlers to OnChange and Tapped event for all switch cells
        /// </summary>
        private void setupSwitches()
        {
            // Tapping the cell only flips the bound property. The two-way On binding then moves
            // the switch, which raises OnChanged, so the draft/template exclusion runs on taps as
            // well.
            DefaultDraft.Tapped += (sender, e) => ViewModel.UseDefaultDraft = !ViewModel.UseDefaultDraft;
            DefaultDraft.OnChanged += (sender, e) =>
            {
                // Turning on the draft switch turns off the template switch, so the two are never
                // on together. Turning it off leaves the template switch unchanged, so both may be
                // off.
                ViewModel.UseDefaultDraft = e.Value;
                if (ViewModel.UseDefaultDraft)
                    ViewModel.UseDefaultTemplate = false;
            };
            DefaultTemplate.Tapped += (sender, e) => ViewModel.UseDefaultTemplate = !ViewModel.UseDefaultTemplate;
            DefaultTemplate.OnChanged += (sender, e) =>
            {
                // Mirrors the draft handler, keeping draft and template mutually exclusive from
                // either side.
                ViewModel.UseDefaultTemplate = e.Value;
                if (ViewModel.UseDefaultTemplate)
                    ViewModel.UseDefaultDraft = false;
            };
            SaveToAlbum.Tapped += (sender, e) => ViewModel.SaveToAlbum = !ViewModel.SaveToAlbum;
            SaveToAlbum.OnChanged += (sender, e) => ViewModel.SaveToAlbum = e.Value;
        }

        /// <summary>
        /// Push Privacy Policy Page onto the Navigation Stack
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Event Args</param>
        private void showPrivacyPolicy(object sender, EventArgs args)
        {
            // The returned task is not awaited, so any navigation failure is not observed here.
            Navigation.PushAsync(new PrivacyPolicyPage());
        }

        #endregion
    }
}
