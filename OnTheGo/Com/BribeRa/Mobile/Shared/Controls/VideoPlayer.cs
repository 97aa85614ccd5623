/*
 * A Xamarin.Forms view that holds a bindable URL string and hands playback control to whatever
 * code is attached to it. Start invokes the StartAction delegate, and Exit raises ExitPlayer with
 * this view as sender. Each does nothing when nothing is attached.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Shared.Controls
{
    public class VideoPlayer : View
    {
        /// <summary>
        /// Defaults to an empty string and binds one way, from the source to the view.
        /// </summary>
        public static readonly BindableProperty UrlSourceProperty =
            BindableProperty.Create(
                propertyName: "UrlSource",
                returnType: typeof(string),
                declaringType: typeof(VideoPlayer),
                defaultValue: "",
                defaultBindingMode: BindingMode.OneWay);

        public string UrlSource
        {
            get { return (string)GetValue(UrlSourceProperty); }
            set { SetValue(UrlSourceProperty, value); }
        }

        public Action StartAction;
        public event ExitHandler ExitPlayer;

        public VideoPlayer()
        {
        }

        public void Start()
        {
            if (StartAction != null)
            {
                StartAction();
            }
        }

        public void Exit()
        {
            if (ExitPlayer != null)
            {
                ExitPlayer(this, new EventArgs());
            }
        }
    }
}
