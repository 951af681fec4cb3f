using System;
using System.IO;

namespace GallaRo.Services;

/// <summary>
/// Einfacher Datei-Logger fuer den Launcher.
/// </summary>
public static class Logger
{
    private static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launcher.log");
    /// <summary>
    /// One lock serializes both the append and the rotation for all threads in this process.
    /// </summary>
    private static readonly object Lock = new();

    /// <summary>
    /// Schreibt eine Info-Nachricht ins Log.
    /// </summary>
    public static void Info(string message) => Write("INFO", message);

    /// <summary>
    /// Schreibt eine Warnung ins Log.
    /// </summary>
    public static void Warn(string message) => Write("WARN", message);

    /// <summary>
    /// Schreibt einen Fehler ins Log.
    /// </summary>
    public static void Error(string message, Exception? ex = null)
    {
        // Only the exception type name and message are logged, not the stack trace.
        var msg = ex != null ? $"{message} | {ex.GetType().Name}: {ex.Message}" : message;
        Write("ERROR", msg);
    }

    private static void Write(string level, string message)
    {
        try
        {
            // Timestamps use local time.
            string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{level}] {message}";
            lock (Lock)
            {
                File.AppendAllText(LogPath, line + Environment.NewLine);

                // Log-Datei rotieren wenn zu gross (>5MB)
                var info = new FileInfo(LogPath);
                // When the file exceeds 5 * 1024 * 1024 = 5,242,880 bytes, only the newer half of
                // the lines is kept. For example, 100,000 lines keep indexes 50,000 onward, and 5
                // lines keep the last 3.
                if (info.Exists && info.Length > 5 * 1024 * 1024)
                {
                    var lines = File.ReadAllLines(LogPath);
                    File.WriteAllLines(LogPath, lines[(lines.Length / 2)..]);
                }
            }
        }
        catch { /* Logger darf nie crashen */ }
    }
}
