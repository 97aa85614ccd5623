/*
 * Loads the template categories together with their subcategories. It reads from the local
 * database when the hash check for the fixed "TemplateCategory" key passes and a list comes back;
 * otherwise it fetches from the web service and saves the raw result. Both paths then feed one
 * conversion step, which sorts the categories, turns each into a TemplateCategory group holding
 * its sorted subcategories, and stores the groups in TemplateCategories. The loading flag and the
 * derived show flags work the same way as on the template list page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Helpers.Collections;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    public class TemplateSelectorViewModel : OnTheGoWebServiceViewModel
    {
		private ListResponse<TemplateCategory> templateCategories;
        public ListResponse<TemplateCategory> TemplateCategories
        {
            get { return templateCategories; }
            // The show flags depend on TemplateCategories, so the setter raises them as well.
            set { templateCategories = value; OnPropertyChanged("TemplateCategories"); OnPropertyChanged("ShowEmptyListLabel"); OnPropertyChanged("ShowList"); }
        }

        public bool ShowEmptyListLabel
        {
            get { return !IsLoading && IsEmptyList(); }
        }

        public bool ShowList
        {
            get { return !IsLoading && !IsEmptyList(); }
        }
        private bool IsEmptyList()
        {
            // A null TemplateCategories counts as not empty; only an existing list with zero items
            // counts as empty.
            return TemplateCategories != null && TemplateCategories.Items.Count == 0;
        }

        public bool ShowMlmTemplates
        {
            // This is read on every access, and no change notification is raised for it here.
            get { return Member.IsAffiliate(); }
        }

        public TemplateSelectorViewModel()
        {
            IsLoading = true;
        }

        public async Task<ListResponse<TemplateCategory>> GetTemplateGroups()
        {
            TemplateCategories = new ListResponse<TemplateCategory>();

            var useLocalDatabase = Database.CheckDatabaseHash("TemplateCategory", "");
            // Both the database path and the web service path assign response, and the shared
            // conversion below reads it.
            ListResponse<TemplateCategoryJson> response = null;

            if (useLocalDatabase)
            {
                AnalyticsHelper.JustLog("UsingDatabaseForTemplateCategories");
                response = new ListResponse<TemplateCategoryJson>();
                var categorylist = Database.RetrieveTemplateCategories();
                if (categorylist != null)
                {
                    foreach (var category in categorylist)
                    {
                        response.Items.Add(category);
                    }
                    categorylist.Clear();
                    categorylist = null;
                }
                else
                {
                    // A passing hash check with no stored list falls back to the web service.
                    useLocalDatabase = false;
                }
            }

            if (!useLocalDatabase)
            {
                AnalyticsHelper.JustLog("UsingWebserviceForTemplateCategories");
                response = await GetList<TemplateCategoryJson>(GetTemplateCategoriesUrl(), "GetTemplateGroups");

                if (!response.IsError)
                {
                    // The unsorted JSON items are saved, before they are converted into groups.
                    Database.SaveTemplateCategories(response.Items);
                }
            }

            if (!response.IsError)
            {
                ObservableRangeCollection<TemplateCategory> categories = new ObservableRangeCollection<TemplateCategory>();
                // Categories, and the subcategories within each category, are ordered by their own
                // comparison, so each group receives its subcategories in sorted order.
                foreach (var category in from i in response.Items orderby i select i)
                {
                    var tmpCategory = new TemplateCategory { CategoryId = category.CategoryId, Name = category.Name };
                    if (category.Items != null)
                    {
                        foreach (var subcat in from i in category.Items orderby i select i)
                        {
                            // Each subcategory object in the response is changed in place to carry
                            // its parent category's name.
                            subcat.CategoryName = tmpCategory.Name;
                            tmpCategory.Add(subcat);
                        }
                    }

                    categories.Add(tmpCategory);
                }

                // Items is replaced on the existing object, so the TemplateCategories setter is
                // not run and its notifications are not raised here.
                TemplateCategories.Items = categories;

                // The hash is recorded only when the response reports no error.
                Database.SetDatabaseHash("TemplateCategory", "");
            }
            else
            {
                // On failure, both the code and the message are copied so that callers can inspect
                // the error.
                TemplateCategories.Code = response.Code;
                TemplateCategories.Message = response.Message;
                AnalyticsHelper.JustLog("TemplateCategoriesWebserviceError", new Dictionary<string, string>() { { "Message", TemplateCategories.Message } });
            }

            IsLoading = false;
            OnPropertyChanged("ShowEmptyListLabel");
            OnPropertyChanged("ShowList");

            return TemplateCategories;
        }
    }
}
