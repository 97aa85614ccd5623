using Xamarin.Forms;

namespace BribeRa.Mobile.Controls
{
    /// <summary>
    /// A Button of its own type, so a theme can give it implicit styles that plain Buttons do not
    /// pick up.
    /// </summary>
    public class EnhancedButton : Button
    {
    }
}
