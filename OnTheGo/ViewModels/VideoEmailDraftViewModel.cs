/*
 * Holds the locally stored video email drafts: the constructor loads them from the database.
 * RemoveDraft deletes a draft by Id in the database and then removes the same instance from
 * Drafts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OnTheGo.Models;

namespace OnTheGo.ViewModels
{
    public class VideoEmailDraftViewModel : OnTheGoViewModel
    {
        private ObservableCollection<VideoEmailDraft> drafts;
        public ObservableCollection<VideoEmailDraft> Drafts
        {
            get { return drafts; }
            set { drafts = value; OnPropertyChanged("Drafts"); OnPropertyChanged("EmptyList"); }
        }

        public bool EmptyList
        {
            // Reads the backing field directly, so it relies on Drafts having been loaded first.
            get { return drafts.Count == 0; }
            private set { /* Makes setting the property valid */ }
        }

        public VideoEmailDraftViewModel()
        {
            LoadDrafts();
        }

        public void LoadDrafts()
        {
            Drafts = Database.RetrieveVideoEmailDrafts();
        }

        public void RemoveDraft(VideoEmailDraft draft)
        {
            Database.RemoveVideoEmailDraft(draft.Id);
            Drafts.Remove(draft);
            // Removing an item does not go through the Drafts setter, so EmptyList has to be
            // raised here by hand.
            OnPropertyChanged("EmptyList");
        }
    }
}
