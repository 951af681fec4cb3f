namespace GallaRo.Models;

/// <summary>
/// Ergebnis einer Auth-Anfrage (Login, Register, Session, Passwort-Reset).
/// </summary>
public class AuthResponse
{
    public bool Success { get; set; }
    public string? Token { get; set; }

    /// <summary>
    /// Loc-Schluessel der Meldung, die das Fenster zeigt.
    /// </summary>
    public string? MessageKey { get; set; }

    /// <summary>
    /// Text, der an die uebersetzte Meldung angehaengt wird (z.B. Fehlertext des Servers).
    /// </summary>
    public string? MessagePayload { get; set; }
}
