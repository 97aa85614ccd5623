// Stand-in for the video e-mail web service (not the real service).
// Starts the service in-process on 127.0.0.1: ApiServer.Start(url, dataDir), then Address(app).
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

namespace OnTheGo.Api;

public static class ApiServer
{
    /// <summary>
    /// Builds the service, maps its routes, starts it and returns the running app.
    /// url: "http://127.0.0.1:&lt;port&gt;" (port 0 picks a free one; "localhost" means 127.0.0.1).
    /// dataDir: where data.json, outbox.json, password-resets.json and uploads/ live.
    /// </summary>
    public static WebApplication Start(string url, string dataDir)
    {
        var uri = new Uri(url);
        if (uri.Scheme != Uri.UriSchemeHttp)
            throw new ArgumentException("Only http:// addresses are served.", nameof(url));
        if (uri.Host != "127.0.0.1" && !uri.Host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("The service binds only to 127.0.0.1.", nameof(url));

        var store = new DataStore(dataDir);

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(ApiServer).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
            Args = Array.Empty<string>(),
        });
        // Ignore appsettings files and ASPNETCORE_* variables of whatever program hosts us.
        builder.Configuration.Sources.Clear();
        builder.Configuration.AddInMemoryCollection();
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        const long maxUpload = 520L * 1024 * 1024; // the app refuses files over 519045120 bytes
        builder.WebHost.UseUrls($"http://127.0.0.1:{uri.Port}"); // whatever ASPNETCORE_URLS says
        builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = maxUpload);
        builder.Services.Configure<FormOptions>(options => options.MultipartBodyLengthLimit = maxUpload);
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        Routes.Map(app, store);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The address the running app is bound to, e.g. "http://127.0.0.1:41234".</summary>
    public static string Address(WebApplication app)
    {
        var feature = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
        var address = feature?.Addresses.FirstOrDefault()
                      ?? throw new InvalidOperationException("The service is not listening.");
        return address.TrimEnd('/');
    }
}
