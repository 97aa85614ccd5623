// Stand-in for the video e-mail web service (not the real service).
// Usage: dotnet run --project stubs/OnTheGo.Api [-- http://127.0.0.1:5080]
// Data folder: $ONTHEGO_API_DATA, else <temp>/onthego-api-data.
using OnTheGo.Api;

var dataDir = Environment.GetEnvironmentVariable("ONTHEGO_API_DATA");
if (string.IsNullOrWhiteSpace(dataDir))
    dataDir = Path.Combine(Path.GetTempPath(), "onthego-api-data");

var app = ApiServer.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", dataDir);
Console.WriteLine($"OnTheGo.Api (stand-in) listening on {ApiServer.Address(app)}, data in {Path.GetFullPath(dataDir)}");
app.WaitForShutdown();
