/*
 * Lists video email drafts from a view model, and each row can remove its draft; tapping one
 * passes its Id to the caller's callback and pops the page.
 */
using Xamarin.Forms;
using BribeRa.Mobile.Analytics.Helper;
using System.Collections.Generic;
using OnTheGo.Models;
using OnTheGo.Cells;
using OnTheGo.ViewModels;

namespace OnTheGo.Pages {
	public partial class VideoEmailDraftPage : ContentPage {

		LoadDraft LoadDraftFunc;
		VideoEmailDraftViewModel Model = new VideoEmailDraftViewModel();

		public VideoEmailDraftPage(LoadDraft func) {
			AnalyticsHelper.JustLog("VideoEmailDraftPageLoading");
			InitializeComponent();
			LoadDraftFunc = func;
			BindingContext = Model;

			// Each cell gets RemoveDraft, so deletions from a row go through this page's logging
			// and then the model.
			ListDrafts.ItemTemplate = new DataTemplate(() => {
				return new VideoEmailDraftCell(RemoveDraft);
			});

			AnalyticsHelper.JustLog("VideoEmailDraftPageLoaded");
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e) {
			// The cast expects every tapped item to be a VideoEmailDraft.
			LoadDraftFunc(((VideoEmailDraft)e.Item).Id);
			Navigation.PopAsync();
		}

		void RemoveDraft(VideoEmailDraft draft) {
			AnalyticsHelper.JustLog("RemoveVideoEmailDraft", new Dictionary<string, string>() { { "Id", draft.Id + "" } });
			Model.RemoveDraft(draft);
		}
	}
}
