/*
 * Shows the templates of one subcategory in a list and passes the one the user taps to the
 * callback given to the constructor. The constructor builds the header text and binds the view
 * model, and OnAppearing then fetches the templates through it. The Templates property holds the
 * loaded result and is cleared on disappearing, so each appearance fetches again.
 */
using OnTheGo.Models;
using OnTheGo.ViewModels;
using System;
using System.Collections.Generic;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.Pages
{
    public partial class TemplatePage : ContentPage
    {
        private OnTheGo.ViewModels.TemplatePageViewModel Model { get; set; }
        private OnTheGo.Models.TemplateSubCategory TemplateItem { get; set; }
        private ListResponse<Template> Templates { get; set; }

        private TemplateSelected TemplateSelectedFunc;

        public TemplatePage(TemplateSubCategory templateArg, TemplateSelected func)
        {
            InitializeComponent();

            TemplateSelectedFunc = func;

            TemplateItem = templateArg;

            AnalyticsHelper.JustLog("TemplatePageLoading", new Dictionary<string, string> { { "Category ID", TemplateItem.CategoryId.ToString() }, { "Sub Category ID", TemplateItem.SubCategoryId.ToString() }, { "CategoryName", TemplateItem.CategoryName }, { "SubCategoryName", TemplateItem.Name } });

            Model = new TemplatePageViewModel();
            

            // A blank or whitespace subcategory name gives just the category, e.g. "Food";
            // otherwise both are joined, e.g. "Food - Pizza".
            if(string.IsNullOrWhiteSpace(TemplateItem.Name))
            {
                Model.Category = TemplateItem.CategoryName;
            }
            else
            {
                Model.Category = TemplateItem.CategoryName + " - " + TemplateItem.Name;
            }

            ListTemplates.ItemTemplate = new DataTemplate(typeof(Cells.TemplateCell));

            BindingContext = Model;

            AnalyticsHelper.JustLog("TemplatePageLoaded");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // LoadItems is async void, so OnAppearing returns before the fetch finishes.
            LoadItems();
        }

        async void LoadItems()
        {
            if(Templates == null)
            {
                Templates = await Model.LoadTemplates(TemplateItem.CategoryId, TemplateItem.SubCategoryId);

                // On error the message goes to App.Error and ItemsSource stays unset, so the list
                // stays empty.
                if(Templates.IsError)
                {
                    App.Error(Templates.Message);
                }
                else
                {
                    ListTemplates.ItemsSource = Templates.Items;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The loaded list is dropped when the page leaves view, and Templates goes back to
            // null, so LoadItems fetches again when it appears rather than reuse the earlier result.
            ListTemplates.ItemsSource = null;
            Templates = null;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            AnalyticsHelper.JustLog("TemplateItemTapped");
            // The cast holds because ItemsSource is only ever set to Templates.Items.
            var t = (Template)args.Item;

            // The receiver gets the combined header text, e.g. "Food - Pizza", not only the
            // category name.
            t.CategoryName = Model.Category;
            TemplateSelectedFunc(t);

            // The pop is not awaited and runs after the callback has returned.
            this.Navigation.PopToRootAsync();
        }
    }
}
