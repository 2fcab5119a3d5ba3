// Stand-in for two outside services that can't be had here, on http://127.0.0.1:5080 by default:
// - the update service that XDUpdaterClient asks (/api/...): it serves the files of the folder in the
//   setting Updates, laid out as <app>/<version>/<file path>, with the SHA-256 of each as its checksum, from
//   its own address and from one mirror address for each country code in the setting Mirrors;
// - the B2B service that PelnoRel's XDB2BHttpClient signs in to: tokens for the accounts in the setting
//   Accounts, and the shared configs of shared-configs.json.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var server = builder.Build();
string updates = Path.GetFullPath(Path.Combine(server.Environment.ContentRootPath, server.Configuration["Updates"]));
string[] mirrors = server.Configuration.GetSection("Mirrors").Get<string[]>() ?? new string[0];
var tokens = new ConcurrentDictionary<string, bool>();

IEnumerable<int> Versions(int app)
{
    string folder = Path.Combine(updates, app.ToString());
    return Directory.Exists(folder)
        ? Directory.GetDirectories(folder).Select(Path.GetFileName).Where(name => int.TryParse(name, out _)).Select(int.Parse)
        : Enumerable.Empty<int>();
}

IResult SendFile(string source, int app, int version, string path)
{
    Console.WriteLine("Sending {0}/{1}/{2} from {3}", app, version, path, source);
    string file = Path.Combine(updates, app.ToString(), version.ToString(), path);
    return File.Exists(file) ? Results.File(file) : Results.NotFound();
}

server.MapGet("/api/Version/current/{app}", (int app) => Versions(app).DefaultIfEmpty(0).Max().ToString());

server.MapGet("/api/Update", (HttpRequest request, int app, int installedVersion, int upgradeVersion) =>
{
    string self = $"{request.Scheme}://{request.Host}";
    return Versions(app).Where(v => v > installedVersion && v <= upgradeVersion).OrderBy(v => v).SelectMany(version =>
    {
        string folder = Path.Combine(updates, app.ToString(), version.ToString());
        return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
            .Select(file => Path.GetRelativePath(folder, file).Replace('\\', '/'))
            .Select(path => new
            {
                Url = $"{self}/files/{app}/{version}/{path}",
                Version = version,
                App = app,
                FilePath = path,
                CheckSum = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(Path.Combine(folder, path)))),
                Mirrors = mirrors.Select(country => new { CountryCode = country, Url = $"{self}/mirrors/{country}/{app}/{version}/{path}" })
            });
    }).ToList();
});

server.MapGet("/files/{app}/{version}/{**path}", (int app, int version, string path) => SendFile("main", app, version, path));

server.MapGet("/mirrors/{country}/{app}/{version}/{**path}", (string country, int app, int version, string path) => SendFile("mirror " + country, app, version, path));

server.MapPost("/api/Update", async (HttpRequest request) =>
{
    Console.WriteLine("Download posted: {0}", await new StreamReader(request.Body).ReadToEndAsync());
    return Results.Ok();
});

server.MapPost("/JWT/token", (Login login) =>
{
    string password = login.Username == null ? null : server.Configuration["Accounts:" + login.Username];
    if (password == null || password != login.Password)
    {
        return Results.Unauthorized();
    }

    string token = Guid.NewGuid().ToString("N");
    tokens[token] = true;
    return Results.Json(token);
});

server.MapGet("/business/shared/dest/{vat}", (HttpRequest request, string vat) =>
{
    string authorization = request.Headers.Authorization.ToString();
    if (!authorization.StartsWith("Bearer ") || !tokens.ContainsKey(authorization.Substring(7)))
    {
        return Results.Unauthorized();
    }

    var configs = JsonNode.Parse(File.ReadAllText(Path.Combine(server.Environment.ContentRootPath, "shared-configs.json"))).AsArray();
    return Results.Json(configs.Where(config => (string)config["DestinationVat"] == vat).ToList());
});

server.Run();

record Login(string Username, string Password);
