/*
 * Resolves a XAML Text key to a localized string from the app's embedded resource set, using the
 * culture read when the extension is created. A null key gives an empty string, and an unknown key
 * is shown as written.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "OnTheGo.Resources.AppResources";

        public TranslateExtension()
        {
            // Read once here, so a later change to AppResources.Culture does not affect an
            // extension that already exists.
            ci = Resources.AppResources.Culture;
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            ResourceManager resourceManager = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resourceManager.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
