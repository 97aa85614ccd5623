// Stand-in for FFImageLoading.Forms (CachedImage): an Image whose platform renderer loads,
// downsamples, caches and transforms the picture. Here it is a plain Xamarin.Forms Image carrying
// the settings the app gives it; loading the image is the renderer's job, so there is no loading code.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty TransparencyEnabledProperty =
            BindableProperty.Create(nameof(TransparencyEnabled), typeof(bool), typeof(CachedImage), true);

        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<object>), typeof(CachedImage),
                defaultValueCreator: bindable => new List<object>());

        /// <summary>True: decode the picture at the size of the view, not at its full size.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        /// <summary>False: decode without an alpha channel.</summary>
        public bool TransparencyEnabled
        {
            get => (bool)GetValue(TransparencyEnabledProperty);
            set => SetValue(TransparencyEnabledProperty, value);
        }

        /// <summary>Transformations the renderer applies to the picture, in order (e.g. CircleTransformation).</summary>
        public List<object> Transformations
        {
            get => (List<object>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}
