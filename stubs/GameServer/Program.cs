// Stand-in for the game's web API (auth, server status, game files): lets the launcher run and be tested on this machine.
using System.Security.Cryptography;

namespace GameServer;

/// <summary>
/// Stand-in fuer die Web-API des Spiels: Auth unter /auth, Status unter /status, Spieldateien unter /update.
/// Einstellungen (Status, GameDir, GameVersion) kommen aus der ASP.NET-Konfiguration.
/// </summary>
public static class StubServer
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Baut den Server aus den Argumenten; Tests starten ihn damit im eigenen Prozess.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var users = new List<User>();
        var tokens = new Dictionary<string, string>();
        string gameDir = Path.GetFullPath(app.Configuration["GameDir"] ?? Path.Combine(AppContext.BaseDirectory, "game"));

        #region Auth

        app.MapPost("/auth/register", (User request) =>
        {
            if (string.IsNullOrEmpty(request.Username) || string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password))
                return Results.Text("Name, E-Mail und Passwort werden benoetigt.", statusCode: 400);
            lock (users)
            {
                if (users.Any(u => Same(u.Username, request.Username) || Same(u.Email, request.Email)))
                    return Results.Conflict();
                users.Add(request);
            }
            return Results.Ok();
        });

        app.MapPost("/auth/login", (User request) =>
        {
            User? user;
            lock (users)
                user = users.FirstOrDefault(u => (Same(u.Username, request.Username) || Same(u.Email, request.Username)) && u.Password == request.Password);
            if (user == null)
                return Results.Unauthorized();

            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            lock (tokens)
                tokens[token] = user.Username!;
            return Results.Ok(new { success = true, token, username = user.Username });
        });

        app.MapPost("/auth/validate-token", (TokenRequest request) =>
        {
            string? username = null;
            lock (tokens)
                if (request.Token != null) tokens.TryGetValue(request.Token, out username);
            return Results.Ok(new { valid = username != null, username });
        });

        app.MapPost("/auth/forgot-password", (User request) =>
        {
            lock (users)
                return users.Any(u => Same(u.Email, request.Email))
                    ? Results.Ok()
                    : Results.Text("Keine Registrierung mit dieser E-Mail.", statusCode: 404);
        });

        #endregion

        #region Status und Update

        app.MapGet("/status", () => Results.Text(app.Configuration["Status"] ?? "ONLINE"));

        app.MapGet("/update/manifest.json", () => new
        {
            version = app.Configuration["GameVersion"] ?? "1.0.0",
            files = Directory.GetFiles(gameDir, "*", SearchOption.AllDirectories).Order().Select(file => new
            {
                path = Path.GetRelativePath(gameDir, file).Replace('\\', '/'),
                sha256 = Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(file)))
            })
        });

        app.MapGet("/update/files/{**path}", (string path) =>
        {
            string file = Path.Combine(gameDir, path);
            return File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
        });

        #endregion

        return app;
    }

    private static bool Same(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public record User(string? Username, string? Email, string? Password);
    public record TokenRequest(string? Token);
}
