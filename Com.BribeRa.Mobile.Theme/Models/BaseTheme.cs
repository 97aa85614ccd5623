using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    /// <summary>
    /// Subclasses supply colours and padding; InitializeTheme turns them into one
    /// ResourceDictionary of values and styles.
    /// </summary>
    public abstract class BaseTheme : ITheme
    {
        #region Abstract Theme-Specific Colors and Padding

        /// <summary>
        /// Gets the color of the primary.
        /// </summary>
        /// <value>The color of the primary.</value>

        public abstract Color PrimaryColor { get; }
        /// <summary>
        /// Gets the color of the primary dark.
        /// </summary>
        /// <value>The color of the primary dark.</value>

        public abstract Color PrimaryColorDark { get; }
        /// <summary>
        /// Gets the color of the accent.
        /// </summary>
        /// <value>The color of the accent.</value>

        public abstract Color AccentColor { get; }
        /// <summary>
        /// Gets the color of the page background.
        /// </summary>
        /// <value>The color of the page background.</value>

        public abstract Color PageBackgroundColor { get; }
        /// <summary>
        /// Gets the color of the header text.
        /// </summary>
        /// <value>The color of the header text.</value>

        public abstract Color HeaderTextColor { get; }
        /// <summary>
        /// Gets the color of the page text.
        /// </summary>
        /// <value>The color of the page text.</value>

        public abstract Color PageTextColor { get; }
        /// <summary>
        /// Gets the color of the button text.
        /// </summary>
        /// <value>The color of the button text.</value>

        public abstract Color ButtonTextColor { get; }
        /// <summary>
        /// Gets the list group header text color.
        /// </summary>
        /// <value>The list group header text color.</value>

        public virtual Color ListGroupHeaderTextColor => PrimaryColor;
        /// <summary>
        /// Gets the list group header background color.
        /// </summary>
        /// <value>The list group header background color.</value>

        public virtual Color ListGroupHeaderBackgroundColor => Color.FromHex("#F9F9F9");
        /// <summary>
        /// Gets the inner padding.
        /// </summary>
        /// <value>The inner padding.</value>

        public abstract int InnerPadding { get; }
        /// <summary>
        /// Gets the outer padding.
        /// </summary>
        /// <value>The outer padding.</value>

        public abstract int OuterPadding { get; }


        /// <summary>
        /// Gets the entry label font size.
        /// </summary>
        /// <value>The entry label font size.</value>
        public virtual int EntryLabelFontSize => 14;
        /// <summary>
        /// Gets the size of the entry font.
        /// </summary>
        /// <value>The size of the entry font.</value>
        public virtual int EntryFontSize => 14;
        /// <summary>
        /// Gets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        public virtual int FontSize => 16;
        /// <summary>
        /// Gets the size of the page header font.
        /// </summary>
        /// <value>The size of the page header font.</value>
        public virtual int PageHeaderFontSize => 18;
        /// <summary>
        /// Gets the size of the copyright font.
        /// </summary>
        /// <value>The size of the copyright font.</value>
        public virtual int CopyrightFontSize => 10;

        /// <summary>
        /// Definitions of Login Page gradient colors
        /// </summary>
        /// <value>The login gradient start.</value>
        public abstract Color LoginGradientStart { get; }
        /// <summary>
        /// Gets the login gradient end.
        /// </summary>
        /// <value>The login gradient end.</value>
        public abstract Color LoginGradientEnd { get; }


        #endregion

        #region Initialize Theme Resources

        /// <summary>
        /// Initializes the theme.
        /// </summary>
        /// <returns>The theme.</returns>
        public ResourceDictionary InitializeTheme()
        {
            // A fresh dictionary is built on every call, so each call gets new Style instances and
            // repeated calls read the virtual properties again.
            var theme = new ResourceDictionary();

            // Theme colors
            theme.Add("PrimaryColor", PrimaryColor);
            // Keys must stay in step with ThemeConstants; ResourceDictionary.Add throws on a
            // duplicate key, so each key may be added only once per call.
            theme.Add("PrimaryDarkColor", PrimaryColorDark);
            theme.Add("AccentColor", AccentColor);
            theme.Add("PageBackground", PageBackgroundColor);
            theme.Add("HeaderText", HeaderTextColor);
            theme.Add("PageText", PageTextColor);
            theme.Add("ButtonText", ButtonTextColor);
            theme.Add("OverlaySolid", Color.FromHex("#939393"));
            // The "AA" prefix is the alpha byte in ARGB hex, giving the same grey as OverlaySolid
            // at about two-thirds opacity.
            theme.Add("OverlayOpaque", Color.FromHex("#AA939393"));

            // Theme-specific list view colors
            theme.Add("ListViewSeparatorColor", Color.FromHex("#E7E7E7"));

            // Theme Padding
            theme.Add("InnerPadding", new Thickness(InnerPadding));
            // Padding is stored as a Thickness, not an int, so it can be bound straight to Padding
            // properties.
            theme.Add("OuterPadding", new Thickness(OuterPadding));

            // BEGIN Theme-Specific Tweaks
            // Special case based upon Platform.  On an iPhone we'll use
            // a particular set of settings.  On all other phone platforms
            // we'll use a different set of settings.

            if (Device.OS == TargetPlatform.iOS)
            {
                // These three keys must be added before the page and frame styles below, which
                // read them back through theme[...]; a lookup of a missing key throws.
                theme.Add("FrameOutlineColor", Color.Silver);
                theme.Add("FrameHasShadow", false);
                // Top inset of 20 on iOS only; the key spelling "ModelTopPadding" is what
                // ThemeConstants.ModalTopPaddingKey holds, so both must change together.
                theme.Add("ModelTopPadding", new Thickness(0, 20, 0, 0));
            }
            else
            {
                theme.Add("FrameOutlineColor", Color.Transparent);
                theme.Add("FrameHasShadow", true);
                // Thickness(0) zeroes all four sides, so modal pages get no extra top padding off
                // iOS.
                theme.Add("ModelTopPadding", new Thickness(0));
            }
            // END Theme-Specific Tweaks

            #region Page Styles

            // Style for modal pages
            var modalPageStyle = new Style(typeof(Page))
            {
                Setters =
                {
                    new Setter
                    {
                        // Uses the property value directly rather than a dynamic resource, so
                        // later changes to the dictionary entry do not reach this style.
                        Property = Page.BackgroundColorProperty,
                        Value = PageBackgroundColor
                    },
                    new Setter
                    {
                        Property = Page.PaddingProperty,
                        Value = theme["ModelTopPadding"]
                    },
                }
            };
            // Keyed styles like this apply only where a control names the key explicitly.
            theme.Add("ModalPage", modalPageStyle);

            // Style for navigation pages
            var navigationPageStyle = new Style(typeof(Page))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Page.BackgroundColorProperty,
                        Value = PageBackgroundColor
                    }
                }
            };
            theme.Add("NavigationPage", navigationPageStyle);

            // Style for the ScrollView Container housed within pages
            var scrollContainerStyle = new Style(typeof(ScrollView))
            {
                Setters =
                {
                    new Setter
                    {
                        // Outer padding is applied to every side, e.g. 16 all round for both
                        // shipped themes.
                        Property = ScrollView.PaddingProperty,
                        Value = new Thickness(OuterPadding)
                    },
                    new Setter
                    {
                        Property = ScrollView.HorizontalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    },
                    new Setter
                    {
                        Property = ScrollView.VerticalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    }
                }
            };
            theme.Add("PageScrollContainer", scrollContainerStyle);

            // Style for the StackLayout containing elements within pages
            var stackContainerStyle = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = StackLayout.PaddingProperty,
                        Value = new Thickness(OuterPadding)
                    },
                    new Setter
                    {
                        Property = StackLayout.HorizontalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    },
                    new Setter
                    {
                        Property = StackLayout.VerticalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    }
                }
            };
            theme.Add("PageStackContainer", stackContainerStyle);

            // Style for the frame containing the grouping of elements as inner content within a page
            var frameContentStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter
                    {
                        // Frames use InnerPadding while the outer containers use OuterPadding, so
                        // content nests one padding inside the other.
                        Property = Frame.PaddingProperty,
                        Value = new Thickness(InnerPadding)
                    },
                    new Setter
                    {
                        Property = Frame.HorizontalOptionsProperty,
                        Value = LayoutOptions.FillAndExpand
                    },
                    new Setter
                    {
                        Property = Frame.VerticalOptionsProperty,
                        Value = LayoutOptions.Fill
                    },
                    new Setter
                    {
                        Property = Frame.OutlineColorProperty,
                        Value = theme["FrameOutlineColor"]
                    },
                    new Setter
                    {
                        Property = Frame.HasShadowProperty,
                        Value = theme["FrameHasShadow"]
                    }
                }
            };
            theme.Add("PageFrameContent", frameContentStyle);

            // Style for the stacklayout containing elements as inner content within a page
            var stackContentStyle = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter
                    {
                        // Frame.PaddingProperty and StackLayout.PaddingProperty both resolve to
                        // Layout.PaddingProperty, so this setter works on a StackLayout.
                        Property = Frame.PaddingProperty,
                        Value = new Thickness(InnerPadding)
                    }
                }
            };
            theme.Add("PageStackContent", stackContentStyle);

            // Style for the Stype of a SectionText in the inner content within a page
            var sectionText = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = HeaderTextColor
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = FontSize
                    }
                }
            };
            theme.Add("SectionText", sectionText);

            // Style for the page header text
            var pageHeaderTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = PageTextColor },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = PageHeaderFontSize }
                }
            };
            theme.Add("PageHeaderText", pageHeaderTextStyle);

            // Style for primary color text
            var primaryColorTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = PrimaryColor },
                    new Setter { Property = Label.FontSizeProperty, Value=FontSize }
                }
            };
            theme.Add("PrimaryColorText", primaryColorTextStyle);

            // Style for primary color background
            var primaryColorBackgroundStyle = new Style(typeof(StackLayout))
            {
                Setters =
                {
                   new Setter {Property= StackLayout.BackgroundColorProperty, Value=PrimaryColor}
                }
            };
            theme.Add("PrimaryColorBackground", primaryColorBackgroundStyle);

            // Style for the header text
            var navHeaderTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = HeaderTextColor },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = FontSize }
                }
            };
            theme.Add("NavHeaderText", navHeaderTextStyle);

            // Style for copyright text
            var copyrightTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontSizeProperty, Value = CopyrightFontSize },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                    new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Center }
                }
            };
            theme.Add("CopyrightText", copyrightTextStyle);

            // Style for error text
            var errorTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.Red },
                    new Setter { Property = Label.FontSizeProperty, Value = FontSize }
                }
            };
            theme.Add("ErrorText", errorTextStyle);

            // Style for list group headers
            var listGrpupHeaderStyle = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter
                    {
                        // Background defaults to a fixed light grey unless a subclass overrides
                        // ListGroupHeaderBackgroundColor.
                        Property = StackLayout.BackgroundColorProperty,
                        Value = ListGroupHeaderBackgroundColor
                    },
                    new Setter
                    {
                        Property = StackLayout.PaddingProperty,
                        Value = new Thickness(16, 8, 16, 8)
                    }
                }
            };
            theme.Add("ListGroupHeader", listGrpupHeaderStyle);

            // Style for list group header text
            var listGroupHeaderTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        // White in both shipped themes; the base default of PrimaryColor would
                        // apply only to a subclass that does not override it.
                        Property = Label.TextColorProperty,
                        Value = ListGroupHeaderTextColor
                    },
                    new Setter
                    {
                        Property = Label.VerticalOptionsProperty,
                        Value = LayoutOptions.CenterAndExpand
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = FontSize
                    }
                }
            };
            theme.Add("ListGroupHeaderText", listGroupHeaderTextStyle);

            // Style for entry labels
            var entryLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = EntryLabelFontSize }
                }
            };
            theme.Add("EntryLabel", entryLabelStyle);

            #endregion

            #region Control Styles

            // Style for secondary buttons
            var secondaryButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = Color.FromHex("F0F0F0")
                    },
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = PrimaryColor
                    }
                }
            };
            theme.Add("SecondaryButton", secondaryButtonStyle);

            // Default style for labels
            var defaultLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = PageTextColor
                    },

                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = FontSize
                    }
                }
            };
            // Added without a key, so it becomes the implicit style for every Label in the
            // dictionary's scope that sets no Style of its own.
            theme.Add(defaultLabelStyle);

            // Default style for buttons
            var primaryColorButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = PrimaryColor
                    },
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = ButtonTextColor
                    }
                }
            };
            // Implicit style: every Button without an explicit style gets the primary background,
            // while SecondaryButton must be chosen by key.
            theme.Add(primaryColorButtonStyle);

            // Default style for frames
            var framedContentStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter
                    {
                        // Same platform values as the keyed frame style, so unstyled frames match
                        // PageFrameContent in outline and shadow.
                        Property = Frame.OutlineColorProperty,
                        Value = theme["FrameOutlineColor"]
                    },
                    new Setter
                    {
                        Property = Frame.HasShadowProperty,
                        Value = theme["FrameHasShadow"]
                    }
                }
            };
            // Only one implicit style per type can be added; a second keyless Frame style would
            // collide on the type-derived key.
            theme.Add(framedContentStyle);

            // Default style for list view separators
            var listViewSeparatorStyle = new Style(typeof(ListView))
            {
                Setters =
                {
                    new Setter
                    {
                        // Read from the dictionary entry added above, so that entry must exist
                        // before this style is built.
                        Property = ListView.SeparatorColorProperty,
                        Value = theme["ListViewSeparatorColor"]
                    }
                }
            };
            theme.Add(listViewSeparatorStyle);

            // Style for entry
            var entryStyle = new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = Entry.FontSizeProperty, Value = EntryFontSize }
                }
            };
            theme.Add(entryStyle);

            #endregion

            // Callers merge or assign this dictionary; nothing here registers it with the
            // application.
            return theme;
        }

        #endregion
    }
}
