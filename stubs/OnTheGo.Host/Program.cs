// Stand-in for the phone: starts the service stand-in (unless ONTHEGO_API_URL names one already
// running), builds App on the platform stand-in as the Android project does, raises start and
// appearing, and prints the screen. Then it takes a user's input, from the arguments and then
// from standard input, one command a line:
//   type <field> <text>   tap <item>   answer <button>   back   menu   home   screen   quit
// A field or item is named by its name on the page or by the text it shows.
using System;
using System.IO;
using OnTheGo;
using OnTheGo.Api;
using OnTheGo.Host;

Console.OutputEncoding = System.Text.Encoding.UTF8;
if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ONTHEGO_API_URL")))
{
    var apiData = Environment.GetEnvironmentVariable("ONTHEGO_API_DATA");
    var api = ApiServer.Start("http://127.0.0.1:0", string.IsNullOrEmpty(apiData) ? Path.Combine(Path.GetTempPath(), "onthego-api-data") : apiData);
    Environment.SetEnvironmentVariable("ONTHEGO_API_URL", ApiServer.Address(api));
}

PhoneApp.Start();
Phone.WaitIdle();
Console.WriteLine(Screen.Describe());

foreach (var line in args) Run(line);
string input;
while (!Console.IsInputRedirected || Console.In.Peek() >= 0)
{
    Console.Write("> ");
    if ((input = Console.ReadLine()) == null || !Run(input)) break;
}

static bool Run(string line)
{
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) return true;
    try
    {
        switch (words[0].ToLowerInvariant())
        {
            case "quit": case "exit": return false;
            case "type" when words.Length == 3: Screen.Type(words[1], words[2]); break;
            case "type" when words.Length == 2: Screen.Type(words[1], ""); break;
            case "tap": Screen.Tap(line.Trim().Substring(4).Trim()); break;
            case "answer": Phone.Answer(line.Trim().Substring(7).Trim()); break;
            case "back": Screen.Back(); break;
            case "menu": Screen.Menu(); break;
            case "home": Phone.LeaveAndReturn(); break;
            case "screen": break;
            default: Console.WriteLine("commands: type <field> <text> | tap <item> | answer <button> | back | menu | home | screen | quit"); return true;
        }
    }
    catch (InvalidOperationException e)
    {
        Console.WriteLine(e.Message);
        return true;
    }
    Phone.WaitIdle();
    Console.WriteLine(Screen.Describe());
    return true;
}
