/*
 * Brings the local game folder in line with the server's manifest and returns the manifest's
 * version. UpdateAllAsync fetches manifest.json from the update URL and walks its entries in
 * order. For each entry it resolves the path inside the game folder, compares the SHA-256 of the
 * local file with the manifest hash, reports progress, and calls DownloadFileAsync only for files
 * that are missing or differ. Files that are not in the manifest are never touched or deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GallaRo.Config;
using GallaRo.Models;

namespace GallaRo.Services;

/// <summary>
/// Gleicht die Spieldateien mit dem Manifest des Servers ab und laedt geaenderte Dateien herunter.
/// </summary>
public class UpdateManager
{
    private readonly HttpClient _httpClient;

    /// <summary>
    /// The caller owns the HttpClient, and this class never disposes it.
    /// </summary>
    public UpdateManager(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Prueft alle Dateien des Manifests und laedt fehlende oder geaenderte nach.
    /// </summary>
    /// <returns>Die jetzt installierte Version.</returns>
    public async Task<string> UpdateAllAsync(IProgress<UpdateProgress> progress, CancellationToken ct)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status. With its web
        // defaults it matches lowercase JSON names such as version and sha256 to these properties.
        // A literal JSON null gives the InvalidDataException.
        var manifest = await _httpClient.GetFromJsonAsync<Manifest>($"{LauncherConfig.UpdateBaseUrl}/manifest.json", ct)
            ?? throw new InvalidDataException("Manifest ist leer");
        Logger.Info($"Manifest geladen: Version {manifest.Version}, {manifest.Files.Count} Dateien");

        // The trailing separator makes the prefix check below exact. For example, "/x/Game"
        // becomes "/x/Game/", so a sibling folder "/x/Game2/a" does not pass.
        string gameDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(LauncherConfig.GameDirectory)) + Path.DirectorySeparatorChar;
        for (int i = 0; i < manifest.Files.Count; i++)
        {
            ct.ThrowIfCancellationRequested();
            var file = manifest.Files[i];
            // Relative entries resolve against the game folder. An entry like "../aussen.dat"
            // becomes "/x/aussen.dat", and an absolute entry stays absolute; both fail the prefix
            // check before anything is read or written.
            string localPath = Path.GetFullPath(file.Path, gameDirectory);
            if (!localPath.StartsWith(gameDirectory, StringComparison.Ordinal))
                throw new InvalidDataException($"Ungueltiger Pfad im Manifest: {file.Path}");
            // A missing file short-circuits and is not hashed. The local hash is lowercase hex, so
            // the manifest hash is lowercased before the ordinal comparison. An empty manifest
            // hash never matches, so that file is always downloaded.
            bool upToDate = File.Exists(localPath) && await ComputeSha256Async(localPath, ct) == file.Sha256.ToLowerInvariant();

            // Progress is reported before the file is handled and counts only finished files. With
            // 3 files the reports are 0, 33.3 and 66.7, so these reports never reach 100.
            progress.Report(new UpdateProgress
            {
                StatusMessage = upToDate ? "Pruefe Dateien..." : "Lade Dateien herunter...",
                CurrentFile = file.Path,
                CurrentFileIndex = i + 1,
                TotalFiles = manifest.Files.Count,
                TotalProgressPercent = i * 100.0 / manifest.Files.Count
            });

            if (!upToDate)
                await DownloadFileAsync(file.Path, localPath, ct);
        }

        Logger.Info($"Update abgeschlossen: Version {manifest.Version}");
        return manifest.Version;
    }

    private async Task DownloadFileAsync(string relativePath, string localPath, CancellationToken ct)
    {
        Logger.Info($"Lade Datei herunter: {relativePath}");
        // Escaping each character and then restoring "/" keeps the path's segments: "Data/my
        // file.dat" becomes "Data/my%20file.dat". ResponseHeadersRead streams the body instead of
        // buffering it.
        using var response = await _httpClient.GetAsync(
            $"{LauncherConfig.UpdateBaseUrl}/files/{Uri.EscapeDataString(relativePath).Replace("%2F", "/")}",
            HttpCompletionOption.ResponseHeadersRead, ct);
        // An error status throws here, before the local file is created or truncated.
        response.EnsureSuccessStatusCode();

        Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
        // FileMode.Create truncates an existing file. A copy that stops midway leaves a partial
        // file, and its hash then differs, so the next run fetches it again.
        await using var target = new FileStream(localPath, FileMode.Create, FileAccess.Write);
        await response.Content.CopyToAsync(target, ct);
    }

    private static async Task<string> ComputeSha256Async(string path, CancellationToken ct)
    {
        await using var stream = File.OpenRead(path);
        return Convert.ToHexStringLower(await SHA256.HashDataAsync(stream, ct));
    }

    // Helper classes
    private class Manifest { public string Version { get; set; } = string.Empty; public List<ManifestFile> Files { get; set; } = new(); }
    private class ManifestFile { public string Path { get; set; } = string.Empty; public string Sha256 { get; set; } = string.Empty; }
}
