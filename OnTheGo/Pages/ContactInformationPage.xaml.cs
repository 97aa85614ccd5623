/*
 * Edits the user's contact details, binding the entries to a ContactInformationPageViewModel and
 * capping their length. Every text change re-evaluates whether a Done toolbar item should show,
 * based on the model's dirty state. Tapping Done checks the email, saves through the model,
 * reports the result, and on success broadcasts "MemberInfoUpdated".
 */
using System;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using BribeRa.Mobile.Helpers.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInformationPage : ContentPage
    {
        EmailValidatorBehavior emailValidator;
        readonly ContactInformationPageViewModel Model = new ContactInformationPageViewModel();

        public ContactInformationPage()
        {
            InitializeComponent();

            SetupEmailEntry();

            BindingContext = Model;

            setupEntries();
        }

        void SetupEmailEntry()
        {
            emailValidator = new EmailValidatorBehavior();
            Email.Behaviors.Add(new MaxLengthBehavior(64));
            Email.Behaviors.Add(emailValidator);
        }

        void setupEntries() 
        {
            BusinessName.Behaviors.Add(new MaxLengthBehavior(64));
            PhoneNumber.Behaviors.Add(new MaxLengthBehavior(30));

            BusinessName.TextChanged += (sender, e) => SetupDoneAction();
            PhoneNumber.TextChanged += (sender, e) => SetupDoneAction();
            Email.TextChanged += (sender, e) => SetupDoneAction();
        }

        void SetupDoneAction()
        {
            // Adding only when the toolbar is empty keeps repeated keystrokes from stacking
            // several Done items.
            if (ToolbarItems.Count == 0 && Model.IsDirty)
            {
                // Android gets an icon on the item; other platforms show only the text.
                if ("Android".Equals(Device.RuntimePlatform))
                {
                    ToolbarItems.Add(new ToolbarItem(AppResources.Done, "ic_done_white_24dp", () => DoneClicked(), ToolbarItemOrder.Primary, 0));
                }
                else
                {
                    ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, DoneClicked, ToolbarItemOrder.Primary, 0));
                }
            }

            // If edits return the model to a clean state, Done is removed again.
            if (ToolbarItems.Count == 1 && !Model.IsDirty)
            {
                ToolbarItems.Clear();
            }
        }

        async void DoneClicked()
        {
            // Ignores taps while a save is already running.
            if (Model.IsLoading)
                return;

            if(!emailValidator.IsValid)
            {
                App.Error(AppResources.EmailInvalid);
                return;
            }

            Model.IsLoading = true;

            if (!await Model.UpdateUser())
            {
                // Failed to update user
                App.Error(AppResources.InfoUpdatedFailed);
                // Loading is reset but Done stays, so the user can retry.
                Model.IsLoading = false;
                return;
            }

            App.Message(AppResources.InfoUpdated);

            // Send broadcast that user's info has been updated
            MessagingCenter.Send<object, String>(this, "MemberInfoUpdated", "");

            Model.IsLoading = false;

            // Done reappears only when a later edit makes the model dirty again.
            ToolbarItems.Clear();
        }
    }
}
