/*
 * Stands in for the app's dialog and licence-server services in the App tests. FakeDialogs answers
 * every file dialog with the path a test puts in File and every question with Answer. It records
 * error messages and ignores preview, print, copy and folder requests. OfflineServer fails every
 * call with ServerUnavailableException.
 */
using AthleticsManager.App.Services;
using AthleticsManager.Licensing;
using AthleticsManager.Reports;

namespace AthleticsManager.Tests.App;

/// <summary>Answers the dialogs as a user would: the file chosen and the answer to a question are set by the test.</summary>
public sealed class FakeDialogs : IDialogService
{
    /// <summary>
    /// Returned by both OpenFile and SaveFile, so one path answers whichever dialog the command
    /// under test opens next; null plays a cancelled dialog.
    /// </summary>
    public string? File { get; set; }
    public bool Answer { get; set; } = true;
    public List<string> Errors { get; } = new();

    public string? OpenFile(string filter) => File;
    public string? SaveFile(string filter, string defaultName) => File;
    public void ShowReportPreview(Report report) { }
    public void Print(Report report) { }
    public void ShowError(string message) => Errors.Add(message);
    public bool Confirm(string message) => Answer;
    public void CopyText(string text) { }
    public void OpenFolder(string path) { }
}

/// <summary>A licence server that cannot be reached.</summary>
public sealed class OfflineServer : ILicenseServerClient
{
    /// <summary>
    /// The members below are not async, so the exception is thrown at the call itself rather than
    /// inside a returned task.
    /// </summary>
    private static Exception Down() => new ServerUnavailableException("offline");
    public Task<ActivationResponse> ActivateAsync(ActivationRequest request, CancellationToken ct = default) => throw Down();
    public Task<ActivationResponse> RefreshAsync(ActivationRequest request, CancellationToken ct = default) => throw Down();
    public Task<ActivationResponse> UnbindAsync(ActivationRequest request, CancellationToken ct = default) => throw Down();
    public Task<string> GetLatestReleaseAsync(CancellationToken ct = default) => throw Down();
    public Task DownloadAsync(string file, string targetPath, CancellationToken ct = default) => throw Down();
}
