// Example: the theme library builds a resource dictionary of colours and styles.
// Run: dotnet run examples/theme.cs
#:project ../stubs/OnTheGo.Host/OnTheGo.Host.csproj
#:project ../Com.BribeRa.Mobile.Theme/Com.BribeRa.Mobile.Theme.csproj
using Com.BribeRa.Mobile.Theme;
using Com.BribeRa.Mobile.Theme.Models;
using Com.BribeRa.Mobile.Theme.Provider;
using OnTheGo.Host;
using Xamarin.Forms;

Phone.Init(); // Device.OS, read by the theme, needs a platform
var theme = Phone.Run(() => ThemeProvider.GetTheme(ThemeType.BribeRaGreen).InitializeTheme());
Console.WriteLine($"PrimaryColor: {((Color)theme[ThemeConstants.PrimaryColorKey]).ToHex()}");
Console.WriteLine($"OuterPadding: {((Thickness)theme[ThemeConstants.OuterPaddingKey]).Left}");
Console.WriteLine($"{theme.Count} entries, styles: {string.Join(", ", theme.Where(e => e.Value is Style).Select(e => e.Key))}");
