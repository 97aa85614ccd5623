/*
 * Builds the app's resource dictionary. It stores a new OnTheGoTheme in the shared Theme property,
 * takes the base styles from that theme, adds three button styles, and returns the dictionary.
 * Theme stays set afterward so other code can read its colors. Until InitializeTheme runs or other
 * code assigns it, Theme is null.
 */
using BribeRa.Mobile.Controls;
using Com.BribeRa.Mobile.Theme.Models;
using Xamarin.Forms;

namespace Com.BribeRa.OnTheGo.Theme
{
    public static class ThemeHelper
    {
        public static ITheme Theme
        {
            get;
            set;
        }

        public static ResourceDictionary InitializeTheme()
        {
            Theme = new OnTheGoTheme();

            // Initialize our base (and extended controls) theme
            ResourceDictionary styles = Theme.InitializeTheme();

            // It is added without a key, so it becomes the implicit style for every EnhancedButton
            // that does not set a style of its own.
            Style StartButtonStyle = new Style(typeof(EnhancedButton))
            {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Theme.PrimaryColor },
                    new Setter { Property = Button.TextColorProperty, Value = Theme.ButtonTextColor },
                    new Setter { Property = EnhancedButton.PaddingProperty, Value = new Thickness(15,5, 15, 5) }
                }
            };
            styles.Add(StartButtonStyle);

            Style SendButtonStyle = new Style(typeof(EnhancedButton))
            {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = "#EEFFFFFF"},
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = EnhancedButton.PaddingProperty, Value = new Thickness(20,5,20,5) }
                }
            };
            // Because it is stored under a key, only elements that reference EndButtonContainer
            // get this style. It is not applied implicitly like the other two.
            styles.Add("EndButtonContainer", SendButtonStyle);

            Style NextButtonStyle = new Style(typeof(Com.BribeRa.Mobile.Shared.Controls.ImageButton))
            {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Theme.PrimaryColor },
                    new Setter { Property = Button.TextColorProperty, Value = Theme.ButtonTextColor }
                }
            };
            // Implicit style for every ImageButton. It gives the same primary background and
            // button text color as the implicit EnhancedButton style.
            styles.Add(NextButtonStyle);

            return styles;
        }
    }
}
