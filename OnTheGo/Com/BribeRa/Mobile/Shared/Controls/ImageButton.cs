/*
 * Subclasses Button without adding behavior, giving styles a distinct type to target.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Shared.Controls
{
    public class ImageButton : Button
    {
        public ImageButton(){}
    }
}
