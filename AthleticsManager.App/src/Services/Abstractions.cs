namespace AthleticsManager.App.Services;


using AthleticsManager.Licensing;
using AthleticsManager.Reports;

/// <summary>
/// Records which event caused a backup to be made.
/// </summary>
public enum BackupReason { Open, Auto, Close, Restore, Manual }

/// <summary>Диалоги и печать за интерфейсом: само окно WPF в тесты не пустишь.</summary>
public interface IDialogService
{
    /// <summary>
    /// Returns null when the user cancels.
    /// </summary>
    string? OpenFile(string filter);

    string? SaveFile(string filter, string defaultName);

    void ShowReportPreview(Report report);

    void Print(Report report);

    void ShowError(string message);

    /// <summary>
    /// True only when the user agrees.
    /// </summary>
    bool Confirm(string message);

    void CopyText(string text);

    void OpenFolder(string path);
}

/// <summary>
/// The result of a licence renewal; Offline is kept separate from Failed, so no server reply is not
/// treated as a refusal.
/// </summary>
public enum RefreshResult { Renewed, Offline, Failed, Revoked, NoLicense }

/// <summary>Сервер лицензий за интерфейсом: в тестах фальшивка, в приложении HttpClient.</summary>
public interface ILicenseServerClient
{
    Task<ActivationResponse> ActivateAsync(ActivationRequest request, CancellationToken ct = default);

    /// <summary>
    /// Takes the same request as activation, but renews an existing binding.
    /// </summary>
    Task<ActivationResponse> RefreshAsync(ActivationRequest request, CancellationToken ct = default);

    /// <summary>Освобождает гнездо: на нём разрешено активировать другой машине.</summary>
    Task<ActivationResponse> UnbindAsync(ActivationRequest request, CancellationToken ct = default);

    /// <summary>Последний опубликованный выпуск приложения.</summary>
    Task<string> GetLatestReleaseAsync(CancellationToken ct = default);

    /// <summary>
    /// Saves the named file to targetPath.
    /// </summary>
    Task DownloadAsync(string file, string targetPath, CancellationToken ct = default);
}

/// <summary>
/// Отпечаток машины для привязки лицензии.
/// </summary>
public interface IMachineInfo
{
    /// <summary>
    /// The machine fingerprint that an activation is bound to.
    /// </summary>
    MachineFingerprint GetFingerprint();

    string MachineName { get; }
}
