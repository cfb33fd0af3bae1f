// The backend stand-in: the routes of Define.getAppWsObject() that the app calls, with real state
// kept in memory: users with hashed passwords, avatar and pictures (seeded from users.json), tokens
// issued at login and checked from the SAF-PWA-TOKEN/SAF-PWA-ID headers on every user call,
// verification codes, uploaded files and contact messages. Mail it would send is printed on the
// console.
// Start: dotnet run --project stubs/api -- <port>   (binds http://127.0.0.1:<port>/)
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : "5080";
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();
var store = new Store(Path.Combine(AppContext.BaseDirectory, "users.json"), Path.Combine(Path.GetTempPath(), "telteBex-api-files-" + port));
var baseUrl = "http://127.0.0.1:" + port + "/";

app.MapPost("/api/auth", async (HttpRequest request) =>
{
    var fields = await Fields(request);
    Console.WriteLine("auth " + fields.GetValueOrDefault("575368566_username"));
    var user = store.Check(fields.GetValueOrDefault("575368566_username"), fields.GetValueOrDefault("957648564_password"));
    if (user == null) return Answer(new JsonObject { ["success"] = false, ["isLogin"] = false });
    return Answer(store.Login(user));
});

app.MapPost("/api/exec/{name}/{parameters}", async (string name, HttpRequest request) =>
{
    var fields = await Fields(request);
    var body = fields.TryGetValue("json", out var json) ? JsonNode.Parse(json) as JsonObject ?? new JsonObject() : new JsonObject();
    var user = store.Authorized(request);
    Console.WriteLine("exec " + name + (user != null ? " (user " + user.Id + ")" : ""));
    switch (name)
    {
        case "commons":
            return Answer(new JsonObject { ["success"] = true, ["tags"] = store.Tags.DeepClone() });
        case "user.signin":
            return Answer(store.SignIn(body["user"] as JsonObject ?? new JsonObject()), "Email già registrata o dati non validi");
        case "user.resendcode":
            return Answer(store.SendCode((string)body["email"], false));
        case "user.verifycode":
            return Answer(store.Verify((string)body["email"], (string)body["code"]));
        case "user.recovery":
            return Answer(store.SendCode((string)body["email"], true));
        case "user.recoverycode":
            return Answer(store.Reset((string)body["email"], (string)body["code"]));
    }
    if (user == null) return Results.Json(new JsonObject { ["error"] = 403, ["result"] = new JsonObject { ["success"] = false } });
    switch (name)
    {
        case "user.preferenceuser":
            return Results.Json(new JsonObject
            {
                ["result"] = new JsonObject { ["success"] = true, ["preferences"] = new JsonObject { ["tags"] = new JsonArray() } },
                ["info"] = new JsonObject { ["loginAuth"] = user.Json() }
            });
        case "user.logout":
            store.Logout(request);
            return Answer(new JsonObject { ["success"] = true, ["isLogin"] = false });
        case "user.usermodify":
        case "user.passwordmodify":
            return Answer(store.Modify(user, body["user"] as JsonObject ?? new JsonObject()), "Email già registrata o dati non validi");
        case "user.deleteuser":
            return Answer(fields.GetValueOrDefault("deleted_token") == store.DeleteToken && store.Delete(user) ? new JsonObject { ["success"] = true } : null);
    }
    return Results.Json(new JsonObject { ["error"] = 404 });
});

app.MapPost("/api/post/{entity}", async (string entity, HttpRequest request) =>
{
    var fields = await Fields(request);
    var user = store.Authorized(request);
    if (user == null) return Results.Json(new JsonObject { ["error"] = 403 });
    if (entity != "notice" || string.IsNullOrWhiteSpace(fields.GetValueOrDefault("message"))) return Answer(null, "Messaggio mancante");
    var id = store.AddMessage(user, fields.GetValueOrDefault("noticetype"), fields["message"]);
    Console.WriteLine("message " + id + " from user " + user.Id + " (type " + fields.GetValueOrDefault("noticetype") + "): " + fields["message"]);
    return Answer(new JsonObject { ["success"] = true, ["id"] = id });
});

app.MapPost("/upload/media/{token}", async (string token, HttpRequest request) =>
{
    if (token != store.UploadToken || store.Authorized(request) == null || !request.HasFormContentType) return Results.Json(new JsonObject { ["error"] = 403 });
    var form = await request.ReadFormAsync();
    var file = form.Files.FirstOrDefault();
    if (file == null) return Results.Json(new JsonObject { ["error"] = 400 });
    var name = store.SaveFile(file.FileName, file.OpenReadStream());
    Console.WriteLine("upload " + name + " (" + file.Length + " bytes)");
    return Answer(new JsonObject { ["success"] = true, ["location"] = baseUrl + "files/" + name });
});

app.MapGet("/files/{name}", (string name) =>
{
    var path = store.FilePath(name);
    return path == null ? Results.NotFound() : Results.File(path, "application/octet-stream");
});

app.MapGet("/facebook/auth/{id}", () => Results.Content(
    "<html><body><h1>Facebook</h1><p>Facebook sign-in is not available here: use your email to log in.</p></body></html>", "text/html"));

Console.WriteLine("API stand-in on " + baseUrl);
app.Run();

// The reply shape the app reads: {"result": {...}}; a failure gives {"error": 400, "info": {"errors": [...]}}.
static IResult Answer(JsonObject result, string error = "Operazione non riuscita")
{
    if (result == null)
    {
        return Results.Json(new JsonObject
        {
            ["error"] = 400,
            ["result"] = new JsonObject { ["success"] = false },
            ["info"] = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["errorInfo"] = error }) }
        });
    }
    return Results.Json(new JsonObject { ["result"] = result });
}

// The fields of a multipart form, or the JSON body under "json".
static async Task<Dictionary<string, string>> Fields(HttpRequest request)
{
    var fields = new Dictionary<string, string>();
    if (request.HasFormContentType)
    {
        IFormCollection form;
        try
        {
            form = await request.ReadFormAsync();
        }
        catch (Exception e) when (e is IOException || e is InvalidDataException)
        {
            // A multipart body with no part at all, as the app sends when a route has no fields.
            return fields;
        }
        foreach (var field in form) fields[field.Key] = field.Value.ToString();
        if (fields.TryGetValue("__ContentJson", out var contentJson)) fields["json"] = contentJson;
    }
    else
    {
        fields["json"] = await new StreamReader(request.Body).ReadToEndAsync();
    }
    return fields;
}

class User
{
    public int Id;
    public string Name, Lastname, Email, Avatar = "", Salt, Hash, Code;
    public bool Verified;
    public JsonArray Pictures = new JsonArray();

    public JsonObject Json() => new JsonObject
    {
        ["id"] = Id,
        ["uid"] = Id,
        ["name"] = Name,
        ["lastname"] = Lastname,
        ["email"] = Email,
        ["emailPrivate"] = Email,
        ["phonePrivate"] = "",
        ["avatar"] = Avatar,
        ["pictures"] = Pictures.DeepClone(),
        ["status"] = 1
    };
}

class Store
{
    readonly object gate = new object();
    readonly List<User> users = new List<User>();
    readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
    readonly List<JsonObject> messages = new List<JsonObject>();
    readonly string files;
    int nextId = 1;

    public string UploadToken { get; }
    public string DeleteToken { get; }
    public JsonArray Tags { get; }

    public Store(string dataFile, string files)
    {
        this.files = files;
        Directory.CreateDirectory(files);
        var data = JsonNode.Parse(File.ReadAllText(dataFile));
        UploadToken = (string)data["uploadToken"];
        DeleteToken = (string)data["deleteToken"];
        Tags = data["tags"].AsArray();
        foreach (var seed in data["users"].AsArray())
        {
            var user = NewUser((string)seed["name"], (string)seed["lastname"], (string)seed["email"], (string)seed["password"]);
            user.Verified = true;
        }
    }

    static string HashOf(string password, string salt) =>
        Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password ?? "", Convert.FromHexString(salt), 100000, HashAlgorithmName.SHA256, 32));

    User NewUser(string name, string lastname, string email, string password)
    {
        var salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        var user = new User { Id = nextId++, Name = name, Lastname = lastname, Email = email, Salt = salt, Hash = HashOf(password, salt) };
        users.Add(user);
        return user;
    }

    User ByEmail(string email) => users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    static void Mail(string to, string subject, string text) =>
        Console.WriteLine("---- mail to " + to + ": " + subject + " ----\n" + text + "\n----");

    public User Check(string email, string password)
    {
        lock (gate)
        {
            var user = ByEmail(email);
            return user != null && user.Verified && CryptographicOperations.FixedTimeEquals(Convert.FromHexString(HashOf(password, user.Salt)), Convert.FromHexString(user.Hash)) ? user : null;
        }
    }

    public JsonObject Login(User user)
    {
        lock (gate)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            tokens[token] = user.Id;
            return new JsonObject { ["success"] = true, ["isLogin"] = true, ["token"] = token, ["id"] = user.Id, ["User"] = user.Json() };
        }
    }

    public User Authorized(HttpRequest request)
    {
        lock (gate)
        {
            var token = request.Headers["SAF-PWA-TOKEN"].ToString();
            var id = request.Headers["SAF-PWA-ID"].ToString();
            return tokens.TryGetValue(token, out var userId) && userId.ToString() == id ? users.FirstOrDefault(u => u.Id == userId) : null;
        }
    }

    public void Logout(HttpRequest request)
    {
        lock (gate) tokens.Remove(request.Headers["SAF-PWA-TOKEN"].ToString());
    }

    public JsonObject SignIn(JsonObject data)
    {
        lock (gate)
        {
            var email = (string)data["email"];
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty((string)data["password"]) || (string)data["privacy"] != "1" || (string)data["eula"] != "1") return null;
            var existing = ByEmail(email);
            if (existing != null && existing.Verified) return null;
            if (existing != null) users.Remove(existing);
            var user = NewUser((string)data["name"], (string)data["lastname"], email.Trim(), (string)data["password"]);
            NewCode(user, "Il tuo codice di verifica");
            return new JsonObject { ["success"] = true, ["id"] = user.Id };
        }
    }

    void NewCode(User user, string subject)
    {
        user.Code = RandomNumberGenerator.GetInt32(1000, 10000).ToString();
        Mail(user.Email, subject, "Codice: " + user.Code);
    }

    public JsonObject SendCode(string email, bool recovery)
    {
        lock (gate)
        {
            var user = ByEmail(email);
            if (user == null || user.Verified != recovery) return null;
            NewCode(user, recovery ? "Recupero password: il tuo codice" : "Il tuo codice di verifica");
            return new JsonObject { ["success"] = true };
        }
    }

    public JsonObject Verify(string email, string code)
    {
        User user;
        lock (gate)
        {
            user = ByEmail(email);
            if (user == null || user.Verified || user.Code == null || user.Code != code?.Trim()) return null;
            user.Verified = true;
            user.Code = null;
        }
        return Login(user);
    }

    public JsonObject Reset(string email, string code)
    {
        lock (gate)
        {
            var user = ByEmail(email);
            if (user == null || !user.Verified || user.Code == null || user.Code != code?.Trim()) return null;
            user.Code = null;
            var password = "Sn" + RandomNumberGenerator.GetInt32(100000, 1000000) + "!x";
            user.Hash = HashOf(password, user.Salt);
            foreach (var token in tokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList()) tokens.Remove(token);
            Mail(user.Email, "La tua nuova password", "Password: " + password);
            return new JsonObject { ["success"] = true };
        }
    }

    public JsonObject Modify(User user, JsonObject data)
    {
        lock (gate)
        {
            var email = (string)data["email"];
            if (email != null && (string.IsNullOrWhiteSpace(email) || users.Any(u => u != user && string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase)))) return null;
            if (data["name"] != null) user.Name = (string)data["name"];
            if (data["lastname"] != null) user.Lastname = (string)data["lastname"];
            if (email != null) user.Email = email.Trim();
            if (data["avatar"] != null) user.Avatar = (string)data["avatar"];
            if (data["pictures"] is JsonArray pictures) user.Pictures = (JsonArray)pictures.DeepClone();
            if (!string.IsNullOrEmpty((string)data["password"])) user.Hash = HashOf((string)data["password"], user.Salt);
            return new JsonObject { ["success"] = true, ["user"] = new JsonObject { ["obj"] = user.Json() } };
        }
    }

    public bool Delete(User user)
    {
        lock (gate)
        {
            foreach (var token in tokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList()) tokens.Remove(token);
            return users.Remove(user);
        }
    }

    public int AddMessage(User user, string type, string message)
    {
        lock (gate)
        {
            messages.Add(new JsonObject { ["user"] = user.Id, ["noticetype"] = type, ["message"] = message });
            return messages.Count;
        }
    }

    public string SaveFile(string fileName, Stream content)
    {
        var name = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant() + Path.GetExtension(fileName);
        using (var target = File.Create(Path.Combine(files, name))) content.CopyTo(target);
        return name;
    }

    public string FilePath(string name)
    {
        var path = Path.Combine(files, Path.GetFileName(name));
        return File.Exists(path) ? path : null;
    }
}
