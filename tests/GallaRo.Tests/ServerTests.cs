/*
 * Runs the account and update flows of AuthManager and UpdateManager against StubServer inside the
 * test process. Each test that needs the server starts its own instance on a free loopback port
 * and points the static LauncherConfig.ServerBaseUrl at it. DisposeAsync stops the instance after
 * the test. Remembered logins are checked through the .auth_token file beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GallaRo.Config;
using GallaRo.Models;
using GallaRo.Services;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace GallaRo.Tests;

/// <summary>
/// Konto- und Update-Jobs gegen den Stand-in-Server im eigenen Prozess, mit einem HttpClient wie im MainWindow.
/// </summary>
public class ServerTests : IAsyncLifetime
{
    /// <summary>
    /// The file where a remembered login token is expected to be stored.
    /// </summary>
    private static readonly string TokenFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".auth_token");
    private readonly HttpClient _httpClient = new();
    /// <summary>
    /// Stays null in tests that never start a server, which DisposeAsync checks.
    /// </summary>
    private WebApplication? _server;

    private async Task StartServerAsync(params string[] args)
    {
        _server = StubServer.Build(["--urls=http://127.0.0.1:0", .. args]);
        await _server.StartAsync();
        LauncherConfig.ServerBaseUrl = _server.Urls.First();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        if (_server != null) await _server.DisposeAsync();
    }

    [Fact]
    public async Task Account_RegisterLoginRememberRestoreLogout()
    {
        await StartServerAsync();
        var auth = new AuthManager(_httpClient);

        Assert.True((await auth.RegisterAsync("ria", "ria@example.org", "geheim1")).Success);
        // Logs in by e-mail. rememberMe must write the returned token to TokenFile.
        var login = await auth.AttemptLoginAsync("ria@example.org", "geheim1", rememberMe: true);
        Assert.True(login.Success);
        Assert.Equal(login.Token, File.ReadAllText(TokenFile));

        // A new AuthManager simulates a relaunch: the session comes only from TokenFile. The
        // username resolves to "ria", not the e-mail that was used to log in.
        var restarted = new AuthManager(_httpClient);
        Assert.True((await restarted.TryRestoreSessionAsync()).Success);
        Assert.Equal("ria", restarted.CurrentUsername);

        // Logout must delete the token file, so a later restore fails.
        restarted.Logout();
        Assert.False(File.Exists(TokenFile));
        Assert.False((await new AuthManager(_httpClient).TryRestoreSessionAsync()).Success);
    }

    [Fact]
    public async Task Account_ErrorPathsGiveTheirMessages()
    {
        await StartServerAsync();
        var auth = new AuthManager(_httpClient);
        await auth.RegisterAsync("ria", "ria@example.org", "geheim1");
        // Removes any token left over from earlier tests, so the check after the rememberMe: false
        // login sees only what this test writes.
        File.Delete(TokenFile);

        // The stub compares names case-insensitively and answers 409 for a taken name, which gives
        // Auth_UserTaken.
        Assert.Equal("Auth_UserTaken", (await auth.RegisterAsync("ria", "andere@example.org", "geheim1")).MessageKey);
        Assert.Equal("Auth_WrongCreds", (await auth.AttemptLoginAsync("ria", "falsch1")).MessageKey);
        Assert.True((await auth.AttemptLoginAsync("ria", "geheim1", rememberMe: false)).Success);
        Assert.False(File.Exists(TokenFile));

        Assert.True((await auth.ForgotPasswordAsync("ria@example.org")).Success);
        // The stub answers 404 with a text body. AuthManager maps this to Auth_Error and passes
        // the server text on as the payload.
        var unknown = await auth.ForgotPasswordAsync("niemand@example.org");
        Assert.Equal("Auth_Error", unknown.MessageKey);
        Assert.Equal("Keine Registrierung mit dieser E-Mail.", unknown.MessagePayload);

        // Nothing listens on loopback port 1, so the connection fails, which gives
        // Auth_NetworkError.
        LauncherConfig.ServerBaseUrl = "http://127.0.0.1:1";
        Assert.Equal("Auth_NetworkError", (await auth.AttemptLoginAsync("ria", "geheim1")).MessageKey);
    }

    [Fact]
    public async Task Update_DownloadsMissingAndChangedFilesOnly()
    {
        string serverDir = Directory.CreateTempSubdirectory("gallaro").FullName;
        var files = new Dictionary<string, string> { ["Data/sound.dat"] = "klang", ["Data/world.dat"] = "welt", ["Tornefen.exe"] = "spiel" };
        Directory.CreateDirectory(Path.Combine(serverDir, "Data"));
        foreach (var (path, content) in files)
            File.WriteAllText(Path.Combine(serverDir, path), content);
        // GameDir and GameVersion go to the stub as command-line configuration, so the manifest
        // lists these three files with version 2.1.0.
        await StartServerAsync($"--GameDir={serverDir}", "--GameVersion=2.1.0");
        // An empty local folder means the first run must download every file.
        LauncherConfig.GameDirectory = Directory.CreateTempSubdirectory("gallaro").FullName;
        string Local(string path) => Path.Combine(LauncherConfig.GameDirectory, path);
        var updateManager = new UpdateManager(_httpClient);
        var progress = new ListProgress();

        Assert.Equal("2.1.0", await updateManager.UpdateAllAsync(progress, CancellationToken.None));
        // Exactly one report per file in manifest order, with a 1-based index and the total count.
        Assert.Equal(["1/3 Data/sound.dat", "2/3 Data/world.dat", "3/3 Tornefen.exe"],
            progress.Select(p => $"{p.CurrentFileIndex}/{p.TotalFiles} {p.CurrentFile}"));
        Assert.All(files, file => Assert.Equal(file.Value, File.ReadAllText(Local(file.Key))));

        // Changes one file, deletes one, and stamps the third with an old write time. A needless
        // download of the third would reset that time.
        File.WriteAllText(Local("Tornefen.exe"), "veraendert");
        File.Delete(Local("Data/world.dat"));
        var untouched = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(Local("Data/sound.dat"), untouched);

        await updateManager.UpdateAllAsync(new ListProgress(), CancellationToken.None);
        Assert.All(files, file => Assert.Equal(file.Value, File.ReadAllText(Local(file.Key))));
        // The unchanged time shows that the matching file was hashed but not rewritten.
        Assert.Equal(untouched, File.GetLastWriteTimeUtc(Local("Data/sound.dat")));
    }

    [Fact]
    public async Task Update_ServerError_Throws()
    {
        await StartServerAsync();
        // The manifest URL now hits a missing route, so GetFromJsonAsync throws
        // HttpRequestException.
        LauncherConfig.ServerBaseUrl += "/fehlt";

        await Assert.ThrowsAsync<HttpRequestException>(
            () => new UpdateManager(_httpClient).UpdateAllAsync(new ListProgress(), CancellationToken.None));

        // Ein Manifest-Eintrag ausserhalb des Spielordners wird nicht geschrieben.
        LauncherConfig.GameDirectory = Path.Combine(Directory.CreateTempSubdirectory("gallaro").FullName, "Game");
        // Serves a manifest whose only entry points one folder above the game folder.
        var manifest = new ManifestHandler("""{"version":"1.0.0","files":[{"path":"../aussen.dat","sha256":""}]}""");
        await Assert.ThrowsAsync<InvalidDataException>(
            () => new UpdateManager(new HttpClient(manifest)).UpdateAllAsync(new ListProgress(), CancellationToken.None));
        // The path check throws before any download, so nothing may appear outside the game
        // folder.
        Assert.False(File.Exists(Path.Combine(LauncherConfig.GameDirectory, "..", "aussen.dat")));
    }

    /// <summary>
    /// Answers every request with the same JSON and the default status 200, without any network.
    /// </summary>
    private class ManifestHandler(string json) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Task.FromResult(new HttpResponseMessage { Content = new StringContent(json) });
    }

    /// <summary>
    /// Report adds to the list at once, unlike Progress&lt;T&gt;, which posts its callback. So the
    /// list holds every report in order when UpdateAllAsync returns.
    /// </summary>
    private class ListProgress : List<UpdateProgress>, IProgress<UpdateProgress>
    {
        public void Report(UpdateProgress value) => Add(value);
    }
}
