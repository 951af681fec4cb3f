using System;
using System.IO;

namespace GallaRo.Config;

/// <summary>
/// Zentrale Launcher-Konfiguration: Server-Adressen und Spielordner.
/// </summary>
public static class LauncherConfig
{
    /// <summary>
    /// Basis-URL des Servers; TORNEFEN_SERVER_URL ueberschreibt den Standard.
    /// </summary>
    public static string ServerBaseUrl { get; set; } =
        (Environment.GetEnvironmentVariable("TORNEFEN_SERVER_URL") ?? "https://api.gameportal.example").TrimEnd('/');

    /// <summary>
    /// Ordner des Spiels, neben dem Launcher.
    /// </summary>
    public static string GameDirectory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Game");

    /// <summary>
    /// These URLs are rebuilt on every read, so a later change to ServerBaseUrl applies at once.
    /// The trailing slash was trimmed, so each path joins with exactly one slash.
    /// </summary>
    public static string AuthApiUrl => $"{ServerBaseUrl}/auth";
    public static string StatusUrl => $"{ServerBaseUrl}/status";
    public static string UpdateBaseUrl => $"{ServerBaseUrl}/update";
    public static string GameExeFullPath => Path.Combine(GameDirectory, "Tornefen.exe");
}
