/*
 * Holds a fixed in-code table of UI texts, keyed by message name, each with a German ("DE") and an
 * English ("EN") version, and looks them up for the current language. SetLanguage changes the
 * static Lang and then raises LanguageChanged, so subscribers can re-read their texts through Get;
 * the table itself is built once and not changed afterwards. Get falls back first to German and
 * then to the key itself, so any non-null key yields a string. The Auth_ keys match the MessageKey
 * values AuthManager returns, and the ones ending in ": " (Auth_Error, Auth_NetworkError,
 * Auth_LoginFail) are exactly those it returns together with a MessagePayload.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace GallaRo.Services;

/// <summary>
/// Einfaches Code-basiertes lokales Uebersetzungssystem (DE und EN) ohne XAML ResourceDictionary Refresh-Issues.
/// </summary>
public static class Loc
{
    /// <summary>
    /// Raised after Lang has been updated, so handlers that call Get already receive the new
    /// language. It fires on every SetLanguage call, even when the language did not change, and the
    /// ?. call skips it when nobody has subscribed.
    /// </summary>
    public static event System.Action? LanguageChanged;

    public static void SetLanguage(string lang)
    {
        // Upper-casing makes "en" match the "EN" entries, because the inner dictionaries use the
        // default case-sensitive comparer. Any other code, such as "FR", is accepted as well and
        // then gets German text from Get. A null argument throws NullReferenceException before
        // Lang or the event is touched.
        Lang = lang.ToUpper();
        LanguageChanged?.Invoke();
    }
    
    /// <summary>
    /// Starts as "DE", so Get returns German text before SetLanguage is ever called.
    /// </summary>
    public static string Lang { get; private set; } = "DE";

    /// <summary>
    /// Outer key is the message name and inner key the upper-case language code. Every entry has a
    /// DE value, which the German fallback in Get relies on, and a new language only needs its code
    /// added to the entries.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Dict = new()
    {
        { "Auth_UserTaken", new() { {"DE", "Nutzername ist bereits vergeben."}, {"EN", "Username is already taken."} } },
        { "Auth_Error", new() { {"DE", "Fehler: "}, {"EN", "Error: "} } },
        { "Auth_NetworkError", new() { {"DE", "Netzwerkfehler: "}, {"EN", "Network error: "} } },
        { "Auth_WrongCreds", new() { {"DE", "Falscher Nutzername oder Passwort."}, {"EN", "Incorrect username or password."} } },
        { "Auth_LoginFail", new() { {"DE", "Einloggen fehlgeschlagen: "}, {"EN", "Login failed: "} } },
        { "Auth_RateLimit", new() { {"DE", "Zu viele Anfragen. Bitte warte kurz."}, {"EN", "Too many requests. Please wait a moment."} } },
        { "Auth_SessionRestored", new() { {"DE", "Sitzung wiederhergestellt!"}, {"EN", "Session restored!"} } },
        { "Login_FillFields", new() { {"DE", "Bitte fülle beide Felder aus."}, {"EN", "Please fill in both fields."} } },
        { "Login_Loading", new() { {"DE", "LÄDT..."}, {"EN", "LOADING..."} } },
        { "Login_RegSuccess", new() { {"DE", "Erfolgreich registriert! Bitte logge dich nun ein."}, {"EN", "Successfully registered! Please log in now."} } },
        { "Login_RegValidation", new() { {"DE", "Name wird benötigt und Passwort mind. 6 Zeichen."}, {"EN", "Username required and password must be at least 6 chars."} } },
        { "Login_BtnLog", new() { {"DE", "LOGIN"}, {"EN", "LOGIN"} } },
        { "Login_BtnReg", new() { {"DE", "REGISTRIEREN"}, {"EN", "REGISTER"} } },
        { "Launch_Success", new() { {"DE", "🚀 Spiel gestartet!"}, {"EN", "🚀 Game started!"} } },
        { "Launch_CanClose", new() { {"DE", "Launcher kann geschlossen werden."}, {"EN", "Launcher can be closed."} } },
        { "Launch_NeedUpdate", new() { {"DE", "Bitte zuerst Update durchführen."}, {"EN", "Please perform an update first."} } },
        { "Launch_SteamMissing", new() { {"DE", "❌ Steam läuft nicht!"}, {"EN", "❌ Steam is not running!"} } },
        { "Launch_SteamDesc", new() { {"DE", "Steam muss gestartet sein, damit Multiplayer (Lobbys) funktioniert."}, {"EN", "Steam must be running for multiplayer details (lobbies) to work."} } },
        { "Launch_OfflineTitle", new() { {"DE", "⏳ Server Offline"}, {"EN", "⏳ Servers Offline"} } },
        { "Launch_OfflineDesc", new() { {"DE", "Die Server sind aktuell offline. Bitte warte auf den nächsten Playtest!"}, {"EN", "The servers are currently offline. Please wait for the next playtest!"} } },
        { "Launch_CheckFailTitle", new() { {"DE", "❌ Serverprüfung fehlgeschlagen"}, {"EN", "❌ Server check failed"} } },
        { "Launch_CheckFailDesc", new() { {"DE", "Konnte den Server-Status nicht abrufen."}, {"EN", "Could not fetch the server status."} } },
        { "Launch_FailTitle", new() { {"DE", "❌ Start fehlgeschlagen"}, {"EN", "❌ Launch failed"} } },
        { "Update_FailTitle", new() { {"DE", "❌ Update fehlgeschlagen"}, {"EN", "❌ Update failed"} } },
        
        // UI elements
        { "UI_TitleBar", new() { {"DE", "TORNEFEN"}, {"EN", "TORNEFEN"} } },
        { "UI_AuthTitleLogin", new() { {"DE", "LOGIN"}, {"EN", "LOGIN"} } },
        { "UI_AuthTitleReg", new() { {"DE", "REGISTER"}, {"EN", "REGISTER"} } },
        { "UI_User", new() { {"DE", "USERNAME"}, {"EN", "USERNAME"} } },
        { "UI_UserOrEmail", new() { {"DE", "USERNAME ODER E-MAIL"}, {"EN", "USERNAME OR EMAIL"} } },
        { "UI_Email", new() { {"DE", "E-MAIL"}, {"EN", "E-MAIL"} } },
        { "UI_Pass", new() { {"DE", "PASSWORD"}, {"EN", "PASSWORD"} } },
        { "UI_ForgotPass", new() { {"DE", "Passwort vergessen?"}, {"EN", "Forgot password?"} } },
        { "UI_ForgotPassTitle", new() { {"DE", "PASSWORT ZURÜCKSETZEN"}, {"EN", "RESET PASSWORD"} } },
        { "UI_GoToRegister", new() { {"DE", "Noch keinen Account? Registrieren"}, {"EN", "No account? Register"} } },
        { "UI_GoToLogin", new() { {"DE", "Bereits registriert? Login"}, {"EN", "Already registered? Login"} } },
        { "UI_BtnForgotSend", new() { {"DE", "LINK SENDEN"}, {"EN", "SEND LINK"} } },
        { "UI_BtnForgotBack", new() { {"DE", "ZURÜCK"}, {"EN", "BACK"} } },
        { "Login_ForgotSuccess", new() { {"DE", "E-Mail zum Zurücksetzen wurde gesendet!"}, {"EN", "Password reset email has been sent!"} } },
        { "Login_ForgotNeedEmail", new() { {"DE", "Bitte gib deine E-Mail Adresse ein."}, {"EN", "Please enter your email address."} } },
        { "UI_StatusInit", new() { {"DE", "Bereit. Klicke auf Update, um die Version zu prüfen."}, {"EN", "Ready. Click Update to check for new versions."} } },
        { "UI_BtnUpdate", new() { {"DE", "UPDATE"}, {"EN", "UPDATE"} } },
        { "UI_BtnPlay", new() { {"DE", "PLAY"}, {"EN", "PLAY"} } },
        { "UI_BtnClose", new() { {"DE", "CLOSE"}, {"EN", "CLOSE"} } },
        { "UI_LocalVer", new() { {"DE", "Lokale Version: "}, {"EN", "Local Version: "} } },
        { "UI_ServerVer", new() { {"DE", "Server-Version: "}, {"EN", "Server Version: "} } },
        { "UI_SteamActive", new() { {"DE", "Steam: Aktiv ✓"}, {"EN", "Steam: Active ✓"} } },
        { "UI_SteamInactive", new() { {"DE", "Steam: Nicht gefunden ❌"}, {"EN", "Steam: Not found ❌"} } },
        { "UI_CheckingSteam", new() { {"DE", "Steam: Prüfe..."}, {"EN", "Steam: Checking..."} } },
        { "UI_RememberMe", new() { {"DE", "Angemeldet bleiben"}, {"EN", "Remember me"} } },
        { "UI_RestoringSession", new() { {"DE", "Sitzung wird wiederhergestellt..."}, {"EN", "Restoring session..."} } },
    };

    /// <summary>
    /// Trace: with Lang "EN", Get("UI_BtnUpdate") returns "UPDATE"; with Lang "FR",
    /// Get("UI_ForgotPass") finds no FR value and returns "Passwort vergessen?"; Get("Foo") returns
    /// "Foo". A null key throws ArgumentNullException from TryGetValue.
    /// </summary>
    public static string Get(string key)
    {
        if (Dict.TryGetValue(key, out var translations))
        {
            if (translations.TryGetValue(Lang, out var val))
                return val;
            // Reached when Lang has no translation for this key, for example after
            // SetLanguage("FR").
            if (translations.TryGetValue("DE", out var valDe))
                return valDe;
        }
        // An unknown key comes back unchanged instead of causing an exception.
        return key;
    }
}
