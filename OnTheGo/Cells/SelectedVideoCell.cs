/*
 * Shows one selected video in a list row: a thumbnail, the display name, an upload spinner, an
 * error icon and edit and remove actions. The constructor builds the views once. Work that depends
 * on the item happens later: OnAppearing loads the thumbnail, and OnBindingContextChanged drops
 * the iOS edit item for locked videos. Each action passes the current SelectedVideo and an
 * Operation value to the EditVideo delegate. On Android the actions are tappable icons inside the
 * row, and on iOS they are MenuItem context actions.
 */
using FFImageLoading.Forms;
using OnTheGo.Models;
using OnTheGo.Pages;
using OnTheGo.Resources;
using OnTheGo.Services;
using OnTheGo.ValueConverter;
using BribeRa.Mobile.Helpers.Converters;
using Xamarin.Forms;

namespace OnTheGo.Cells
{
    public class SelectedVideoCell : ViewCell
    {
        /// <summary>
        /// setupIosContextAction adds Edit before Remove, so index 0 is the edit item and 2 is the
        /// count when both are present.
        /// </summary>
        const int ActionEditIndex = 0;
        const int MaxActionCount = 2;
        /// <summary>
        /// Receives every user action from this row, with the bound SelectedVideo and the Operation
        /// that was requested.
        /// </summary>
        EditVideo EditVideoFunc;

        CachedImage thumbnail;
        StackLayout contextActions;
        ActivityIndicator uploadIndicator;

        public SelectedVideoCell(EditVideo editVideo)
        {
            EditVideoFunc = editVideo;
            thumbnail = new CachedImage();
            thumbnail.HeightRequest = 60;
            thumbnail.WidthRequest = 60;
            thumbnail.DownsampleToViewSize = true;

            //Wraper Layout
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5, 15, 5)
            };

            //Cell Layout
            StackLayout cellLayout = new StackLayout()
            {
                StyleId = "CellLayout",
                Orientation = StackOrientation.Horizontal,
            };

            //Label
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            label.SetBinding(Label.TextProperty, "DisplayName");

            //Upload Indicator
            uploadIndicator = new ActivityIndicator();
            uploadIndicator.HeightRequest = 30;
            uploadIndicator.WidthRequest = 30;
            uploadIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
            uploadIndicator.Color = Color.Black;
            // The spinner runs from the start, and only its visibility decides whether it is seen.
            uploadIndicator.IsRunning = true;
            // Shown only while the video is in the NEW or PENDING state; OnAppearing also sets
            // this visibility, without clearing the binding.
            uploadIndicator.SetBinding(VisualElement.IsVisibleProperty, "State", BindingMode.Default, new VideoStateValueConverter(VideoState.NEW, VideoState.PENDING));

            //Error Indicator
            CachedImage errorIndicator = new CachedImage();
            errorIndicator.DownsampleToViewSize = true;
            errorIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
            errorIndicator.Source = "ic_report_red_24dp";
            errorIndicator.SetBinding(VisualElement.IsVisibleProperty, "State", BindingMode.Default, new VideoStateValueConverter(VideoState.ERROR));
            errorIndicator.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    NumberOfTapsRequired = 1,
                    Command = new Command(() =>
                        {
                            // BindingContext is read at tap time, so a reused cell reports the
                            // video it currently shows.
                            EditVideoFunc((SelectedVideo)BindingContext, Operation.ShowError);
                        })
                });

            //SetupContextAction
            setupAndroidContextActions();

            //Finish Layout Setup
            cellLayout.Children.Add(thumbnail);
            cellLayout.Children.Add(label);
            cellLayout.Children.Add(uploadIndicator);
            cellLayout.Children.Add(errorIndicator);

            layout.Children.Add(cellLayout);
            if (contextActions != null)
            {
                layout.Children.Add(contextActions);
            }

            View = layout;

            //Setup for iOS Context Actions
            setupIosContextAction();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var video = (SelectedVideo)BindingContext;

            // An uploaded video loads its remote thumbnail URL. Any other video gets a thumbnail
            // that the platform IVideoService generates from the local file path.
            if (video.IsUploaded())
            {
                try
                {
                    thumbnail.Source = video.ThumbnailUrl;
                }
                catch (System.Exception)
                {
                    //This may fail so just ignore it, will eventually get taken care of
                }
            }
            else
            {
                var source = Xamarin.Forms.DependencyService.Get<IVideoService>().GenerateThumbnail(video.Path);
                thumbnail.Source = source;
            }

            //Manage Visibility of Upload Indicators
            ((IElementController)uploadIndicator).SetValueFromRenderer(VisualElement.IsVisibleProperty, (video.NeedsUpload() || video.IsPendingUpload()));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Frees the image while the row is off screen; OnAppearing sets it again when the row
            // returns.
            thumbnail.Source = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            //Remove the Edit option if the video is locked from edit
            if (BindingContext != null && !((SelectedVideo)BindingContext).CanEdit && this.ContextActions.Count == MaxActionCount)
            {
                this.ContextActions.RemoveAt(ActionEditIndex);
            }
        }

        void setupAndroidContextActions()
        {
            // Device.RuntimePlatform is compared with the platform name, so this block runs on
            // Android only.
            if ("Android".Equals(Device.RuntimePlatform))
            {
                contextActions = new StackLayout
                {
                    Spacing = 20,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                };

                // Edit is added before delete, so edit appears on the left within the
                // right-aligned group.
                contextActions.Children.Add(setupAndroidEdit());
                contextActions.Children.Add(setupAndroidDelete());
            }
        }

        CachedImage setupAndroidDelete()
        {
            CachedImage delete = new CachedImage()
            {
                DownsampleToViewSize = true,
                StyleId = "Delete",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_cancel_darkblue_24dp"
            };

            delete.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                    {
                        EditVideoFunc((SelectedVideo)BindingContext, Operation.Remove);
                    }),
                NumberOfTapsRequired = 1
            });

            return delete;
        }

        CachedImage setupAndroidEdit()
        {
            var edit = new CachedImage()
            {
                DownsampleToViewSize = true,
                StyleId = "Edit"
            };
            // Hides the edit icon for any video whose CanEdit is false.
            edit.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            edit.HorizontalOptions = LayoutOptions.EndAndExpand;
            edit.VerticalOptions = LayoutOptions.CenterAndExpand;
            edit.Source = "ic_edit_darkblue_24dp";
            edit.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                    {
                        EditVideoFunc((SelectedVideo)BindingContext, Operation.EditTitle);
                    }),
                NumberOfTapsRequired = 1
            });
            
            return edit;
        }

        void setupIosContextAction()
        {
            if ("iOS".Equals(Device.RuntimePlatform))
            {
                var editAction = new MenuItem
                {
                    Text = AppResources.Edit,
                    IsDestructive = false
                };
                // The "." binding uses the cell's binding context, the SelectedVideo, as the
                // parameter, and the Clicked handler reads it back from the sender.
                editAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                editAction.Clicked += (sender, e) =>
                {
                    var selectedVideo = (SelectedVideo)((MenuItem)sender).CommandParameter;
                    EditVideoFunc(selectedVideo, Operation.EditTitle);
                };

                // IsDestructive gives Remove the destructive style in the iOS context menu.
                var removeAction = new MenuItem { Text = AppResources.Remove, IsDestructive = true };
                removeAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                removeAction.Clicked += (sender, e) =>
                {
                    var selectedVideo = (SelectedVideo)((MenuItem)sender).CommandParameter;
                    EditVideoFunc(selectedVideo, Operation.Remove);
                };

                // Edit must be added first, because ActionEditIndex assumes it sits at position 0.
                ContextActions.Add(editAction);
                ContextActions.Add(removeAction);
            }
        }
    }
}
