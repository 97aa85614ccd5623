// Stand-in for the video e-mail web service (not the real service).
// Keeps the service's data in <dataDir>/data.json (first copied from seed.json) and appends
// sent e-mails and password-reset requests to their own files. All access goes through Gate.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OnTheGo.Api;

public sealed class DataStore
{
    public static readonly JsonSerializerOptions Json = new() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Hold this lock while reading or changing Data and while writing any file.</summary>
    public object Gate { get; } = new();
    public ServiceData Data { get; }
    public string DataDir { get; }
    public string UploadsDir => Path.Combine(DataDir, "uploads");

    string DataFile => Path.Combine(DataDir, "data.json");
    string OutboxFile => Path.Combine(DataDir, "outbox.json");
    string ResetsFile => Path.Combine(DataDir, "password-resets.json");

    public DataStore(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
        Directory.CreateDirectory(UploadsDir);
        if (!File.Exists(DataFile))
            File.Copy(FindSeed(), DataFile);
        Data = JsonSerializer.Deserialize<ServiceData>(File.ReadAllText(DataFile), Json)
               ?? throw new InvalidDataException($"{DataFile} holds no data.");
        FixNextIds();
    }

    static string FindSeed()
    {
        foreach (var dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(DataStore).Assembly.Location) })
        {
            if (string.IsNullOrEmpty(dir)) continue;
            var path = Path.Combine(dir, "seed.json");
            if (File.Exists(path)) return path;
        }
        throw new FileNotFoundException("seed.json was not found next to OnTheGo.Api.dll.");
    }

    /// <summary>Makes sure the id counters are past every id already in use.</summary>
    void FixNextIds()
    {
        var groups = Data.ContactGroups.Values.SelectMany(g => g).ToList();
        Data.NextIds.Video = Math.Max(Data.NextIds.Video,
            Data.UserVideos.Values.SelectMany(v => v).Select(v => v.Id + 1).DefaultIfEmpty(5001).Max());
        Data.NextIds.Group = Math.Max(Data.NextIds.Group, groups.Select(g => g.Id + 1).DefaultIfEmpty(401).Max());
        Data.NextIds.Contact = Math.Max(Data.NextIds.Contact,
            groups.SelectMany(g => g.Contacts).Select(c => c.Id + 1).DefaultIfEmpty(601).Max());
    }

    public int NewVideoId()
    {
        while (Data.CorporateVideos.Any(v => v.Id == Data.NextIds.Video)) Data.NextIds.Video++;
        return Data.NextIds.Video++;
    }

    public int NewGroupId() => Data.NextIds.Group++;
    public int NewContactId() => Data.NextIds.Contact++;

    public static string Key(int memberId) => memberId.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public List<T> ListFor<T>(Dictionary<string, List<T>> perMember, int memberId)
    {
        if (!perMember.TryGetValue(Key(memberId), out var list))
        {
            list = new List<T>();
            perMember[Key(memberId)] = list;
        }
        return list;
    }

    /// <summary>Writes data.json. Call with Gate held.</summary>
    public void Save() => WriteAtomically(DataFile, JsonSerializer.Serialize(Data, Json));

    /// <summary>Appends one entry to outbox.json.</summary>
    public void AppendOutbox(JsonObject entry) => AppendToArray(OutboxFile, entry);

    /// <summary>Appends one entry to password-resets.json.</summary>
    public void AppendPasswordReset(JsonObject entry) => AppendToArray(ResetsFile, entry);

    void AppendToArray(string file, JsonObject entry)
    {
        lock (Gate)
        {
            JsonArray array = new();
            if (File.Exists(file))
            {
                var text = File.ReadAllText(file);
                if (!string.IsNullOrWhiteSpace(text))
                    array = JsonNode.Parse(text) as JsonArray ?? new JsonArray();
            }
            array.Add(entry);
            WriteAtomically(file, array.ToJsonString(Json));
        }
    }

    static void WriteAtomically(string file, string text)
    {
        var temp = file + ".tmp";
        File.WriteAllText(temp, text);
        File.Move(temp, file, overwrite: true);
    }
}
