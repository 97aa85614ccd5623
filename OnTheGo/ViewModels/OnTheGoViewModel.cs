using OnTheGo.Database;
using OnTheGo.Models;

namespace OnTheGo.ViewModels
{
    /// <summary>
    /// Base of the app's view models: the signed-in member (from ObservableBaseModel), the app's
    /// database and a loading flag the pages bind to.
    /// </summary>
    public class OnTheGoViewModel : ObservableBaseModel
    {
        private bool isLoading;

        public OnTheGoDatabase Database => App.GetDatabase();

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
    }
}
