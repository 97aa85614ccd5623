/*
 * Shows a Xamarin.Forms page whose XAML bindings read from the VideoEmail passed to its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OnTheGo.Models;
using OnTheGo.Extensions;

namespace OnTheGo.Pages
{
    public partial class SenderPage : ContentPage
    {
        public SenderPage (VideoEmail videoEmail)
        {
			InitializeComponent ();

			BindingContext = videoEmail;
        }
    }
}
