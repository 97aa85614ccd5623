/*
 * Shows a template as a 300-high row, with a 250-high thumbnail above the bound Title. OnAppearing
 * sets the image from the Template and OnDisappearing clears it, so only rows on screen hold an
 * image.
 */
using System;
using FFImageLoading.Forms;
using OnTheGo.Models;
using Xamarin.Forms;

namespace OnTheGo.Cells
{
    public class TemplateCell : ViewCell
    {

        CachedImage image;
        public TemplateCell()
        {
            //Wraper Layout 
            var layout = new StackLayout()
            {
                HeightRequest = 300,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = 5
            };

            //Image
            image = new CachedImage();
            image.HeightRequest = 250;
            image.DownsampleToViewSize = true;

            //Label
            Label label = new Label();
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            label.SetBinding(Label.TextProperty, "Title");


            layout.Children.Add(image);
            layout.Children.Add(label);

            View = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
           // Assumes the cell is always bound to a Template.
           var template = (Template)BindingContext;
           try{
               image.Source = template.GetThumbnailUrl();
           }catch (Exception)
            {
                //this may fail due the Path not found so just ignore it
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Frees the image once the row leaves the screen.
            image.Source = null;
        }
    }
}
