using System.Windows;

namespace GallaRo;

/// <summary>
/// Einstiegspunkt des Launchers; StartupUri oeffnet das MainWindow.
/// </summary>
public partial class App : Application
{
}
