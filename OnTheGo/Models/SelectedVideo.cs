namespace OnTheGo.Models
{
    using Resources;
    using System.ComponentModel;

    /// <summary>
    /// La clase que almacena las propiedades del video que se ha seleccionado para subir.
    /// </summary>
    public class SelectedVideo : INotifyPropertyChanged
    {
        private string displayName;

        private bool canEdit;

        private VideoState state;

        public int Id { get; set; }

        public VideoType VideoType { get; set; }

        public int Order { get; set; }

        public string Path { get; set; }

        public string DisplayName
        {
            get => displayName;

            set
            {
                displayName = value;
                this.OnPropertyChanged(nameof(DisplayName));
            }
        }

        public string ThumbnailUrl { get; set; }

        public string Url { get; set; }

        public bool CanEdit
        {
            // Reads true only when editing is allowed and the state is UPLOADED, so a freshly
            // picked clip stays non-editable until its upload finishes. Changing the state raises
            // no notification for CanEdit.
            get => canEdit && IsUploaded();
            set => canEdit = value;
        }

        public bool VideoTooLarge { get; set; }

        public VideoState State
        {
            // State changes only through SetVideoState or SetVideoStateWithoutNotify; assigning to
            // the property does nothing.
            get => this.state;

            private set
            {
            }
        }

        /// <summary>
        /// Sets the state of the video.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetVideoState(VideoState value)
        {
            this.state = value;
            this.OnPropertyChanged(nameof(State));
        }

        /// <summary>
        /// Sets the state of the video without notifying listeners.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetVideoStateWithoutNotify(VideoState value)
        {
            // Bound views keep showing the previous state until some later notification for State.
            this.state = value;
        }

        /// <summary>
        /// Constructor para cuando seleccionamos un video en tiempo de ejecución.
        /// </summary>
        /// <param name="title">El titulo del video, que se muestra.</param>
        /// <param name="orderArg">El orden en el que se muestra.</param>
        /// <param name="pathArg">El path local donde se encuntra el video.</param>
        public SelectedVideo(string title, int orderArg, string pathArg)
        {
            // A clip picked at runtime keeps Id 0 and null ThumbnailUrl and Url, and starts NEW,
            // so NeedsUpload returns true.
            this.VideoType = VideoType.USER;
            this.Order = orderArg;
            this.Path = pathArg;
            this.DisplayName = title;
            this.state = VideoState.NEW;
            this.CanEdit = true;
        }

        /// <summary>
        /// Constructor cuando es un video de Fusion Pro.
        /// </summary>
        /// <param name="video">El video de Fusion Pro que seleccionamos.</param>
        /// <param name="orderArg">El orden en que se va a mostrar.</param>
        public SelectedVideo(FusionProVideo video, int orderArg)
        {
            this.Id = video.VideoId;
            this.VideoType = VideoType.FUSION;
            this.Order = orderArg;
            this.Path = video.FileName;
            this.DisplayName = video.Title;
            this.ThumbnailUrl = video.GetThumbnailUrl();
            // Stock videos start as uploaded and never editable. Their title is taken as is, so
            // DisplayName may be null or blank.
            this.state = VideoState.UPLOADED;
            this.CanEdit = false;
        }

        /// <summary>
        /// Constructor cuando es un video del usuario.
        /// </summary>
        /// <param name="video">El video del usuario que seleccionamos.</param>
        /// <param name="orderArg">El orden en que se va a mostrar.</param>
        public SelectedVideo(UserVideo video, int orderArg)
        {
            string displayName = video.Title;

            // Null, empty or whitespace-only titles are shown as the localized untitled text.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                displayName = AppResources.UntitledVideo;
            }

            this.Id = video.VideoId;
            this.VideoType = VideoType.USER;
            this.Order = orderArg;
            this.Path = video.FileName;
            this.DisplayName = displayName;
            this.ThumbnailUrl = video.GetThumbnailUrl();
            this.state = VideoState.UPLOADED;
            this.CanEdit = true;
        }

        public bool IsUploaded() => VideoState.UPLOADED.Equals(this.State);

        public bool IsPendingUpload() => VideoState.PENDING.Equals(this.State);

        public bool IsUploadError() => VideoState.ERROR.Equals(this.State);

        public bool NeedsUpload() => VideoState.NEW.Equals(this.State);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// There is no CallerMemberName here, so callers must pass the property name. A null name
        /// is taken by bindings to mean that all properties changed.
        /// </summary>
        public void OnPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
