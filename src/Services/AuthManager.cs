/*
 * Talks to the authentication web API at LauncherConfig.AuthApiUrl to register users, log them in,
 * request password resets and validate tokens, and keeps the logged-in user's token and name in
 * memory. A successful login fills CurrentToken and CurrentUsername. When rememberMe is set, the
 * token is also written to a hidden file next to the application. At a later start,
 * TryRestoreSessionAsync reads that file, posts the token to the validate-token endpoint and, if
 * the server accepts it, fills the same properties without a password. Logout clears both the
 * properties and the file. Every public async method catches its own exceptions and reports the
 * outcome as an AuthResponse; failed register, login and reset calls carry a MessageKey naming a
 * Loc entry and, where useful, a MessagePayload with the server body or exception message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using GallaRo.Config;
using GallaRo.Models;

namespace GallaRo.Services;

/// <summary>
/// Verwaltet Benutzer-Authentifizierung (Login, Register, Session-Persistenz).
/// </summary>
public class AuthManager
{
    /// <summary>
    /// Used for every API call; it is either the client passed to the constructor or one created
    /// there.
    /// </summary>
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Static and fixed, so all instances read, write and delete the same .auth_token file in the
    /// application's base directory.
    /// </summary>
    private static readonly string TokenFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".auth_token");

    /// <summary>
    /// Set only by a successful login or session restore and reset to null by Logout; a failed
    /// login or restore leaves the previous values untouched.
    /// </summary>
    public string? CurrentToken { get; private set; }
    public string? CurrentUsername { get; private set; }

    public AuthManager(HttpClient? httpClient = null)
    {
        _httpClient = httpClient ?? new HttpClient();
    }

    #region Session Persistence

    /// <summary>
    /// Versucht eine gespeicherte Session wiederherzustellen.
    /// </summary>
    public async Task<AuthResponse> TryRestoreSessionAsync()
    {
        // An exception here, such as an unreachable server or an unreadable body, returns a plain
        // failure but skips DeleteSavedToken, so the saved token stays on disk for the next start.
        // Only a non-success status or a body without Valid true removes it.
        try
        {
            string? savedToken = LoadSavedToken();
            if (string.IsNullOrEmpty(savedToken))
                return new AuthResponse { Success = false };

            Logger.Info("Versuche gespeicherten Token zu validieren");

            var payload = new { Token = savedToken };
            var response = await _httpClient.PostAsJsonAsync(
                $"{LauncherConfig.AuthApiUrl}/validate-token", payload);

            // A non-success status, for example 401 or 500, falls through to the deletion below in
            // the same way as a body with Valid false.
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<TokenValidationResult>();
                // Comparing with true also covers a result that is null because the body was JSON
                // null.
                if (result?.Valid == true)
                {
                    CurrentToken = savedToken;
                    // The name comes from the server's reply, because only the token is stored
                    // locally.
                    CurrentUsername = result.Username;
                    Logger.Info($"Session wiederhergestellt fuer: {CurrentUsername}");
                    return new AuthResponse { Success = true, Token = savedToken };
                }
            }

            // Token ungueltig - loeschen
            DeleteSavedToken();
            Logger.Info("Gespeicherter Token war ungueltig");
            return new AuthResponse { Success = false };
        }
        catch (Exception ex)
        {
            Logger.Warn($"Token-Validierung fehlgeschlagen: {ex.Message}");
            return new AuthResponse { Success = false };
        }
    }

    private void SaveToken(string token)
    {
        try
        {
            // On Windows, File.WriteAllText throws UnauthorizedAccessException for an existing
            // hidden file, so the Hidden attribute is cleared first and set again after writing.
            if (File.Exists(TokenFilePath))
                File.SetAttributes(TokenFilePath, FileAttributes.Normal);
            File.WriteAllText(TokenFilePath, token);
            File.SetAttributes(TokenFilePath, FileAttributes.Hidden);
        }
        catch (Exception ex)
        {
            // Failures are only logged; the login that called this still reports success, just
            // without a persisted session.
            Logger.Warn($"Token speichern fehlgeschlagen: {ex.Message}");
        }
    }

    private static string? LoadSavedToken()
    {
        try
        {
            // Trim drops surrounding whitespace such as a trailing newline. A missing file or any
            // read error yields null, which TryRestoreSessionAsync treats as having no saved
            // session.
            if (File.Exists(TokenFilePath))
                return File.ReadAllText(TokenFilePath).Trim();
        }
        catch { }
        return null;
    }

    private static void DeleteSavedToken()
    {
        try
        {
            // Errors are swallowed, so Logout and a rejected restore never throw because of the
            // file.
            if (File.Exists(TokenFilePath))
                File.Delete(TokenFilePath);
        }
        catch { }
    }

    #endregion

    #region API Methods

    /// <summary>
    /// Registriert einen neuen Benutzer per API.
    /// </summary>
    public async Task<AuthResponse> RegisterAsync(string username, string email, string password)
    {
        try
        {
            Logger.Info($"Registrierung fuer: {username}");

            var payload = new { Username = username, Email = email, Password = password };
            var response = await _httpClient.PostAsJsonAsync(
                $"{LauncherConfig.AuthApiUrl}/register", payload);

            if (response.IsSuccessStatusCode)
            {
                Logger.Info("Registrierung erfolgreich");
                return new AuthResponse { Success = true };
            }

            // Checks run in the order 2xx, 409, 429; any other status returns the raw response
            // body as MessagePayload under Auth_Error. Registration never sets CurrentToken, so
            // the user still has to log in afterwards.
            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                return new AuthResponse { Success = false, MessageKey = "Auth_UserTaken" };
            }

            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                return new AuthResponse { Success = false, MessageKey = "Auth_RateLimit" };
            }

            string errorContent = await response.Content.ReadAsStringAsync();
            Logger.Warn($"Registrierung fehlgeschlagen: {errorContent}");
            return new AuthResponse { Success = false, MessageKey = "Auth_Error", MessagePayload = errorContent };
        }
        catch (Exception ex)
        {
            Logger.Error("Registrierung Netzwerkfehler", ex);
            return new AuthResponse { Success = false, MessageKey = "Auth_NetworkError", MessagePayload = ex.Message };
        }
    }

    /// <summary>
    /// Login per API.
    /// </summary>
    public async Task<AuthResponse> AttemptLoginAsync(string username, string password, bool rememberMe = false)
    {
        try
        {
            Logger.Info($"Login-Versuch fuer: {username}");

            var loginData = new { Username = username, Password = password };
            var response = await _httpClient.PostAsJsonAsync(
                $"{LauncherConfig.AuthApiUrl}/login", loginData);

            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadFromJsonAsync<LoginResult>();
                // Token and name come from the reply body. When rememberMe is false, the token
                // lives only in memory, and an already saved token file is neither replaced nor
                // deleted.
                CurrentToken = data?.Token;
                CurrentUsername = data?.Username;

                // Token fuer Session-Persistenz speichern
                if (rememberMe && CurrentToken != null)
                    SaveToken(CurrentToken);

                Logger.Info($"Login erfolgreich: {CurrentUsername}");
                return new AuthResponse { Success = true, Token = data?.Token };
            }

            // 401 maps to Auth_WrongCreds and 429 is checked next; anything else passes the
            // response body on under Auth_LoginFail.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Logger.Warn("Login fehlgeschlagen: Falsche Credentials");
                return new AuthResponse { Success = false, MessageKey = "Auth_WrongCreds" };
            }
            
            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                return new AuthResponse { Success = false, MessageKey = "Auth_RateLimit" };
            }

            string errorContent = await response.Content.ReadAsStringAsync();
            Logger.Warn($"Login fehlgeschlagen: {errorContent}");
            return new AuthResponse { Success = false, MessageKey = "Auth_LoginFail", MessagePayload = errorContent };
        }
        catch (Exception ex)
        {
            Logger.Error("Login Netzwerkfehler", ex);
            return new AuthResponse { Success = false, MessageKey = "Auth_NetworkError", MessagePayload = ex.Message };
        }
    }

    /// <summary>
    /// Loggt den Benutzer aus und loescht den gespeicherten Token.
    /// </summary>
    public void Logout()
    {
        // Purely local: no request is sent to the server for this.
        CurrentToken = null;
        CurrentUsername = null;
        DeleteSavedToken();
        Logger.Info("Logout durchgefuehrt");
    }

    /// <summary>
    /// Fordert einen Passwort-Reset per Email an.
    /// </summary>
    public async Task<AuthResponse> ForgotPasswordAsync(string email)
    {
        try
        {
            Logger.Info("Passwort-Reset angefordert");
            var payload = new { Email = email };
            var response = await _httpClient.PostAsJsonAsync(
                $"{LauncherConfig.AuthApiUrl}/forgot-password", payload);

            // Only 429 gets its own key here; other failures return the server body under
            // Auth_Error.
            if (response.IsSuccessStatusCode)
                return new AuthResponse { Success = true };
                
            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                return new AuthResponse { Success = false, MessageKey = "Auth_RateLimit" };
            }

            string errorContent = await response.Content.ReadAsStringAsync();
            return new AuthResponse { Success = false, MessageKey = "Auth_Error", MessagePayload = errorContent };
        }
        catch (Exception ex)
        {
            Logger.Error("Passwort-Reset Netzwerkfehler", ex);
            return new AuthResponse { Success = false, MessageKey = "Auth_NetworkError", MessagePayload = ex.Message };
        }
    }

    #endregion

    // Helper classes
    private class LoginResult { public bool Success { get; set; } public string? Token { get; set; } public string? Username { get; set; } }
    /// <summary>
    /// Expected shape of the validate-token reply, of which TryRestoreSessionAsync reads Valid and
    /// Username.
    /// </summary>
    private class TokenValidationResult { public bool Valid { get; set; } public string? Username { get; set; } }
}
