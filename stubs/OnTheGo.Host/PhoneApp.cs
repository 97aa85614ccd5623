// Stand-in for the app's Android project: what its main activity does at launch.
using OnTheGo;
using Xamarin.Forms;

namespace OnTheGo.Host
{
    public static class PhoneApp
    {
        /// <summary>Forms.Init, the device services, then LoadApplication(new App()).</summary>
        public static App Start()
        {
            Phone.Init();
            var app = Phone.Run(() =>
            {
                DeviceServices.Register();
                return new App();
            });
            Phone.Start(app);
            return app;
        }
    }
}
