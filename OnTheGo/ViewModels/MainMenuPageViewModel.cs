/*
 * Supplies the main menu: the constructor builds two fixed groups, a products group with the video
 * email entry and an admin group with my info, contact import, settings and logout, each item
 * carrying a display name from the app resources, a view name and an icon name. Name, Email and
 * ProfileImage are read from Member on each access.
 */
using System.Collections.ObjectModel;
using OnTheGo.Models;

namespace OnTheGo.ViewModels
{
    public class MainMenuPageViewModel : OnTheGoViewModel
    {
        public ObservableCollection<MainMenuGroupModel> MenuItems { get; set; } = new ObservableCollection<MainMenuGroupModel>();
        /// <summary>
        /// The setter ignores the value and only raises a change notification, so a view can be
        /// told to re-read Member.Name; Email works the same way.
        /// </summary>
        public string Name
        {
            get => Member.Name;
            set
            {
                OnPropertyChanged("Name");
            }
        }

        public string Email
        {
            get => Member.Email;
            set
            {
                OnPropertyChanged("Email");
            }
        }

        public string ProfileImage
        {
            // A null or whitespace image URL is returned as an empty string.
            get => string.IsNullOrWhiteSpace(Member.ProfileImageUrl) ? "" : Member.ProfileImageUrl;

            private set
            {

            }
        }

        public MainMenuPageViewModel()
        {
            MainMenuGroupModel group = new MainMenuGroupModel
            {
                ShortName = "P",
                LongName = OnTheGo.Resources.AppResources.SectionProducts,
            };

            group.Add(new MainMenuItemModel
            {
                Name = OnTheGo.Resources.AppResources.ProductVideoEmail,
                View = "VideoEmailPage",
                Icon = "ic_email_darkblue_24dp"
            });
            MenuItems.Add(group);

            group = new MainMenuGroupModel
            {
                ShortName = "A",
                LongName = OnTheGo.Resources.AppResources.SectionAdmin,
            };

            group.Add(new MainMenuItemModel
            {
                Name = OnTheGo.Resources.AppResources.SectionMyInfo,
                View = "ContactInformationPage",
                Icon = "ic_account_darkblue_24dp"
            });

            group.Add(new MainMenuItemModel
            {
                Name = OnTheGo.Resources.AppResources.SectionImportContacts,
                View = "ContactsPage",
                Icon = "ic_contacts_darkblue_24dp"
            });


            group.Add(new MainMenuItemModel
            {
                Name = OnTheGo.Resources.AppResources.SectionSettings,
                View = "SettingsPage",
                Icon = "ic_settings_darkblue_24dp"
            });

            // Logout is listed as an ordinary menu entry with the view name Logout and an empty
            // icon name.
            group.Add(new MainMenuItemModel
            {
                Name = OnTheGo.Resources.AppResources.Logout,
                View = "Logout",
                Icon = ""
            });

            MenuItems.Add(group);

        }
    }
}
