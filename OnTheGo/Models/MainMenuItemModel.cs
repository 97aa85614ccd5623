/*
 * Menu models: a group carries a long and a short name and holds items, and each item carries a
 * name, an icon, a view and target URLs.
 */
using System.Collections.ObjectModel;

namespace OnTheGo.Models
{
    public class MainMenuGroupModel : ObservableCollection<MainMenuItemModel>
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }

    public class MainMenuItemModel
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string View { get; set; }
        public string WebViewSource { get; set; }
        public string ExternalURL { get; set; }
    }
}
