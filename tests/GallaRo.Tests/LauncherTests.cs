/*
 * Runs xUnit tests for LaunchManager, Loc and Logger that need no server. Parallel runs are
 * switched off for the whole assembly because the tests change static LauncherConfig and Loc state
 * and share files beside the assembly.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using GallaRo.Config;
using GallaRo.Services;
using Xunit;

// LauncherConfig, Loc.Lang und die Dateien neben der Assembly sind geteilt.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GallaRo.Tests;

/// <summary>
/// Tests der Jobs, die keinen Server brauchen: Spielstart, Sprachwechsel, Log.
/// </summary>
public class LauncherTests
{
    [Fact]
    public void LaunchGame_MissingExe_Throws()
    {
        // A fresh, empty temp folder guarantees that Tornefen.exe is absent.
        LauncherConfig.GameDirectory = Directory.CreateTempSubdirectory("gallaro").FullName;

        Assert.Throws<FileNotFoundException>(() => new LaunchManager().LaunchGame());
    }

    [Fact]
    [UnsupportedOSPlatform("windows")] // Das Spiel ist hier ein Shell-Skript.
    public void LaunchGame_StartsExeInGameFolderWithFlag()
    {
        string gameDir = Directory.CreateTempSubdirectory("gallaro").FullName;
        LauncherConfig.GameDirectory = gameDir;
        // A shell script stands in for the game under the exe name. It records its working
        // directory and its first argument in started.txt.
        File.WriteAllText(LauncherConfig.GameExeFullPath, "#!/bin/sh\necho \"$(pwd) $1\" > started.txt\n");
        File.SetUnixFileMode(LauncherConfig.GameExeFullPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

        Assert.True(new LaunchManager().LaunchGame());

        string started = Path.Combine(gameDir, "started.txt");
        // The game runs as a separate process, so the test polls up to 100 times at 100 ms, about
        // 10 seconds. It waits for the trailing newline so that it never reads a half-written
        // file.
        for (int i = 0; i < 100 && !(File.Exists(started) && File.ReadAllText(started).EndsWith('\n')); i++)
            Thread.Sleep(100);
        // Expects the process to start in the game folder with the single argument -fromtornefen.
        Assert.Equal($"{gameDir} -fromtornefen\n", File.ReadAllText(started));
    }

    [Fact]
    public void SetLanguage_SwitchesTextsAndFallsBackToGerman()
    {
        // Counts LanguageChanged events, so the test can check that one switch raises exactly one.
        int changes = 0;
        Action onChange = () => changes++;
        Loc.LanguageChanged += onChange;
        try
        {
            Loc.SetLanguage("en");
            Assert.Equal("Remember me", Loc.Get("UI_RememberMe"));
            Assert.Equal(1, changes);
            // An unknown key comes back unchanged as its own text.
            Assert.Equal("Kein_Schluessel", Loc.Get("Kein_Schluessel"));

            // "FR" has no texts, so Loc falls back to German.
            Loc.SetLanguage("FR");
            Assert.Equal("Angemeldet bleiben", Loc.Get("UI_RememberMe"));
        }
        finally
        {
            // Restores German and removes the handler, so later tests see the default state.
            Loc.LanguageChanged -= onChange;
            Loc.SetLanguage("DE");
        }
    }

    [Fact]
    public void LoggerError_WritesLevelMessageAndException()
    {
        // The Guid makes the message unique, so the assertion finds this run's line even if
        // launcher.log holds earlier runs.
        string message = $"Testfehler {Guid.NewGuid()}";

        Logger.Error(message, new InvalidOperationException("kaputt"));

        string log = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "launcher.log"));
        Assert.Contains($"[ERROR] {message} | InvalidOperationException: kaputt", log);
    }
}
