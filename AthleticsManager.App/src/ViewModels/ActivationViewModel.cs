using System.Globalization;
using System.Threading.Tasks;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.Licensing;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Das Freischalt-Fenster: Lizenzschlüssel eingeben + online bestätigen. Ist der Schlüssel bereits
/// aktiviert, kann er auf diese Installation übertragen werden.
/// </summary>
public sealed partial class ActivationViewModel : ObservableObject
{
    private readonly LicenseService _license;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _key = "";

    [ObservableProperty]
    private string _message;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand), nameof(TransferCommand))]
    private bool _isBusy;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(TransferCommand))]
    private bool _canTransfer;

    /// <summary>
    /// Schlüssel ändert sich → der Transfer-Vorschlag ist wieder aus.
    /// </summary>
    partial void OnKeyChanged(string value) => CanTransfer = false;

    public ActivationViewModel(LicenseService license, LicenseCheck current)
    {
        _license = license;
        // Den Grund einer zuletzt abgelehnten Aktivierung bzw. den Lizenzzustand erklären und den Schlüssel
        // vor-ausfüllen (aus der Lizenz oder dem zuletzt verwendeten Schlüssel).
        _message = current.State == LicenseState.NotActivated && license.LastRefusal is { } refusal
            ? LicenseTexts.DescribeRefusal(refusal)
            : LicenseTexts.Describe(current);
        // Prefill order: key of the current licence, then the last key used, else empty.
        _key = current.License?.KeyId ?? license.LastKey ?? "";
    }

    /// <summary>Wird nach einer erfolgreichen Aktivierung gefeuert.</summary>
    public event System.EventHandler? Activated;

    /// <summary>
    /// Whitespace-only keys keep Activate disabled.
    /// </summary>
    private bool CanActivate() => !IsBusy && Key.Trim().Length > 0;

    [RelayCommand(CanExecute = nameof(CanActivate))]
    private Task ActivateAsync() => RunAsync(transfer: false);

    private bool CanRunTransfer() => !IsBusy && CanTransfer;

    [RelayCommand(CanExecute = nameof(CanRunTransfer))]
    private Task TransferAsync() => RunAsync(transfer: true);

    private async Task RunAsync(bool transfer)
    {
        // Normalize returns null for a key in the wrong format; the check stops there without
        // going busy or calling the server.
        var key = ProductKey.Normalize(Key);
        if (key is null)
        {
            Message = Strings.Activation_BadKeyFormat;
            return;
        }

        // Writing the normalised key back raises OnKeyChanged, which resets CanTransfer before
        // this attempt runs.
        Key = key; // normalisierte Schreibweise zurückgeben
        IsBusy = true;
        Message = Strings.Activation_InProgress;
        try
        {
            // ConfigureAwait(true) keeps the continuation on the UI thread, since observable
            // properties and the Activated event are touched afterwards.
            var outcome = await _license.ActivateOnlineAsync(key, transfer).ConfigureAwait(true);
            if (outcome.Success)
            {
                Message = Strings.Activation_Success;
                Activated?.Invoke(this, System.EventArgs.Empty);
                return;
            }

            // Transfer nur anbieten, wenn der Fehler wirklich „schon aktiviert" heißt.
            CanTransfer = outcome.Error == ActivationError.BoundToOtherMachine;

            // A rejected licence message takes precedence over the generic error description.
            var rejected = outcome.RejectedLicense;
            Message = rejected is not null
                ? $"{Strings.ActivationError_BadLicense} {LicenseTexts.Describe(rejected)}"
                : LicenseTexts.Describe(outcome.Error, outcome.TransferAvailableFrom);
        }
        catch (ServerUnavailableException e)
        {
            // Only ServerUnavailableException is turned into a message; other exceptions propagate
            // after IsBusy is reset in finally.
            Message = string.Format(CultureInfo.CurrentCulture, Strings.Activation_NetworkError, e.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
