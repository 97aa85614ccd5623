namespace Com.BribeRa.Mobile.Theme
{
    /// <summary>
    /// String keys into the dictionary built by BaseTheme.InitializeTheme; each value must equal
    /// the literal used there or lookups throw.
    /// </summary>
    public static class ThemeConstants
    {
        // The Theme consists of a complete theme and padding/font/color attributes, and Style elements.
        // The theme styles can be accessed via a theme attribute such as theme["PageBackground], and the
        // individual styles are constructed within the theme dictionary itself under a respective name
        // such as theme["ButtonText"]

        // Theme Attribute Keys
        public const string PrimaryColorKey = "PrimaryColor";
        public const string PrimaryDarkColorKey = "PrimaryDarkColor";
        public const string AccentColorKey = "AccentColor";
        public const string BackgroundColorKey = "PageBackground";
        public const string HeaderTextColorKey = "HeaderText";
        public const string PageTextColorKey = "PageText";
        public const string ButtonTextColorKey = "ButtonText";
        public const string OverlaySolidColorKey = "OverlaySolid";
        public const string OverlayOpaqueColorKey = "OverlayOpaque";
        public const string ListViewSeparatorColorKey = "ListViewSeparatorColor";
        public const string InnerPaddingKey = "InnerPadding";
        public const string OuterPaddingKey = "OuterPadding";

        // Style Keys
        public const string FrameOutlineColorKey = "FrameOutlineColor";
        public const string FrameHasShadowKey = "FrameHasShadow";
        /// <summary>
        /// The value is spelled "ModelTopPadding" to match the key InitializeTheme adds; changing
        /// only one side breaks the lookup.
        /// </summary>
        public const string ModalTopPaddingKey = "ModelTopPadding";
        public const string ModalPageKey = "ModalPage";
        public const string NavigationPageKey = "NavigationPage";
        public const string PageScrollContainerKey = "PageScrollContainer";
        public const string PageStackContainerKey = "PageStackContainer";
        public const string PageFrameContentKey = "PageFrameContent";
        public const string PageStackContentKey = "PageStackContent";
        public const string SectionTextKey = "SectionText";
        public const string PageHeaderTextKey = "PageHeaderText";
        public const string PrimaryColorTextKey = "PrimaryColorText";
        public const string NavHeaderTextKey = "NavHeaderText";
        public const string CopyrightTextKey = "CopyrightText";
        public const string ErrorTextKey = "ErrorText";
        public const string ListGroupHeaderTextKey = "ListGroupHeaderText";
        public const string ListGroupHeaderKey = "ListGroupHeader";
        public const string PrimaryColorBackgroundKey = "PrimaryColorBackground";
        public const string EntryLabelKey = "EntryLabel";
        /// <summary>
        /// Implicit styles for Label, Button, Frame, ListView and Entry have no key here because
        /// they are added by type.
        /// </summary>
        public const string SecondaryButtonKey = "SecondaryButton";
    }
}
