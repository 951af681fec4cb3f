/*
 * Runs the launcher window: the login, registration and forgot-password panels call AuthManager,
 * and a successful login or restored session fades to the main panel and starts an update run
 * through UpdateManager. Play goes through LaunchManager only after the update run has set
 * _isUpToDate, a process named steam is found and the status URL answers ONLINE. The flags
 * _isUpdating and _isUpToDate, plus the last error key and payload, are shared between these
 * handlers and UpdateTexts, which re-renders every localized text when the language changes. A
 * per-frame render hook eases the logo and title toward offsets set by mouse movement.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GallaRo.Config;
using GallaRo.Models;
using GallaRo.Services;

namespace GallaRo;

public partial class MainWindow : Window
{
    /// <summary>
    /// One client instance is passed to both managers and also used for the server status check, so
    /// its 30-minute timeout is the upper bound for every request made through it.
    /// </summary>
    private static readonly HttpClient SharedHttpClient = new() { Timeout = TimeSpan.FromMinutes(30) };

    private readonly UpdateManager _updateManager = new(SharedHttpClient);
    private readonly LaunchManager _launchManager = new();
    private readonly AuthManager _authManager = new(SharedHttpClient);
    
    /// <summary>
    /// Created fresh at the start of each update run and disposed and cleared in that run's finally
    /// block, so it is only non-null while an update is in progress.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Gates the Play button and decides whether UpdateTexts resets the status line; it is reset to
    /// false at the start of every update run and set to true only after a run succeeds.
    /// </summary>
    private bool _isUpToDate = false;
    /// <summary>
    /// Guards against overlapping update runs: a second call to PerformUpdateCheck while one is
    /// running returns without doing anything.
    /// </summary>
    private bool _isUpdating = false;

    // Zustand für Fehler-Übersetzung (falls Sprache zur Laufzeit geändert wird)
    private string _currentLoginErrorKey = string.Empty;
    /// <summary>
    /// Kept together with the key so that UpdateTexts can rebuild a visible message in the new
    /// language; the payload is appended unchanged after the translated key text.
    /// </summary>
    private string _currentLoginErrorPayload = string.Empty;

    public MainWindow()
    {
        InitializeComponent();
        // Rendering fires once per rendered frame and drives the parallax easing; this handler and
        // the LanguageChanged handler are removed again in OnWindowClosed so the static events
        // stop referencing the closed window.
        CompositionTarget.Rendering += OnRenderFrame;
        Loc.LanguageChanged += UpdateTexts;
        Closed += OnWindowClosed;
        // Fills all localized texts once at startup; later refreshes come through the
        // LanguageChanged subscription.
        UpdateTexts();
        Logger.Info("Launcher gestartet");
    }

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        CompositionTarget.Rendering -= OnRenderFrame;
        Loc.LanguageChanged -= UpdateTexts;
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left) DragMove();
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        LoginUsernameBox.Focus();

        // Ladezustand beim automatischen Login
        LoginButton.Content = Loc.Get("UI_RestoringSession");
        // Disables every input on all three auth panels while the stored session is checked, so no
        // manual login can start in parallel.
        SetAuthUiLoading(true);
        
        var sessionResult = await _authManager.TryRestoreSessionAsync();
        
        SetAuthUiLoading(false);
        LoginButton.Content = Loc.Get("Login_BtnLog");

        if (sessionResult.Success)
        {
            Logger.Info("Session automatisch wiederhergestellt");
            // A restored session skips the login form and goes straight to the same steps as a
            // manual login: panel switch, Steam status, then an update run.
            FadeTransition(LoginPanel, MainPanel);
            UpdateSteamStatusUI();
            await PerformUpdateCheck();
        }
    }
    
    // AUTHENTIFIZIERUNG & UI EVENTS

    private async void LoginButton_Click(object sender, RoutedEventArgs e) => await ProcessLoginAsync();
    private async void RegisterButton_Click(object sender, RoutedEventArgs e) => await ProcessRegisterAsync();

    private async void PasswordBox_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) await ProcessLoginAsync(); }
    private async void RegPasswordBox_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) await ProcessRegisterAsync(); }

    private void GoToRegister_Click(object sender, MouseButtonEventArgs e) => FadeTransition(LoginPanel, RegisterPanel);
    private void GoToLogin_Click(object sender, MouseButtonEventArgs e) => FadeTransition(RegisterPanel, LoginPanel);

    /// <summary>
    /// Toggles the login, register and forgot-password controls together, whichever panel is
    /// visible, so one pending request blocks all other auth actions.
    /// </summary>
    private void SetAuthUiLoading(bool isLoading)
    {
        LoginUsernameBox.IsEnabled = !isLoading;
        LoginPasswordBox.IsEnabled = !isLoading;
        LoginButton.IsEnabled = !isLoading;
        GoToRegisterBtn.IsEnabled = !isLoading;

        RegUsernameBox.IsEnabled = !isLoading;
        RegEmailBox.IsEnabled = !isLoading;
        RegPasswordBox.IsEnabled = !isLoading;
        RegisterButton.IsEnabled = !isLoading;
        GoToLoginBtn.IsEnabled = !isLoading;

        ForgotEmailBox.IsEnabled = !isLoading;
        ForgotSendBtn.IsEnabled = !isLoading;
        ForgotBackBtn.IsEnabled = !isLoading;
    }

    /// <summary>
    /// Picks the target by whether LoginPanel is visible; anything else goes to the register
    /// panel's text. Because FadeTransition collapses the old panel only after its fade-out
    /// completes, LoginPanel still counts as visible while it is fading out.
    /// </summary>
    private void ShowLoginError(string key, Brush brush, string payload = "")
    {
        _currentLoginErrorKey = key;
        _currentLoginErrorPayload = payload;

        if (LoginPanel.Visibility == Visibility.Visible)
        {
            LoginErrorText.Text = Loc.Get(key) + payload;
            LoginErrorText.Foreground = brush;
            LoginErrorText.Visibility = Visibility.Visible;
        }
        else
        {
            RegErrorText.Text = Loc.Get(key) + payload;
            RegErrorText.Foreground = brush;
            RegErrorText.Visibility = Visibility.Visible;
        }
    }

    private async Task ProcessRegisterAsync()
    {
        RegErrorText.Visibility = Visibility.Collapsed;
        string user = RegUsernameBox.Text.Trim();
        string email = RegEmailBox.Text.Trim();
        string pass = RegPasswordBox.Password;

        // Username and email must be non-empty after trimming and the password needs at least 6
        // characters; the email format is not checked here.
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(email) || pass.Length < 6)
        {
            ShowLoginError("Login_RegValidation", (Brush)FindResource("ErrorBrush"));
            return;
        }

        SetAuthUiLoading(true);
        RegisterButton.Content = Loc.Get("Login_Loading");

        var response = await _authManager.RegisterAsync(user, email, pass);

        SetAuthUiLoading(false);
        RegisterButton.Content = Loc.Get("Login_BtnReg");

        if (response.Success)
        {
            ShowLoginError("Login_RegSuccess", (Brush)FindResource("SuccessBrush"));
        }
        else
        {
            // A missing key or payload is turned into an empty string before lookup and
            // concatenation.
            ShowLoginError(response.MessageKey ?? "", (Brush)FindResource("ErrorBrush"), response.MessagePayload ?? "");
        }
    }

    private async Task ProcessLoginAsync()
    {
        LoginErrorText.Visibility = Visibility.Collapsed;

        string user = LoginUsernameBox.Text.Trim();
        string pass = LoginPasswordBox.Password;

        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass))
        {
            ShowLoginError("Login_FillFields", (Brush)FindResource("ErrorBrush"));
            return;
        }

        SetAuthUiLoading(true);
        LoginButton.Content = Loc.Get("Login_Loading");

        // IsChecked is a nullable bool, so an indeterminate checkbox counts as not remembered.
        bool remember = RememberMeCheckBox.IsChecked == true;
        var response = await _authManager.AttemptLoginAsync(user, pass, remember);

        SetAuthUiLoading(false);
        LoginButton.Content = Loc.Get("Login_BtnLog");

        if (response.Success)
        {
            // The password box is cleared on both success and failure, so a retry always needs the
            // password typed again.
            LoginPasswordBox.Clear();
            FadeTransition(LoginPanel, MainPanel);
            UpdateSteamStatusUI();
            await PerformUpdateCheck();
        }
        else
        {
            ShowLoginError(response.MessageKey ?? "", (Brush)FindResource("ErrorBrush"), response.MessagePayload ?? "");
            LoginPasswordBox.Clear();
        }
    }
    
    // PARALLAX ENGINE & UI

    private const double LogoParallaxStrength = 5.0;
    private const double TitleParallaxStrength = 1.5;
    /// <summary>
    /// Fraction of the remaining distance covered per frame. Example: target 5, current 0 gives 0.4
    /// after one frame and 0.768 after the second, so the motion is tied to the frame rate.
    /// </summary>
    private const double Smoothing = 0.08;
    
    private double _targetLogoX, _targetLogoY, _currentLogoX, _currentLogoY;
    private double _targetTitleX, _targetTitleY, _currentTitleX, _currentTitleY;

    private void Window_MouseMove(object sender, MouseEventArgs e)
    {
        var mousePos = e.GetPosition(this);
        double screenCenterX = ActualWidth / 2.0;
        double screenCenterY = ActualHeight / 2.0;

        // Normalizes the cursor to about -1..1 relative to the window centre. Example: a 800 px
        // wide window with the cursor at x = 600 gives (600 − 400) / 400 = 0.5, so the logo target
        // is 2.5 px and the title target is −0.75 px, moving the opposite way.
        double offsetX = (mousePos.X - screenCenterX) / screenCenterX;
        double offsetY = (mousePos.Y - screenCenterY) / screenCenterY;

        _targetLogoX = offsetX * LogoParallaxStrength;
        _targetLogoY = offsetY * LogoParallaxStrength;

        _targetTitleX = -offsetX * TitleParallaxStrength;
        _targetTitleY = -offsetY * TitleParallaxStrength;
    }

    private void OnRenderFrame(object? sender, EventArgs e)
    {
        _currentLogoX += (_targetLogoX - _currentLogoX) * Smoothing;
        _currentLogoY += (_targetLogoY - _currentLogoY) * Smoothing;

        _currentTitleX += (_targetTitleX - _currentTitleX) * Smoothing;
        _currentTitleY += (_targetTitleY - _currentTitleY) * Smoothing;

        LogoParallax.X = _currentLogoX;
        LogoParallax.Y = _currentLogoY;

        TitleParallax.X = _currentTitleX;
        TitleParallax.Y = _currentTitleY;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Logger.Info("Launcher geschlossen");
        Application.Current.Shutdown();
    }

    private async void UpdateButton_Click(object sender, RoutedEventArgs e) => await PerformUpdateCheck();

    /// <summary>
    /// The steps run in order: reentrancy guard, disable both buttons, clear the up-to-date flag,
    /// then start the run; Play stays disabled unless the run succeeds.
    /// </summary>
    private async Task PerformUpdateCheck()
    {
        if (_isUpdating) return;
        _isUpdating = true;
        UpdateButton.IsEnabled = false; 
        PlayButton.IsEnabled = false; 
        _isUpToDate = false;

        _cts = new CancellationTokenSource();
        SetStatus("Pruefe auf Updates...", "", Brushes.White);

        // Progress<T> is created on the UI thread, so OnProgress callbacks are posted back to it
        // and can touch controls directly.
        var progress = new Progress<UpdateProgress>(OnProgress);

        try
        {
            string version = await _updateManager.UpdateAllAsync(progress, _cts.Token);
            VersionText.Text = Loc.Get("UI_LocalVer") + version;
            // Both labels are filled from the single version string returned by UpdateAllAsync.
            ServerVersionText.Text = Loc.Get("UI_ServerVer") + version;
            
            SetStatus("OK", "Version " + version + " — OK", (Brush)FindResource("SuccessBrush"));
            ProgressText.Text = "100%";
            AnimateProgressBar(100);
            _isUpToDate = true; 
            PlayButton.IsEnabled = true;
        }
        catch (OperationCanceledException) { SetStatus("Canceled.", "", (Brush)FindResource("TextSecondaryBrush")); }
        catch (Exception ex)
        {
            Logger.Error("Update fehlgeschlagen", ex);
            SetStatus(Loc.Get("Update_FailTitle"), ex.Message, (Brush)FindResource("ErrorBrush")); 
        }
        finally
        {
            // Only the Update button is re-enabled here; Play was enabled in the success branch
            // alone, so after a cancel or failure the game cannot be started.
            UpdateButton.IsEnabled = true; _isUpdating = false;
            _cts?.Dispose(); _cts = null;
        }
    }

    /// <summary>
    /// The checks run cheapest first: up-to-date flag, local steam process, then a network status
    /// request; each failure sets a status message and returns before the launch is attempted.
    /// </summary>
    private async void PlayButton_Click(object sender, RoutedEventArgs e)
    {
        UpdateSteamStatusUI(); 

        if (!_isUpToDate)
        {
            SetStatus(Loc.Get("Launch_NeedUpdate"), "", (Brush)FindResource("ErrorBrush"));
            return;
        }

        if (!IsSteamRunning())
        {
            SetStatus(Loc.Get("Launch_SteamMissing"), Loc.Get("Launch_SteamDesc"), (Brush)FindResource("ErrorBrush"));
            return;
        }

        // Server-Status-Check: "ONLINE"
        try
        {
            // A 5-second token bounds the status request far below the client's 30-minute timeout;
            // a timeout surfaces as an exception and takes the check-failed branch.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var response = await SharedHttpClient.GetStringAsync(LauncherConfig.StatusUrl, cts.Token);
            
            // The response body is trimmed and compared case-insensitively, so "online\n" passes
            // while any other text counts as offline.
            if (!response.Trim().Equals("ONLINE", StringComparison.OrdinalIgnoreCase))
            {
                SetStatus(Loc.Get("Launch_OfflineTitle"), Loc.Get("Launch_OfflineDesc"), (Brush)FindResource("ErrorBrush"));
                return;
            }
        }
        catch (Exception ex)
        {
            Logger.Warn("Server-Status-Check fehlgeschlagen: " + ex.Message);
            SetStatus(Loc.Get("Launch_CheckFailTitle"), Loc.Get("Launch_CheckFailDesc"), (Brush)FindResource("ErrorBrush"));
            return;
        }

        try
        {
            _launchManager.LaunchGame();
            Logger.Info("Spiel gestartet");
            SetStatus(Loc.Get("Launch_Success"), Loc.Get("Launch_CanClose"), (Brush)FindResource("SuccessBrush"));
        }
        catch (Exception ex)
        {
            Logger.Error("Spielstart fehlgeschlagen", ex);
            SetStatus(Loc.Get("Launch_FailTitle"), ex.Message, (Brush)FindResource("ErrorBrush"));
        }
    }

    /// <summary>
    /// GetProcessesByName matches the process name without extension, so any running process named
    /// steam counts.
    /// </summary>
    private bool IsSteamRunning() => Process.GetProcessesByName("steam").Length > 0;

    private void UpdateSteamStatusUI()
    {
        if (IsSteamRunning())
        {
            SteamStatusText.Text = Loc.Get("UI_SteamActive");
            SteamStatusText.Foreground = (Brush)FindResource("SuccessBrush");
        }
        else
        {
            SteamStatusText.Text = Loc.Get("UI_SteamInactive");
            SteamStatusText.Foreground = (Brush)FindResource("ErrorBrush");
        }
    }

    private void OnProgress(UpdateProgress p)
    {
        StatusText.Text = p.StatusMessage;
        // The detail line is only replaced when a file count is reported; otherwise the previous
        // detail text stays.
        if (p.TotalFiles > 0) DetailText.Text = $"Datei {p.CurrentFileIndex}/{p.TotalFiles}: {p.CurrentFile}";
        AnimateProgressBar(p.TotalProgressPercent);
        // F0 rounds to a whole number, e.g. 42.6 shows as "43%".
        ProgressText.Text = $"{p.TotalProgressPercent:F0}%";
    }

    private void FadeTransition(FrameworkElement hidePanel, FrameworkElement showPanel)
    {
        var fadeOut = (Storyboard)FindResource("FadeOut");
        var fadeIn = (Storyboard)FindResource("FadeIn");

        // Each call clones the shared fade-out so its Completed handler attaches to a fresh copy
        // instead of piling up on the resource.
        var currentFadeOut = fadeOut.Clone();
        currentFadeOut.Completed += (s, e) =>
        {
            hidePanel.Visibility = Visibility.Collapsed;
            // Opacity is set to 0 before the panel becomes visible so the fade-in starts from
            // fully transparent.
            showPanel.Opacity = 0;
            showPanel.Visibility = Visibility.Visible;
            showPanel.BeginStoryboard(fadeIn);
        };
        hidePanel.BeginStoryboard(currentFadeOut);
    }

    private void AnimateProgressBar(double targetPercent)
    {
        // The fill width is a share of its parent's rendered width, e.g. a 400 px parent at 25%
        // gives 100 px. When the parent has no width yet, the call does nothing and the bar keeps
        // its current width.
        if (ProgressBarFill.Parent is FrameworkElement parent && parent.ActualWidth > 0)
        {
            double targetWidth = parent.ActualWidth * (targetPercent / 100.0);
            var anim = new DoubleAnimation
            {
                To = targetWidth, Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            // Starting a new animation on the same property replaces the running one, continuing
            // from the current animated width, so rapid progress reports do not queue up.
            ProgressBarFill.BeginAnimation(WidthProperty, anim);
        }
    }

    private void SetStatus(string main, string detail, Brush color)
    {
        StatusText.Text = main; StatusText.Foreground = color;
        DetailText.Text = detail;
    }

    private void LangDeBtn_Click(object sender, MouseButtonEventArgs e)
    {
        Loc.SetLanguage("DE");
        // Opacity 1.0 versus 0.4 marks which language button is active.
        LangDeBtn.Opacity = 1.0;
        LangEnBtn.Opacity = 0.4;
    }

    private void LangEnBtn_Click(object sender, MouseButtonEventArgs e)
    {
        Loc.SetLanguage("EN");
        LangDeBtn.Opacity = 0.4;
        LangEnBtn.Opacity = 1.0;
    }

    private void WebsiteLink_Click(object sender, MouseButtonEventArgs e)
    {
        // UseShellExecute hands the address to the shell so the system default browser opens it.
        Process.Start(new ProcessStartInfo("https://www.gameportal.example") { UseShellExecute = true });
    }

    // Passwort Vergessen Logik
    private void ForgotPassBtn_Click(object sender, MouseButtonEventArgs e)
    {
        ForgotErrorText.Visibility = Visibility.Collapsed;
        FadeTransition(LoginPanel, ForgotPassPanel);
    }

    private void ForgotBackBtn_Click(object sender, RoutedEventArgs e)
    {
        FadeTransition(ForgotPassPanel, LoginPanel);
    }

    private async void ForgotSendBtn_Click(object sender, RoutedEventArgs e)
    {
        ForgotErrorText.Visibility = Visibility.Collapsed;
        string email = ForgotEmailBox.Text.Trim();

        if (string.IsNullOrEmpty(email))
        {
            // The forgot-password panel stores its key in the same field as login and
            // registration, so the last message shown on any panel decides what UpdateTexts
            // re-renders.
            _currentLoginErrorKey = "Login_FillFields";
            ForgotErrorText.Text = Loc.Get("Login_FillFields");
            ForgotErrorText.Foreground = (Brush)FindResource("ErrorBrush");
            ForgotErrorText.Visibility = Visibility.Visible;
            return;
        }

        SetAuthUiLoading(true);
        var response = await _authManager.ForgotPasswordAsync(email);
        SetAuthUiLoading(false);

        if (response.Success)
        {
            _currentLoginErrorKey = "Login_ForgotSuccess";
            ForgotErrorText.Text = Loc.Get("Login_ForgotSuccess");
            ForgotErrorText.Foreground = (Brush)FindResource("SuccessBrush");
            ForgotErrorText.Visibility = Visibility.Visible;
        }
        else
        {
            _currentLoginErrorKey = response.MessageKey ?? "";
            // The payload is appended here but not stored, so a later language change rebuilds
            // this text from the key alone.
            ForgotErrorText.Text = Loc.Get(_currentLoginErrorKey) + response.MessagePayload;
            ForgotErrorText.Foreground = (Brush)FindResource("ErrorBrush");
            ForgotErrorText.Visibility = Visibility.Visible;
        }
    }

    private void UpdateTexts()
    {
        // Aktualisiert alle sprachabhängigen Texte beim Wechsel der Sprache.
        Application.Current.Dispatcher.Invoke(() =>
        {
            TitleBarText.Text = Loc.Get("UI_TitleBar");
            
            AuthTitleText.Text = Loc.Get("UI_AuthTitleLogin"); 
            LoginUserLabel.Text = Loc.Get("UI_UserOrEmail"); 
            LoginPassLabel.Text = Loc.Get("UI_Pass"); 
            RegTitleText.Text = Loc.Get("UI_AuthTitleReg"); 
            RegUserLabel.Text = Loc.Get("UI_User"); 
            RegEmailLabel.Text = Loc.Get("UI_Email"); 
            RegPassLabel.Text = Loc.Get("UI_Pass"); 
            GoToRegisterBtn.Text = Loc.Get("UI_GoToRegister"); 
            GoToLoginBtn.Text = Loc.Get("UI_GoToLogin");
            ForgotPassBtn.Text = Loc.Get("UI_ForgotPass");
            RememberMeLabel.Text = Loc.Get("UI_RememberMe");
            
            LoginButton.Content = Loc.Get("Login_BtnLog");
            RegisterButton.Content = Loc.Get("Login_BtnReg");
            
            ForgotTitleText.Text = Loc.Get("UI_ForgotPassTitle");
            ForgotEmailLabel.Text = Loc.Get("UI_Email");
            ForgotSendBtn.Content = Loc.Get("UI_BtnForgotSend");
            ForgotBackBtn.Content = Loc.Get("UI_BtnForgotBack");
            
            UpdateButton.Content = Loc.Get("UI_BtnUpdate");
            PlayButton.Content = Loc.Get("UI_BtnPlay");
            CloseButtonBottom.Content = Loc.Get("UI_BtnClose");
            
            if (!_isUpToDate) {
                // After a successful update the OK status is kept; otherwise, including after a
                // failure message, the status line goes back to the initial text.
                StatusText.Text = Loc.Get("UI_StatusInit");
            }

            // Refresh Version UI
            if (!VersionText.Text.Contains("."))
            {
                 // A text without a dot is taken to hold no version yet, so only the localized
                 // label plus a question mark is shown.
                 VersionText.Text = Loc.Get("UI_LocalVer") + "?"; // Fallback
            }
            else
            {
                // Extrahiere die nummerischen Werte für die Aktualisierung
                var versionParts = VersionText.Text.Split(':');
                // Splits on ':' and keeps the part after the first colon as the version. Example:
                // "Local: 1.4.0" yields " 1.4.0", trimmed and put after the new label; if the text
                // has no colon it stays unchanged.
                if (versionParts.Length > 1) VersionText.Text = Loc.Get("UI_LocalVer") + versionParts[1].Trim();
            }

            // Aktualisiere bestehende rote/grüne Fehlertexte, falls ein Fehler zuvor schon angezeigt ist.
            if (LoginErrorText.Visibility == Visibility.Visible && !string.IsNullOrEmpty(_currentLoginErrorKey))
            {
                 // Only a message that is currently visible and has a stored key is retranslated;
                 // the stored payload is appended again.
                 LoginErrorText.Text = Loc.Get(_currentLoginErrorKey) + _currentLoginErrorPayload;
            }
            if (ForgotErrorText.Visibility == Visibility.Visible && !string.IsNullOrEmpty(_currentLoginErrorKey))
            {
                 ForgotErrorText.Text = Loc.Get(_currentLoginErrorKey);
            }

            // The Steam status text is localized too, so it is rebuilt with the current process
            // check.
            UpdateSteamStatusUI();
        });
    }
}
