/*
 * Loads the templates for one category and subcategory pair into Templates. It uses the local
 * database when the stored hash check for that pair passes and the database returns a list;
 * otherwise it fetches from the web service, sorts the items and saves them to the database.
 * IsLoading is set true in the constructor and cleared only at the end of LoadTemplates.
 * ShowEmptyListLabel and ShowList depend on IsLoading and on Templates, so they are raised again
 * whenever either one changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OnTheGo.Constants;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    public class TemplatePageViewModel : OnTheGoWebServiceViewModel
    {

        private ListResponse<Template> templates;

        public ListResponse<Template> Templates
        {
            get { return templates; }
            // The two flag properties are derived from Templates, so the setter raises them as
            // well.
            set { templates = value; OnPropertyChanged("Templates"); OnPropertyChanged("ShowEmptyListLabel"); OnPropertyChanged("ShowList"); }
        }

        public string Category { get; set; }

        public bool ShowEmptyListLabel
        {
            // While loading, neither the empty label nor the list shows.
            get => !IsLoading && IsEmptyList();
            private set { /* Makes setting the property valid */ }
        }

        public bool ShowList
        {
            get => !IsLoading && !IsEmptyList();
            private set { /* Makes setting the property valid */ }
        }

        private bool IsEmptyList()
        {
            // A null Templates counts as not empty, so ShowList is true once loading ends even
            // with no list; only an existing list with zero items counts as empty.
            return Templates != null && Templates.Items.Count == 0;
        }

        public TemplatePageViewModel()
        {
            // Starts in the loading state so that neither the list nor the empty label appears
            // before LoadTemplates finishes.
            IsLoading = true;
        }

        public async Task<ListResponse<Template>> LoadTemplates(int categoryId, int categorySubId)
        {
            // Replacing Templates raises its change notifications and gives both load paths an
            // empty list to add to.
            Templates = new ListResponse<Template>();

            // The hash key joins both ids with a hyphen, for example 12 and 3 give "12-3"; the
            // same key is recorded after a successful load.
            var useLocalDatabase = Database.CheckDatabaseHash("Template", categoryId + "-" + categorySubId);
            if (useLocalDatabase)
            {
                AnalyticsHelper.JustLog("UsingDatabaseForTemplateList");
                var templatelist = Database.RetrieveTemplates(categoryId, categorySubId);

                if (templatelist != null)
                {
                    foreach (var template in templatelist)
                    {
                        Templates.Items.Add(template);
                    }
                    templatelist.Clear();
                    templatelist = null;
                }
                else
                {
                    // A passing hash check with no stored list falls through to the web service.
                    useLocalDatabase = false;
                }
            }

            if (!useLocalDatabase)
            {
                AnalyticsHelper.JustLog("UsingWebserviceForTemplateList");
                var templatelistUrl = constructTemplateUrl(categoryId, categorySubId);
                ListResponse<Template> apiTemplateResponse = await GetList<Template>(templatelistUrl, "LoadTemplates");
                if (!apiTemplateResponse.IsError)
                {
                    // Items are added in their own sort order, but the unsorted response items are
                    // what get saved to the database.
                    var orderedItems = new System.Collections.ObjectModel.ObservableCollection<Template>(from i in apiTemplateResponse.Items orderby i select i);
                    foreach (var template in orderedItems)
                    {
                        Templates.Items.Add(template);
                    }

                    Database.SaveTemplates(categoryId, categorySubId, apiTemplateResponse.Items);
                    orderedItems.Clear();
                    orderedItems = null;
                }
                else
                {
                    // Only the message is copied from the failed response.
                    Templates.Message = apiTemplateResponse.Message;
                    AnalyticsHelper.JustLog("TemplateWebserviceError", new Dictionary<string, string>() { { "Message", Templates.Message } });
                }
            }

            // The hash for this pair is recorded only when Templates reports no error.
            if (!Templates.IsError)
            {
                Database.SetDatabaseHash("Template", categoryId + "-" + categorySubId);
            }

            IsLoading = false;
            // Both flags depend on IsLoading, so they are raised explicitly now that loading is
            // over.
            OnPropertyChanged("ShowEmptyListLabel");
            OnPropertyChanged("ShowList");

            return Templates;
        }

        /// <summary>
        /// The saved and custom subcategories of the my-templates category, and the opportunity and
        /// product categories, each get a dedicated URL that takes no ids; any other pair goes to
        /// the generic list URL with both ids.
        /// </summary>
        private string constructTemplateUrl(int categoryId, int categorySubId)
        {
            string url = null;
            if (categoryId == TemplateId.MyTemplatesCategoryId && categorySubId == TemplateId.SavedTemplatesSubCategoryId)
            {
                url = GetSavedTemplateListUrl();
            }
            else if (categoryId == TemplateId.MyTemplatesCategoryId && categorySubId == TemplateId.CustomTemplatesSubCategoryId)
            {
                url = GetCustomTemplateListUrl();
            }
            else if (categoryId == TemplateId.OpportunityTemplatesCategoryId)
            {
                url = GetOpportunityTemplateListUrl();
            }
            else if (categoryId == TemplateId.ProductTemplatesCategoryId)
            {
                url = GetProductTemplateListUrl();
            }
            else
            {
                url = GetTemplateListUrl(categoryId, categorySubId);
            }
            return url;
        }
    }
}
