/*
 * Shows template groups in a list and opens a TemplatePage for whichever group or fixed category
 * the user taps, handing on the callback received at construction. The constructor creates and
 * binds the view model, sets the MLM section's visibility from it, then starts loading groups
 * without awaiting them. Each fixed-category handler builds a TemplateSubCategory by hand from a
 * category id and a localized name. Loaded groups become the list's items, and a failed load is
 * reported through App.Error.
 */
using System;
using System.Collections.Generic;
using OnTheGo.Models;
using Xamarin.Forms;
using OnTheGo.Resources;
using BribeRa.Mobile.Analytics.Helper;

namespace OnTheGo.Pages
{
    public partial class TemplateSelectorPage : ContentPage
    {
        private ViewModels.TemplateSelectorViewModel Model;
        /// <summary>
        /// Passed unchanged to every TemplatePage pushed from this page.
        /// </summary>
        private TemplateSelected TemplateSelectedFunc;

        public TemplateSelectorPage(TemplateSelected func)
        {
	        AnalyticsHelper.JustLog("TemplateSelectorPageLoading");

            InitializeComponent();

            TemplateSelectedFunc = func;
            Model = new ViewModels.TemplateSelectorViewModel();
            BindingContext = Model;

            // Set once here from the model rather than bound, so a later change to
            // ShowMlmTemplates does not alter it.
            MlmTemplateLayout.IsVisible = Model.ShowMlmTemplates;
			
            // loadGroups is async void, so the constructor returns before the groups arrive and
            // the list stays empty until the await completes.
            loadGroups();
			
            AnalyticsHelper.JustLog("TemplateSelectorPageLoaded");      
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (TemplateSubCategory)e.Item;
            AnalyticsHelper.JustLog("TemplateCategorySelected", new Dictionary<string, string>{{"Category ID", $"{item.CategoryId}"}, {"Sub Category ID", $"{item.SubCategoryId}"}, {"CategoryName", item.CategoryName}, {"SubCategoryName", item.Name}});
            
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            // Clears the highlighted row so it does not stay selected when the user comes back to
            // this page.
            ListTemplates.SelectedItem = null;
            Navigation.PushAsync(t);
        }

        void MyCustomTemplatesSelected(Object sender, EventArgs args)
        {
            var item = new TemplateSubCategory {CategoryId = Constants.TemplateId.MyTemplatesCategoryId, CategoryName = AppResources.MyCustomTemplates, SubCategoryId = Constants.TemplateId.CustomTemplatesSubCategoryId};
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            Navigation.PushAsync(t);
        }
        
        void MySavedTemplatesSelected(Object sender, EventArgs args)
        {
            var item = new TemplateSubCategory {CategoryId = Constants.TemplateId.MyTemplatesCategoryId, CategoryName = AppResources.MySavedTemplates, SubCategoryId = Constants.TemplateId.SavedTemplatesSubCategoryId};
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            Navigation.PushAsync(t);
        }

        void OpportunityTemplatesSelected(Object sender, EventArgs args)
        {
            // Opportunity, product and MLM items set no SubCategoryId, unlike the custom and saved
            // ones, so it keeps its default value.
            var item = new TemplateSubCategory {CategoryId = Constants.TemplateId.OpportunityTemplatesCategoryId, CategoryName = AppResources.OpportunityTemplates};
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            Navigation.PushAsync(t);
        }

        void ProductTemplatesSelected(Object sender, EventArgs args)
        {
            var item = new TemplateSubCategory { CategoryId = Constants.TemplateId.ProductTemplatesCategoryId, CategoryName = AppResources.ProductTemplates };
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            Navigation.PushAsync(t);
        }

        void MlmTemplatesSelected(Object sender, EventArgs args)
        {
            var item = new TemplateSubCategory { CategoryId = Constants.TemplateId.MlmTemplateCategoryId, CategoryName = AppResources.MlmTemplates };
            TemplatePage t = new TemplatePage(item, TemplateSelectedFunc);
            Navigation.PushAsync(t);
        }
        
        async void loadGroups()
        {
            var result = await Model.GetTemplateGroups();
            // On error ItemsSource is left as it was, so the list keeps whatever it showed before.
            if (result.IsError)
            {
                App.Error(result.Message);
            }
            else
            {
                ListTemplates.ItemsSource = result.Items;
            }
        }
    }
}
