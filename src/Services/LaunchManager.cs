using System.Diagnostics;
using System.IO;
using GallaRo.Config;

namespace GallaRo.Services;

/// <summary>
/// Verwaltet den Start der Game EXE.
/// </summary>
public class LaunchManager
{
    /// <summary>
    /// Startet die Game EXE.
    /// </summary>
    /// <returns>True wenn erfolgreich gestartet.</returns>
    public bool LaunchGame()
    {
        string exeFullPath = LauncherConfig.GameExeFullPath;
        string? gameDir = Path.GetDirectoryName(exeFullPath);

        // Checking first gives callers a FileNotFoundException that names the path instead of a
        // failure from Process.Start.
        if (!File.Exists(exeFullPath))
            throw new FileNotFoundException($"Spiel-EXE nicht gefunden: {exeFullPath}");

        // The working directory is the exe's folder, so the game resolves relative files there.
        // The argument is passed verbatim.
        var startInfo = new ProcessStartInfo
        {
            FileName = exeFullPath,
            WorkingDirectory = gameDir,
            Arguments = "-fromtornefen"
        };

        Process.Start(startInfo);
        // This returns as soon as the process is started, without waiting for the game.
        return true;
    }
}
