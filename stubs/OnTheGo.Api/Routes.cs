// Stand-in for the video e-mail web service (not the real service).
// The routes the app calls (paths only; the app's host names are not ours) and what they do.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace OnTheGo.Api;

public static class Routes
{
    const string SessionExpired = "Your session has expired.";
    const string BadSignIn = "Invalid member id or password.";

    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly Regex EmailPattern = new(@"^[^@\s,;<>""]+@[^@\s,;<>""]+\.[^@\s,;<>"".]+$", RegexOptions.CultureInvariant);

    public static void Map(WebApplication app, DataStore store)
    {
        app.Use(CatchErrors);

        // Sign-in, token check, password reset: no token needed.
        app.MapPost("/auth-token", Handler(ctx => SignIn(ctx, store)));
        app.MapGet("/auth-token/{token}", (string token) => MemberOfToken(token, store));
        app.MapMethods("/secure/app/login/_pwd.asp", new[] { "POST", "GET" }, Handler(ctx => ResetPassword(ctx, store)));

        // The member's own details.
        app.MapPut("/user", Handler(ctx => UpdateUser(ctx, store)));
        app.MapPut("/account", Handler(ctx => UpdateAccount(ctx, store)));

        // Templates.
        app.MapGet("/video-email/categories", (HttpContext ctx) => WithMember(ctx, store, null, m => List(ctx, store.Data.TemplateCategories)));
        app.MapGet("/video-email/templates", (HttpContext ctx) => WithMember(ctx, store, null, m => Templates(ctx, store)));
        app.MapGet("/user/{id:int}/video-email/templates/custom", (HttpContext ctx, int id) =>
            WithMember(ctx, store, id, m => List(ctx, store.ListFor(store.Data.CustomTemplates, id))));
        app.MapGet("/user/{id:int}/video-email/templates/saved", (HttpContext ctx, int id) =>
            WithMember(ctx, store, id, m => List(ctx, store.ListFor(store.Data.SavedTemplates, id))));

        // Contacts.
        app.MapGet("/user/{id:int}/contacts/groups", (HttpContext ctx, int id) =>
            WithMember(ctx, store, id, m => List(ctx, store.ListFor(store.Data.ContactGroups, id))));
        app.MapPost("/user/{id:int}/contacts", (HttpContext ctx, int id) => ImportContacts(ctx, store, id));

        // Videos.
        app.MapGet("/corporate/files/videos", (HttpContext ctx) => WithMember(ctx, store, null, m => List(ctx, store.Data.CorporateVideos)));
        app.MapGet("/user/{id:int}/files/videos", (HttpContext ctx, int id) =>
            WithMember(ctx, store, id, m => List(ctx, store.ListFor(store.Data.UserVideos, id))));
        app.MapPost("/user/{id:int}/files/videos", (HttpContext ctx, int id) => UploadVideo(ctx, store, id));
        app.MapPost("/user/{id:int}/files/videos/{videoId:int}", (HttpContext ctx, int id, int videoId) => RenameVideo(ctx, store, id, videoId));
        app.MapDelete("/user/{id:int}/files/videos/{videoId:int}", (HttpContext ctx, int id, int videoId) => DeleteVideo(ctx, store, id, videoId));

        // Send a video e-mail. The app writes the path with a trailing slash; routing matches
        // this pattern with and without it.
        app.MapPost("/user/{id:int}/video-email", (HttpContext ctx, int id) => SendVideoEmail(ctx, store, id));

        app.MapFallback("{*path}", (HttpContext ctx) =>
            Error(404, $"No such address: {ctx.Request.Method} {ctx.Request.Path}"));
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// Typed as Delegate so that minimal APIs write the returned result (a lambda taking only an
    /// HttpContext and returning a Task would otherwise be taken as a RequestDelegate).
    /// </summary>
    static Delegate Handler(Func<HttpContext, Task<IResult>> handler) => handler;

    static IResult Error(int status, string message) => Results.Json(new ErrorView { Message = message }, Out, statusCode: status);
    static IResult Json(object value) => Results.Json(value, Out);
    static IResult Empty() => Results.Ok();

    static async Task CatchErrors(HttpContext ctx, Func<Task> next)
    {
        try
        {
            await next();
        }
        catch (Exception e) when (!ctx.Response.HasStarted)
        {
            var (status, message) = e switch
            {
                BadHttpRequestException b => (b.StatusCode, b.Message),
                InvalidDataException d => (400, d.Message),
                _ => (500, "The service failed: " + e.Message),
            };
            ctx.Response.Clear();
            ctx.Response.StatusCode = status;
            await ctx.Response.WriteAsJsonAsync(new ErrorView { Message = message }, Out);
        }
    }

    static bool IsEmail(string? s) => !string.IsNullOrWhiteSpace(s) && EmailPattern.IsMatch(s.Trim());

    static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    /// <summary>The list, cut to ?limit=N when N is a positive number.</summary>
    static IResult List<T>(HttpContext ctx, IEnumerable<T> items)
    {
        if (int.TryParse(ctx.Request.Query["limit"], out var limit) && limit > 0)
            items = items.Take(limit);
        return Json(items.ToList());
    }

    static async Task<IFormCollection?> ReadForm(HttpRequest request) =>
        request.HasFormContentType ? await request.ReadFormAsync() : null;

    /// <summary>
    /// The member of the request's bearer token (null and a 401 when there is none), and when
    /// pathMemberId is given, a 403 when it is not that member. Call with store.Gate held.
    /// </summary>
    static MemberRecord? Authorize(HttpContext ctx, DataStore store, int? pathMemberId, out IResult? error)
    {
        error = null;
        string header = ctx.Request.Headers.Authorization.ToString().Trim();
        string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
        var record = token.Length == 0 ? null : store.Data.Tokens.FirstOrDefault(t => t.Token == token);
        var member = record == null ? null : store.Data.Members.FirstOrDefault(m => m.Id == record.MemberId);
        if (member == null)
        {
            error = Error(401, SessionExpired);
            return null;
        }
        if (pathMemberId.HasValue && pathMemberId.Value != member.Id)
        {
            error = Error(403, "You may only reach your own data.");
            return null;
        }
        return member;
    }

    /// <summary>Runs action for the signed-in member, all under the store's lock.</summary>
    static IResult WithMember(HttpContext ctx, DataStore store, int? pathMemberId, Func<MemberRecord, IResult> action)
    {
        lock (store.Gate)
        {
            var member = Authorize(ctx, store, pathMemberId, out var error);
            return member == null ? error! : action(member);
        }
    }

    static bool TryGetInt(JsonNode? node, out int value)
    {
        value = 0;
        if (node is not JsonValue v) return false;
        if (v.TryGetValue(out int i)) { value = i; return true; }
        if (v.TryGetValue(out long l) && l is >= int.MinValue and <= int.MaxValue) { value = (int)l; return true; }
        if (v.TryGetValue(out double d) && d == Math.Floor(d) && d is >= int.MinValue and <= int.MaxValue) { value = (int)d; return true; }
        return v.TryGetValue(out string? s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    static bool TryGetString(JsonNode? node, out string? value)
    {
        value = null;
        if (node is JsonValue v && v.TryGetValue(out string? s)) { value = s; return true; }
        return false;
    }

    static async Task<JsonObject?> ReadJsonObject(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        try
        {
            return JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static List<string> SplitList(string? text) =>
        (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    // ---------------------------------------------------------------- sign-in

    static async Task<IResult> SignIn(HttpContext ctx, DataStore store)
    {
        var form = await ReadForm(ctx.Request);
        string account = form?["accountNumber"].ToString().Trim() ?? "";
        string password = form?["password"].ToString() ?? "";
        if (account.Length == 0 || password.Length == 0)
            return Error(400, "Member id and password are required.");
        int? timeout = int.TryParse(form?["timeout"], out var t) ? t : null;

        lock (store.Gate)
        {
            var member = store.Data.Members.FirstOrDefault(m =>
                m.AccountNumber == account || m.Id.ToString(CultureInfo.InvariantCulture) == account);
            if (member == null || member.Password != password)
                return Error(401, BadSignIn);

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            store.Data.Tokens.Add(new TokenRecord { Token = token, MemberId = member.Id, IssuedAt = Now(), Timeout = timeout });
            store.Save();
            return Json(new AuthTokenView { Token = token, User = MemberView.From(member) });
        }
    }

    static IResult MemberOfToken(string token, DataStore store)
    {
        lock (store.Gate)
        {
            var record = store.Data.Tokens.FirstOrDefault(t => t.Token == token);
            var member = record == null ? null : store.Data.Members.FirstOrDefault(m => m.Id == record.MemberId);
            return member == null ? Error(401, SessionExpired) : Json(MemberView.From(member));
        }
    }

    static async Task<IResult> ResetPassword(HttpContext ctx, DataStore store)
    {
        var form = await ReadForm(ctx.Request);
        string uid = form?["uid"].ToString().Trim() ?? "";
        if (uid.Length == 0) uid = ctx.Request.Query["uid"].ToString().Trim();
        if (uid.Length == 0)
            return Error(400, "Enter your member id.");
        store.AppendPasswordReset(new JsonObject
        {
            ["uid"] = uid,
            ["at"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
        });
        return Empty();
    }

    // ---------------------------------------------------------------- member details

    static async Task<IResult> UpdateUser(HttpContext ctx, DataStore store)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, null, out var denied) == null) return denied!;

        var body = await ReadJsonObject(ctx.Request);
        if (body == null)
            return Error(400, "The request body must be a JSON object.");

        lock (store.Gate)
        {
            var member = Authorize(ctx, store, null, out var error);
            if (member == null) return error!;
            if (!TryGetInt(body["id"], out var id))
                return Error(400, "The member id is missing.");
            if (id != member.Id)
                return Error(403, "You may only change your own details.");

            string? name = null, email = null, phone = null, password = null;
            bool setPhone = false;
            if (body.ContainsKey("name"))
            {
                if (!TryGetString(body["name"], out name) || string.IsNullOrWhiteSpace(name))
                    return Error(400, "The name cannot be empty.");
                name = name.Trim();
            }
            if (body.ContainsKey("email"))
            {
                TryGetString(body["email"], out email);
                if (!IsEmail(email))
                    return Error(400, $"'{email}' is not a valid e-mail address.");
                email = email!.Trim();
            }
            if (body.TryGetPropertyValue("phone", out var phoneNode))
            {
                setPhone = true;
                if (phoneNode != null && !TryGetString(phoneNode, out phone))
                    return Error(400, "The phone number must be text or null.");
                phone = string.IsNullOrWhiteSpace(phone) ? "" : phone.Trim();
            }
            if (body.ContainsKey("password"))
            {
                if (!TryGetString(body["password"], out password) || string.IsNullOrWhiteSpace(password))
                    return Error(400, "The new password cannot be empty.");
                TryGetString(body["oldPassword"], out var oldPassword);
                if (oldPassword != member.Password)
                    return Error(400, "The current password is incorrect.");
            }

            if (name != null) member.Name = name;
            if (email != null) member.EmailAddress = email;
            if (setPhone) member.PhoneNumber = phone;
            if (password != null) member.Password = password;
            store.Save();
            return Json(MemberView.From(member));
        }
    }

    static async Task<IResult> UpdateAccount(HttpContext ctx, DataStore store)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, null, out var denied) == null) return denied!;

        var body = await ReadJsonObject(ctx.Request);
        if (body == null)
            return Error(400, "The request body must be a JSON object.");

        lock (store.Gate)
        {
            var member = Authorize(ctx, store, null, out var error);
            if (member == null) return error!;
            if (!TryGetInt(body["id"], out var id))
                return Error(400, "The account id is missing.");
            if (id != member.Account.Id)
                return Error(403, "You may only change your own account.");
            if (body.ContainsKey("name"))
            {
                if (!TryGetString(body["name"], out var name) || string.IsNullOrWhiteSpace(name))
                    return Error(400, "The business name cannot be empty.");
                member.Account.Name = name.Trim();
                store.Save();
            }
            return Json(new AccountRecord { Id = member.Account.Id, Name = member.Account.Name });
        }
    }

    // ---------------------------------------------------------------- templates

    /// <summary>Templates of filters[category_id] and, when above 0, filters[subcategory_id].</summary>
    static IResult Templates(HttpContext ctx, DataStore store)
    {
        IEnumerable<TemplateRecord> items = store.Data.Templates;
        string category = ctx.Request.Query["filters[category_id]"].ToString();
        string subcategory = ctx.Request.Query["filters[subcategory_id]"].ToString();
        if (category.Length > 0)
        {
            if (!int.TryParse(category, out var categoryId))
                return Error(400, "filters[category_id] must be a number.");
            items = items.Where(t => t.CategoryId == categoryId);
        }
        if (subcategory.Length > 0)
        {
            if (!int.TryParse(subcategory, out var subcategoryId))
                return Error(400, "filters[subcategory_id] must be a number.");
            if (subcategoryId > 0)
                items = items.Where(t => t.SubcategoryId == subcategoryId);
        }
        return List(ctx, items);
    }

    // ---------------------------------------------------------------- contacts

    sealed class ImportedContact
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")] public string? Name { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("email_address")] public string? EmailAddress { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("phone")] public string? Phone { get; set; }
    }

    /// <summary>Each posted contact becomes a new contact in the member's group "Imported".</summary>
    static async Task<IResult> ImportContacts(HttpContext ctx, DataStore store, int memberId)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, memberId, out var denied) == null) return denied!;

        var form = await ReadForm(ctx.Request);
        string text = form?["contacts"].ToString() ?? "";
        if (string.IsNullOrWhiteSpace(text))
            return Error(400, "No contacts were sent.");
        List<ImportedContact>? posted;
        try
        {
            posted = JsonSerializer.Deserialize<List<ImportedContact>>(text);
        }
        catch (JsonException)
        {
            return Error(400, "The contacts must be a JSON array.");
        }
        if (posted == null || posted.Count == 0)
            return Error(400, "No contacts were sent.");
        foreach (var c in posted)
        {
            if (c == null || !IsEmail(c.EmailAddress))
                return Error(400, $"The contact '{c?.Name}' has no valid e-mail address ('{c?.EmailAddress}').");
        }

        lock (store.Gate)
        {
            var member = Authorize(ctx, store, memberId, out var error);
            if (member == null) return error!;
            var groups = store.ListFor(store.Data.ContactGroups, memberId);
            var group = groups.FirstOrDefault(g => g.Name == "Imported");
            if (group == null)
            {
                group = new ContactGroupRecord { Id = store.NewGroupId(), Name = "Imported" };
                groups.Add(group);
            }
            var created = new List<ContactRecord>();
            foreach (var c in posted)
            {
                var email = c.EmailAddress!.Trim();
                var contact = new ContactRecord
                {
                    Id = store.NewContactId(),
                    UserId = memberId,
                    Name = string.IsNullOrWhiteSpace(c.Name) ? email : c.Name.Trim(),
                    EmailAddress = email,
                    GroupId = group.Id,
                };
                group.Contacts.Add(contact);
                created.Add(contact);
            }
            store.Save();
            return Json(created);
        }
    }

    // ---------------------------------------------------------------- user videos

    static string SafeFileName(string? name)
    {
        var baseName = Path.GetFileName(name ?? "");
        var safe = new string(baseName.Select(ch => char.IsAsciiLetterOrDigit(ch) || ch is '.' or '-' or '_' ? ch : '_').ToArray()).Trim('.');
        return safe.Length == 0 ? "video.mp4" : safe;
    }

    static async Task<IResult> UploadVideo(HttpContext ctx, DataStore store, int memberId)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, memberId, out var denied) == null) return denied!;

        if (!ctx.Request.HasFormContentType)
            return Error(400, "Send the video as multipart/form-data.");
        var form = await ctx.Request.ReadFormAsync();
        var file = form.Files.FirstOrDefault();
        if (file == null)
            return Error(400, "No video file was sent.");
        if (file.Length == 0)
            return Error(400, "The video file is empty.");
        string title = form["name"].ToString().Trim();
        if (title.Length == 0)
            title = Path.GetFileNameWithoutExtension(file.FileName) is { Length: > 0 } n ? n : "Video";

        int videoId;
        lock (store.Gate)
            videoId = store.NewVideoId();

        string stored = $"{memberId}-{videoId}-{SafeFileName(file.FileName)}";
        await using (var target = File.Create(Path.Combine(store.UploadsDir, stored)))
            await file.CopyToAsync(target);

        lock (store.Gate)
        {
            var video = new UserVideoRecord
            {
                Id = videoId,
                FileName = stored,
                FileLocation = $"http://users.example.com/{memberId}/{stored}",
                Name = title,
                CreatedAt = Now(),
                Duration = 0,
                Thumbnail = $"http://cdn.example.com/thumbs/{memberId}/{Path.GetFileNameWithoutExtension(stored)}.png",
            };
            store.ListFor(store.Data.UserVideos, memberId).Add(video);
            store.Save();
            return Json(video);
        }
    }

    static async Task<IResult> RenameVideo(HttpContext ctx, DataStore store, int memberId, int videoId)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, memberId, out var denied) == null) return denied!;

        var form = await ReadForm(ctx.Request);
        string name = form?["name"].ToString().Trim() ?? "";
        if (name.Length == 0)
            return Error(400, "Enter a name for the video.");

        lock (store.Gate)
        {
            var video = store.ListFor(store.Data.UserVideos, memberId).FirstOrDefault(v => v.Id == videoId);
            if (video == null)
                return Error(404, $"Video {videoId} was not found.");
            video.Name = name;
            store.Save();
            return Json(video);
        }
    }

    static IResult DeleteVideo(HttpContext ctx, DataStore store, int memberId, int videoId)
    {
        lock (store.Gate)
        {
            if (Authorize(ctx, store, memberId, out var denied) == null) return denied!;
            var videos = store.ListFor(store.Data.UserVideos, memberId);
            var video = videos.FirstOrDefault(v => v.Id == videoId);
            if (video == null)
                return Error(404, $"Video {videoId} was not found.");
            videos.Remove(video);
            var upload = Path.Combine(store.UploadsDir, Path.GetFileName(video.FileName));
            if (video.FileName.Length > 0 && File.Exists(upload))
                File.Delete(upload);
            store.Save();
            return Empty();
        }
    }

    // ---------------------------------------------------------------- sending

    static async Task<IResult> SendVideoEmail(HttpContext ctx, DataStore store, int memberId)
    {
        lock (store.Gate)
            if (Authorize(ctx, store, memberId, out var denied) == null) return denied!;

        var form = await ReadForm(ctx.Request);
        if (form == null)
            return Error(400, "Send the video e-mail as form fields.");
        string Field(string key) => form[key].ToString().Trim();

        lock (store.Gate)
        {
            var member = Authorize(ctx, store, memberId, out var error);
            if (member == null) return error!;

            // Videos: the member's own or the corporate ones.
            var videoIds = new List<int>();
            foreach (var text in SplitList(Field("videos")))
            {
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var vid))
                    return Error(400, $"'{text}' is not a video id.");
                bool known = store.ListFor(store.Data.UserVideos, memberId).Any(v => v.Id == vid)
                             || store.Data.CorporateVideos.Any(v => v.Id == vid);
                if (!known)
                    return Error(400, $"Video {vid} was not found.");
                videoIds.Add(vid);
            }
            if (videoIds.Count == 0)
                return Error(400, "Choose at least one video.");

            string template = Field("template");
            if (template.Replace(",", "").Trim().Length == 0)
                return Error(400, "Choose a template.");
            string subject = Field("subject"), message = Field("message"), name = Field("name");
            if (subject.Length == 0) return Error(400, "Enter a subject.");
            if (message.Length == 0) return Error(400, "Enter a message.");
            if (name.Length == 0) return Error(400, "Enter the sender's name.");
            string banner = Field("show_trial_banner");
            if (banner.Length > 0 && banner != "0" && banner != "1")
                return Error(400, "show_trial_banner must be 0 or 1.");
            string senderEmail = Field("email_address");
            if (senderEmail.Length > 0 && !IsEmail(senderEmail))
                return Error(400, $"'{senderEmail}' is not a valid sender e-mail address.");

            // Recipients: typed addresses, the member's contact ids and groups.
            var recipients = SplitList(Field("recipients"));
            var groupTexts = SplitList(Field("groups"));
            if (recipients.Count == 0 && groupTexts.Count == 0)
                return Error(400, "Choose at least one recipient or group.");
            var groups = store.ListFor(store.Data.ContactGroups, memberId);
            var addresses = new List<string>();
            void AddAddress(string a)
            {
                if (!addresses.Contains(a, StringComparer.OrdinalIgnoreCase)) addresses.Add(a);
            }
            var contactIds = new List<int>();
            foreach (var r in recipients)
            {
                if (int.TryParse(r, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cid))
                {
                    var contact = groups.SelectMany(g => g.Contacts).FirstOrDefault(c => c.Id == cid);
                    if (contact == null)
                        return Error(400, $"Contact {cid} was not found.");
                    contactIds.Add(cid);
                    AddAddress(contact.EmailAddress);
                }
                else if (IsEmail(r))
                {
                    AddAddress(r);
                }
                else
                {
                    return Error(400, $"'{r}' is not a valid e-mail address.");
                }
            }
            var groupIds = new List<int>();
            foreach (var g in groupTexts)
            {
                if (!int.TryParse(g, NumberStyles.Integer, CultureInfo.InvariantCulture, out var gid))
                    return Error(400, $"'{g}' is not a group id.");
                var group = groups.FirstOrDefault(x => x.Id == gid);
                if (group == null)
                    return Error(400, $"Group {gid} was not found.");
                groupIds.Add(gid);
                foreach (var c in group.Contacts) AddAddress(c.EmailAddress);
            }
            if (addresses.Count == 0)
                return Error(400, "The chosen groups have no contacts.");

            var parts = template.Split(',');
            var entry = new JsonObject
            {
                ["member_id"] = memberId,
                ["recipients"] = new JsonArray(addresses.Select(a => (JsonNode?)JsonValue.Create(a)).ToArray()),
                ["recipient_contact_ids"] = new JsonArray(contactIds.Select(i => (JsonNode?)JsonValue.Create(i)).ToArray()),
                ["group_ids"] = new JsonArray(groupIds.Select(i => (JsonNode?)JsonValue.Create(i)).ToArray()),
                ["videos"] = new JsonArray(videoIds.Select(i => (JsonNode?)JsonValue.Create(i)).ToArray()),
                ["template"] = template,
                ["template_parts"] = parts.Length >= 5
                    ? new JsonObject
                    {
                        ["outer_frame"] = parts[0],
                        ["inner_frame"] = parts[1],
                        ["banner"] = parts[2],
                        ["title"] = string.Join(",", parts[3..^1]),
                        ["photo"] = parts[^1],
                    }
                    : null,
                ["subject"] = subject,
                ["message"] = message,
                ["sender"] = new JsonObject
                {
                    ["name"] = name,
                    ["company"] = Field("company"),
                    ["phone_number"] = Field("phone_number"),
                    ["email_address"] = senderEmail,
                    ["website"] = Field("website"),
                },
                ["show_trial_banner"] = banner == "1",
                ["sent_at"] = Now(),
            };
            store.AppendOutbox(entry);
            return Empty();
        }
    }
}
