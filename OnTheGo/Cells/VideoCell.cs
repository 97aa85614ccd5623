/*
 * Shows one video row with a thumbnail, a placeholder overlay, a title and an optional creation
 * date, and passes taps to delegates supplied by the page. Tapping the thumbnail area calls
 * PlayVideo with the bound IVideoCellItem. Deleting calls DeleteUserVideo with the item's id and a
 * title that falls back to the untitled text. Delete is offered only when a delete delegate is
 * given, as a row icon on Android or a context menu item on iOS. OnAppearing fills in the item's
 * content, and OnDisappearing clears the thumbnail.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using OnTheGo.Models;
using OnTheGo.Pages;
using OnTheGo.Resources;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Helpers.Converters;
using Xamarin.Forms;

namespace OnTheGo.Cells
{
    public class VideoCell : ViewCell
    {
        //Layout Components
        Label Title, DateCreated;
        CachedImage Thumbnail, Placeholder, Delete;
        //Event Functions
        PlayVideo PlayVideoFunc;
        DeleteUserVideo DeleteUserVideoFunc;

        public VideoCell(PlayVideo func, DeleteUserVideo deleteFunc)
        {
            PlayVideoFunc = func; //Set Play Video Function
            DeleteUserVideoFunc = deleteFunc;//Set Delete video Function

            // Wrapper Layout
            RelativeLayout videoLayout = new RelativeLayout();
            videoLayout.HorizontalOptions = LayoutOptions.Start;
            videoLayout.VerticalOptions = LayoutOptions.Center;
            videoLayout.GestureRecognizers.Clear();
            var tapGesture = new TapGestureRecognizer();
            tapGesture.NumberOfTapsRequired = 1;
            tapGesture.Tapped += (sender, e) =>
            {
                // BindingContext is read at tap time, so a reused cell plays the item it currently
                // shows.
                PlayVideoFunc((IVideoCellItem)BindingContext);
            };
            videoLayout.GestureRecognizers.Add(tapGesture);

            Thumbnail = new CachedImage();
            Thumbnail.DownsampleToViewSize = true;
            Thumbnail.HeightRequest = 60;
            Thumbnail.WidthRequest = 60;

            Placeholder = new CachedImage();
            Placeholder.DownsampleToViewSize = true;
            Placeholder.StyleId = "Placeholder";
            Placeholder.WidthRequest = 60;
            Placeholder.HeightRequest = 60;
            // Its binding context is the Thumbnail view, so it does not take on the item the cell
            // is bound to.
            Placeholder.BindingContext = Thumbnail;

            videoLayout.Children.Add(Thumbnail,
                      Constraint.RelativeToParent((parent) => 0)
            );
            // Added after Thumbnail at the same x of 0 and the same 60 by 60 size, so it is drawn
            // over the thumbnail.
            videoLayout.Children.Add(Placeholder,
                      Constraint.RelativeToParent((parent) => 0)
            );



            // Wrapper Layout
            StackLayout videoItemLayout = new StackLayout();
            videoItemLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            videoItemLayout.Orientation = StackOrientation.Horizontal;
            videoItemLayout.Padding = new Thickness(15, 5, 15, 5);

            //Title
            Title = new Label();
            Title.StyleId = "Title";
            Title.FontSize = 16;
            Title.VerticalOptions = LayoutOptions.Center;
            Title.SetBinding(Label.TextProperty, "Title", BindingMode.Default, new ReplaceEmptyStringValueConverter(AppResources.UntitledVideo));

            //Date Created
            DateCreated = new Label();

            //Delete Icon
            Delete = new CachedImage();
            Delete.DownsampleToViewSize = true;
            Delete.StyleId = "Delete";
            // Stays hidden unless setupAndroidDelete shows it.
            Delete.IsVisible = false;
            Delete.HorizontalOptions = LayoutOptions.EndAndExpand;
            Delete.VerticalOptions = LayoutOptions.CenterAndExpand;
            //Only show if on Android

            //Wrapper for Title/Date
            var wrapper = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.CenterAndExpand };
            wrapper.Children.Add(Title);
            wrapper.Children.Add(DateCreated);

            //Add Views
            videoItemLayout.Children.Add(videoLayout);
            videoItemLayout.Children.Add(wrapper);
            videoItemLayout.Children.Add(Delete);

            //Check if we should setup OnDelete
            if (DeleteUserVideoFunc != null)
            {
                setupIosContextAction();
                setupAndroidDelete();
            }

            View = videoItemLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var item = (IVideoCellItem)BindingContext;

            var thumbnail = item.GetThumbnailUrl();
            // A blank URL leaves Source unchanged, and that is null after OnDisappearing has
            // cleared it.
            if (!string.IsNullOrWhiteSpace(thumbnail))
            {
                try
                {
                    Thumbnail.Source = thumbnail;
                }
                catch (System.Exception e)
                {
                    // Sends the failing path along with the exception, so a bad URL can be traced.
                    AnalyticsHelper.Report("BadVideoThumbnailUrl", e,
                                           new Dictionary<string, string> { { "Path", item.GetThumbnailUrl() } });
                    //ignore exception, will be fixed when we retry to get it.
                }
            }
            // Landscape items get the thumbnail overlay with no tint. Other items get the arrow
            // overlay on a tinted background.
            if (item.IsLandscape())
            {
                Placeholder.Source = "ic_thumbnail";
                Placeholder.BackgroundColor = Color.Default;
            }
            else
            {
                Placeholder.Source = "ic_arrow";
                // The hex value is ARGB: an alpha of 0x66 is 102 of 255, about 40% opacity over
                // gray.
                Placeholder.BackgroundColor = Color.FromHex("#66A7A7A7");
            }


            // If there is no creation date, the label is hidden; a reused cell shows it again for
            // an item that has a date.
            if (item.GetDateCreated() != null)
            {
                DateCreated.Text = string.Format(AppResources.Created, item.GetDateCreated());
                DateCreated.IsVisible = true;
            }
            else
            {
                DateCreated.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Thumbnail.Source = null;
        }

        void setupAndroidDelete()
        {
            // Only Android shows the icon and gets a tap handler, so on other platforms the icon
            // stays hidden.
            if ("Android".Equals(Device.RuntimePlatform))
            {
                Delete.IsVisible = true;
                Delete.Source = "ic_delete_darkblue_24dp";
                Delete.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                        {
                            // The title is read straight from the item, so the untitled fallback
                            // is repeated here instead of coming from the label's converter.
                            var item = (IVideoCellItem)BindingContext;
                            var title = item.GetTitle();
                            if (string.IsNullOrWhiteSpace(title))
                            {
                                title = AppResources.UntitledVideo;
                            }

                            DeleteUserVideoFunc(item.GetId(), title);
                        }),
                    NumberOfTapsRequired = 1
                });
            }
        }

        void setupIosContextAction()
        {
            // The first argument of Device.OnPlatform is the iOS action, so this menu item is
            // added only on iOS.
            Device.OnPlatform(() =>
            {
                var deleteAction = new MenuItem
                {
                    Text = AppResources.Delete,
                    IsDestructive = true
                };
                // The "." binding uses the cell's bound item as the parameter, and the Clicked
                // handler reads it back from the sender.
                deleteAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                deleteAction.Clicked += (object sender, EventArgs e) =>
                {
                    var item = (IVideoCellItem)((MenuItem)sender).CommandParameter;
                    var title = item.GetTitle();
                    if (string.IsNullOrWhiteSpace(title))
                    {
                        title = AppResources.UntitledVideo;
                    }

                    DeleteUserVideoFunc(item.GetId(), title);
                };

                ContextActions.Add(deleteAction);
            });
        }
    }
}
