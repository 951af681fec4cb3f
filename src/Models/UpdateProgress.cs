namespace GallaRo.Models;

/// <summary>
/// Fortschritt des Updates fuer die Anzeige im Fenster.
/// </summary>
public class UpdateProgress
{
    public string StatusMessage { get; set; } = string.Empty;
    public string CurrentFile { get; set; } = string.Empty;
    /// <summary>
    /// This index starts at 1 and runs up to TotalFiles.
    /// </summary>
    public int CurrentFileIndex { get; set; }
    public int TotalFiles { get; set; }
    public double TotalProgressPercent { get; set; }
}
