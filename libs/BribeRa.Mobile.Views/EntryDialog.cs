/*
 * Builds a dimmed overlay with a white panel holding a label, an entry and a row of buttons. Each
 * bindable property is mirrored onto its child view through a property-changed callback. MaxLength
 * is kept in two ways: the entry's own MaxLength, and CutToMaxLength, which runs on every text
 * change and whenever MaxLength changes. The positive button checks the text, raises PositiveClick
 * and then hides the dialog; the negative one only hides it. Callers read the result from
 * CurrentText inside their PositiveClick handler.
 */
using System;
using Xamarin.Forms;

namespace BribeRa.Mobile.Views
{
    /// <summary>
    /// A dialog drawn over the page it is placed in: a text, an entry and a positive and a
    /// negative button. It starts hidden; ShowDialog() shows it and either button hides it again.
    /// </summary>
    public class EntryDialog : ContentView
    {
        /// <summary>
        /// These callbacks run only when the value changes. Setting null while it is still the null
        /// default leaves the child as the constructor built it.
        /// </summary>
        public static readonly BindableProperty DialogTextProperty =
            BindableProperty.Create(nameof(DialogText), typeof(string), typeof(EntryDialog),
                propertyChanged: (bindable, oldValue, newValue) => ((EntryDialog)bindable).label.Text = (string)newValue);

        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(EntryDialog),
                propertyChanged: (bindable, oldValue, newValue) => ((EntryDialog)bindable).entry.Placeholder = (string)newValue);

        /// <summary>
        /// The positive button has no text until this is set, but it is always visible.
        /// </summary>
        public static readonly BindableProperty PositiveTextProperty =
            BindableProperty.Create(nameof(PositiveText), typeof(string), typeof(EntryDialog),
                propertyChanged: (bindable, oldValue, newValue) => ((EntryDialog)bindable).PositiveButton.Text = (string)newValue);

        /// <summary>
        /// The negative button shows only while this text is not empty.
        /// </summary>
        public static readonly BindableProperty NegativeTextProperty =
            BindableProperty.Create(nameof(NegativeText), typeof(string), typeof(EntryDialog),
                propertyChanged: OnNegativeTextChanged);

        /// <summary>
        /// The default matches the entry's own default keyboard, so nothing has to be copied at
        /// construction.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryDialog), Keyboard.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((EntryDialog)bindable).entry.Keyboard = (Keyboard)newValue);

        /// <summary>
        /// validateValue rejects negative values, so SetValue(-1) throws ArgumentException before
        /// Substring could get a negative length. int.MaxValue leaves the text practically
        /// unlimited.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(EntryDialog), int.MaxValue,
                validateValue: (bindable, value) => (int)value >= 0,
                propertyChanged: OnMaxLengthChanged);

        /// <summary>
        /// When false (the default), the positive button does nothing while the text is empty or
        /// white space.
        /// </summary>
        public static readonly BindableProperty AllowEmptyTextProperty =
            BindableProperty.Create(nameof(AllowEmptyText), typeof(bool), typeof(EntryDialog), false);

        /// <summary>
        /// Kept as fields so the static property callbacks can reach the child views after
        /// construction.
        /// </summary>
        private readonly Label label;
        private readonly Entry entry;

        /// <summary>
        /// Raised when the positive button is pressed with an acceptable text; the dialog hides
        /// right after the handlers have run.
        /// </summary>
        public event EventHandler PositiveClick;

        public EntryDialog()
        {
            // Hidden until ShowDialog; while shown, the half-transparent black dims everything
            // behind the panel.
            IsVisible = false;
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);

            label = new Label { FontAttributes = FontAttributes.Bold };

            entry = new Entry();
            // Cutting here as well covers text that reaches the entry other ways, such as through
            // CurrentText.
            entry.TextChanged += (sender, e) => CutToMaxLength();

            PositiveButton = new Button();
            PositiveButton.Clicked += OnPositiveClicked;

            // Stays hidden until NegativeText is given a non-empty value; see
            // OnNegativeTextChanged.
            NegativeButton = new Button { IsVisible = false };
            NegativeButton.Clicked += (sender, e) => HideDialog();

            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            // Added first, so the negative button sits left of the positive one in the end-aligned
            // row.
            buttons.Children.Add(NegativeButton);
            buttons.Children.Add(PositiveButton);

            var panel = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 20,
                Margin = new Thickness(20, 0),
                Spacing = 10,
                VerticalOptions = LayoutOptions.Center
            };
            panel.Children.Add(label);
            panel.Children.Add(entry);
            panel.Children.Add(buttons);

            Content = panel;
        }

        public string DialogText
        {
            get { return (string)GetValue(DialogTextProperty); }
            set { SetValue(DialogTextProperty, value); }
        }

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public string PositiveText
        {
            get { return (string)GetValue(PositiveTextProperty); }
            set { SetValue(PositiveTextProperty, value); }
        }

        public string NegativeText
        {
            get { return (string)GetValue(NegativeTextProperty); }
            set { SetValue(NegativeTextProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public bool AllowEmptyText
        {
            get { return (bool)GetValue(AllowEmptyTextProperty); }
            set { SetValue(AllowEmptyTextProperty, value); }
        }

        /// <summary>
        /// The text in the entry; a longer text than MaxLength is cut to MaxLength.
        /// </summary>
        public string CurrentText
        {
            // This is null until something has been typed or assigned.
            get { return entry.Text; }
            set { entry.Text = value; }
        }

        public Button PositiveButton { get; }

        public Button NegativeButton { get; }

        public void ShowDialog()
        {
            IsVisible = true;
            // Focus moves to the entry so typing can start at once.
            entry.Focus();
        }

        private void HideDialog()
        {
            // The entry gives up focus before the dialog disappears, so a hidden entry does not
            // keep it.
            entry.Unfocus();
            IsVisible = false;
        }

        private void OnPositiveClicked(object sender, EventArgs e)
        {
            // For example, with AllowEmptyText false, null or "   " keeps the dialog open and
            // raises nothing.
            if (!AllowEmptyText && string.IsNullOrWhiteSpace(CurrentText))
            {
                return;
            }

            // Handlers run before hiding and can still read CurrentText. Nothing clears the text
            // afterwards, so the next ShowDialog shows it again.
            PositiveClick?.Invoke(this, EventArgs.Empty);
            HideDialog();
        }

        private void CutToMaxLength()
        {
            var text = entry.Text;
            if (text != null && text.Length > MaxLength)
            {
                // For example, with MaxLength 5, "abcdefg" becomes "abcde". The assignment raises
                // TextChanged, which calls this again and finds that the text fits.
                entry.Text = text.Substring(0, MaxLength);
            }
        }

        private static void OnNegativeTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dialog = (EntryDialog)bindable;
            dialog.NegativeButton.Text = (string)newValue;
            // Null and "" hide the button. White space still shows it, because IsNullOrEmpty is
            // used here rather than IsNullOrWhiteSpace.
            dialog.NegativeButton.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }

        private static void OnMaxLengthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dialog = (EntryDialog)bindable;
            // Besides setting the entry's limit, text that is already too long is cut at once:
            // lowering MaxLength from 10 to 4 turns "abcdefgh" into "abcd".
            dialog.entry.MaxLength = (int)newValue;
            dialog.CutToMaxLength();
        }
    }
}
