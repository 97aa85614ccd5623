using System;
using Xamarin.Forms;

namespace BribeRa.Mobile.Views
{
    /// <summary>
    /// A square box that shows a check mark while IsSelected is true. It takes no taps itself
    /// (InputTransparent): the row around it handles the tap and calls Toggle().
    /// </summary>
    public class CheckBox : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CheckBox), false,
                BindingMode.TwoWay, propertyChanged: OnIsSelectedPropertyChanged);

        public static readonly BindableProperty DataProperty =
            BindableProperty.Create(nameof(Data), typeof(object), typeof(CheckBox));

        private readonly Label mark;

        /// <summary>
        /// Raised after IsSelected has changed, whether by Toggle(), by code or by a binding. The
        /// handler gets the check box itself.
        /// </summary>
        public event Action<CheckBox> IsSelectedChanged;

        public CheckBox()
        {
            InputTransparent = true;

            mark = new Label
            {
                Text = "\u2713",
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            Content = new Frame
            {
                BorderColor = Color.Gray,
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = 2,
                Padding = 0,
                WidthRequest = 22,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = mark
            };
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Any value the caller wants to carry with the check box, e.g. the group it stands for.
        /// </summary>
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public void Toggle()
        {
            IsSelected = !IsSelected;
        }

        private static void OnIsSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            checkBox.mark.IsVisible = (bool)newValue;
            checkBox.IsSelectedChanged?.Invoke(checkBox);
        }
    }
}
