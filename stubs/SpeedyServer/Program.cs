// Stand-in for the app's API server, which can't be had here: a small working replacement that
// serves only the calls the app makes, each answer computed from its state. The state is loaded
// at start from the JSON data file named on the command line (see sample-data.json); avatars are
// served from the folder "avatars" beside it.
// Start: dotnet run --project stubs/SpeedyServer -- sample-data.json --urls http://127.0.0.1:5080
// (dotnet run starts it in its own folder, so a relative data file is named from there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

var dataFile = Path.GetFullPath(args.First(a => !a.StartsWith("--") && a.EndsWith(".json")));
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile));
var avatarFolder = Path.Combine(Path.GetDirectoryName(dataFile), "avatars");
var channels = new[] { ("Skyrocket", "skyrocket"), ("Treasure", "treasure"), ("Club", "club"), ("LossAndProfit", "loss-and-profit"), ("Goodies", "goodies") };
var gate = new object();

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

// Every call but the sign-ins carries the key; one that is not an account's current key is refused.
app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value;
    if (path.StartsWith("/speedy") && !path.EndsWith("login"))
    {
        lock (gate)
        {
            context.Items["account"] = data.Accounts.FirstOrDefault(a => a.Key != null && a.Key == (string)context.Request.Query["key"]);
        }

        if (context.Items["account"] == null)
        {
            context.Response.StatusCode = 403;
            await context.Response.WriteAsync("key is not current");
            return;
        }
    }

    await next();
});

Account Me(HttpContext context) => (Account)context.Items["account"];

IResult SignIn(Account account, string token, string deviceId)
{
    if (account == null)
    {
        return Results.Text("wrong account, password or access token", statusCode: 401);
    }

    lock (gate)
    {
        account.Key = Guid.NewGuid().ToString("N");
        account.Token = token;
        account.DeviceId = deviceId;
        return Results.Json(new { account.Key });
    }
}

app.MapPost("/speedy/login", (JsonObject body) => SignIn(
    data.Accounts.FirstOrDefault(a => a.Username == (string)body["username"] && a.Password == (string)body["password"]),
    (string)body["token"], (string)body["deviceId"]));
app.MapPost("/speedy/fblogin", (JsonObject body) => SignIn(
    data.Accounts.FirstOrDefault(a => a.FacebookToken != null && a.FacebookToken == (string)body["accessToken"]),
    (string)body["firebaseToken"], (string)body["deviceId"]));
app.MapPost("/speedy/googlelogin", (JsonObject body) => SignIn(
    data.Accounts.FirstOrDefault(a => a.GoogleToken != null && a.GoogleToken == (string)body["accessToken"]),
    (string)body["firebaseToken"], (string)body["deviceId"]));

app.MapGet("/speedy/authorization", () => Results.Ok());
app.MapDelete("/speedy/logout", (HttpContext context) =>
{
    lock (gate) { Me(context).Key = null; }
    return Results.Ok();
});

List<Notice> NoticesOf(string type) => data.Notices.TryGetValue(type, out var notices) ? notices : new List<Notice>();

app.MapGet("/speedy", (HttpContext context) =>
{
    lock (gate)
    {
        var sent = Me(context).Sent;
        return Results.Json(channels.Where(c => NoticesOf(c.Item1).Count > 0).Select(c =>
        {
            var notices = NoticesOf(c.Item1);
            var newest = notices.OrderBy(x => x.Time).Last();
            return new { Type = c.Item1, Body = newest.Title, UnreadCount = notices.Count(x => !sent.Contains(x)), UpdateTime = newest.Time };
        }));
    }
});

foreach (var (type, path) in channels)
{
    // A notice that was sent counts as read for that account.
    IResult Send(HttpContext context, IEnumerable<Notice> notices)
    {
        var list = notices.OrderBy(x => x.Time).ToList();
        Me(context).Sent.UnionWith(list);
        return Results.Json(list);
    }

    app.MapGet($"/speedy/{path}", (HttpContext context, long? before, long? after) =>
    {
        lock (gate)
        {
            var notices = NoticesOf(type).OrderBy(x => x.Time);
            return Send(context, after.HasValue
                ? notices.Where(x => x.Time.Ticks > after.Value)
                : notices.Where(x => !before.HasValue || x.Time.Ticks < before.Value).TakeLast(10));
        }
    });
    app.MapGet($"/speedy/{path}/unreads", (HttpContext context) =>
    {
        lock (gate) { return Send(context, NoticesOf(type).Where(x => !Me(context).Sent.Contains(x))); }
    });
    app.MapGet($"/speedy/{path}/count", () => Results.Json(NoticesOf(type).Count));
}

app.MapGet("/speedy/preferences", (HttpContext context) =>
{
    lock (gate)
    {
        var off = Me(context).Off;
        return Results.Json(channels.Select(c => new { ChannelType = c.Item1, IsActive = !off.Contains(c.Item1) }));
    }
});
app.MapMethods("/speedy/preferences/{type}", new[] { "PATCH" }, (HttpContext context, string type, JsonObject body) =>
{
    var channel = channels.FirstOrDefault(c => c.Item1.ToLowerInvariant() == type).Item1;
    if (channel == null)
    {
        return Results.Text("unknown channel", statusCode: 404);
    }

    lock (gate)
    {
        if ((bool)body["isActive"]) Me(context).Off.Remove(channel); else Me(context).Off.Add(channel);
    }

    return Results.Ok();
});
app.MapMethods("/speedy/token", new[] { "PATCH" }, (HttpContext context, JsonObject body) =>
{
    lock (gate)
    {
        Me(context).Token = (string)body["token"];
        Me(context).DeviceId = (string)body["deviceId"];
    }

    return Results.Ok();
});
app.MapGet("/speedy/expirations", (HttpContext context) => Results.Json(Me(context).Expirations));

app.MapGet("/EvvaZoFiles/uploadfiles/{file}", (string file) =>
{
    var path = Path.Combine(avatarFolder, Path.GetFileName(file));
    return File.Exists(path) ? Results.File(path) : Results.NotFound();
});

app.Run();

class Data
{
    public List<Account> Accounts { get; set; } = new();

    /// <summary>Each channel's notices, by the type name that the app uses.</summary>
    public Dictionary<string, List<Notice>> Notices { get; set; } = new();
}

class Account
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string FacebookToken { get; set; }
    public string GoogleToken { get; set; }
    public List<JsonObject> Expirations { get; set; } = new();

    /// <summary>The channels whose notices are switched off.</summary>
    public HashSet<string> Off { get; set; } = new();

    public string Key { get; set; }
    public string Token { get; set; }
    public string DeviceId { get; set; }

    /// <summary>The notices sent to this account.</summary>
    public HashSet<Notice> Sent { get; } = new();
}

class Notice
{
    public int Id { get; set; }
    public string Header { get; set; }
    public string Title { get; set; }
    public string Content { get; set; }
    public string Avatar { get; set; }
    public DateTime Time { get; set; }
}
