/*
 * Shows one saved video email draft as a list row: a 60x60 thumbnail, then name, subject and date
 * labels bound to the row's VideoEmailDraft, plus a remove control that depends on the platform.
 * On Android the control is a tappable delete icon at the right end of the row; on iOS it is a
 * destructive context menu item. Both hand the bound draft to the RemoveDraft delegate given to
 * the constructor. The thumbnail image is set when the cell appears and cleared when it
 * disappears.
 */
using System;
using FFImageLoading.Forms;
using OnTheGo.Models;
using OnTheGo.Pages;
using OnTheGo.Resources;
using BribeRa.Mobile.Controls;
using Xamarin.Forms;

namespace OnTheGo.Cells
{
    public class VideoEmailDraftCell : ViewCell
    {
        private const int ActionEditIndex = 0;
        private const int MaxActionCount = 2;

        /// <summary>
        /// Callback supplied by the creator; both the Android icon and the iOS menu item invoke it
        /// with the row's draft.
        /// </summary>
        private RemoveDraft RemoveDraftFunc;

        /// <summary>
        /// Its Source is set only while the cell is on screen; see OnAppearing and OnDisappearing.
        /// </summary>
        private CachedImage thumbnail;

        /// <summary>
        /// Stays null except on Android, where setupAndroidContextActions creates it.
        /// </summary>
        private StackLayout contextActions;

        public VideoEmailDraftCell(RemoveDraft removeDraft)
        {
            RemoveDraftFunc = removeDraft;

            thumbnail = new CachedImage
            {
                HeightRequest = 60,
                WidthRequest = 60,
                DownsampleToViewSize = true
            };

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5, 15, 5)
            };
            var templateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 5
            };
            var nameLbl = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            // These bindings resolve against the cell's BindingContext, which is expected to be a
            // VideoEmailDraft.
            nameLbl.SetBinding(Label.TextProperty, "DisplayName");

            var subjectLbl = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            subjectLbl.SetBinding(Label.TextProperty, "Subject");

            var dateLbl = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            dateLbl.SetBinding(Label.TextProperty, "DisplayDate");

            // Must run before the null check below, because only this call can create
            // contextActions.
            setupAndroidContextActions();

            templateLayout.Children.Add(nameLbl);
            templateLayout.Children.Add(subjectLbl);
            templateLayout.Children.Add(dateLbl);

            stackLayout.Children.Add(thumbnail);
            stackLayout.Children.Add(templateLayout);
            if(contextActions != null)
            {
                stackLayout.Children.Add(contextActions);
            }

            View = stackLayout;
            // Adds the iOS menu item to the cell's ContextActions and does nothing on other
            // platforms.
            setupIosContextAction();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must be a VideoEmailDraft here; any other value leaves draft null,
            // and the HasTemplate call then throws.
            VideoEmailDraft draft = BindingContext as VideoEmailDraft;
            if (draft.HasTemplate())
            {
                // An exception thrown while assigning the template thumbnail is discarded, which
                // leaves the image empty.
                try
                {
                    thumbnail.Source = draft.TemplateThumbnail;
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the source means a reused cell starts blank instead of showing the previous
            // draft's image.
            thumbnail.Source = null;
        }

        private void setupAndroidContextActions()
        {
            Device.OnPlatform(
                Android: () =>
                {
                    contextActions = new StackLayout
                    {
                        Spacing = 20,
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    };

                    contextActions.Children.Add(setupAndroidDelete());
                });
        }

        private CachedImage setupAndroidDelete()
        {
            var delete = new CachedImage
            {
                StyleId = "Delete",
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_delete_darkblue_24dp"
            };

            var tap = new TapGestureRecognizer
            {
                Command = new Command(() => removeDraftTapped()),
                NumberOfTapsRequired = 1
            };

            delete.GestureRecognizers.Add(tap);
            return delete;
        }

        private void removeDraftTapped()
        {
            // Reads BindingContext at tap time, so the draft passed is the one currently shown.
            VideoEmailDraft draft = BindingContext as VideoEmailDraft;
            RemoveDraftFunc(draft);
        }

        private void setupIosContextAction()
        {
            Device.OnPlatform(iOS: () =>
            {
                MenuItem delete = new MenuItem()
                {
                    Text = AppResources.Remove,
                    IsDestructive = true
                };

                // Binding to "." makes CommandParameter the cell's own BindingContext, which the
                // Clicked handler below reads as the draft.
                delete.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

                delete.Clicked += (sender, e) =>
                {
                    MenuItem item = sender as MenuItem;
                    VideoEmailDraft draft = item.CommandParameter as VideoEmailDraft;
                    RemoveDraftFunc(draft);
                };

                ContextActions.Add(delete);
            });
        }
    }
}
