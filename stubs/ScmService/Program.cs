// Stand-in for the SCM service: on 127.0.0.1, answers GET /v1/logs/files?uids=a,b with the access
// URL of each asked log file found in a folder of files named <uid>.json, and serves those files.
// Usage: ScmService <port> <folder>
var folder = Path.GetFullPath(args[1]);
var app = WebApplication.Create();
var baseUrl = $"http://127.0.0.1:{args[0]}";
app.Urls.Add(baseUrl);

app.MapGet("/v1/logs/files", (string? uids) =>
    (uids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
        .Select(uid => Guid.TryParse(uid, out var guid) ? guid : Guid.Empty)
        .Where(uid => File.Exists(Path.Combine(folder, $"{uid}.json")))
        .Select(uid => new { LogFileUid = uid, FileAccessUrl = $"{baseUrl}/files/{uid}.json" }));

app.MapGet("/files/{uid:guid}.json", (Guid uid) =>
{
    var path = Path.Combine(folder, $"{uid}.json");
    return File.Exists(path) ? Results.File(path, "application/json") : Results.NotFound();
});

app.Run();
