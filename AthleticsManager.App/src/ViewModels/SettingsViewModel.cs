/*
 * Holds the settings screen, which edits the shared AppSettings object in place. Almost every
 * setter goes through Change, which applies the new value, calls the save action the owner
 * supplied, and then raises PropertyChanged for the calling property. The licence part shows a
 * LicenseDocument and uses LicenseService to activate a new key or unbind this computer. It
 * reports results through IFeedback and tells the owner through LicenseChanged or LicenseRemoved.
 * The defaults for a new competition read straight through D, and the judges live in row view
 * models that SaveDefaults copies back into the settings.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Model;
using AthleticsManager.Licensing;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Настройки программы: лицензия, сервер, обновления, резервные копии и параметры нового соревнования.
/// Каждое изменение сразу записывается в файл настроек (если он задан).
/// </summary>
public sealed partial class SettingsViewModel : ObservableObject
{
    private readonly AppSettings _settings;
    private readonly Action _save;
    private readonly IDialogService _dialogs;
    private readonly IFeedback _owner;
    private readonly LicenseService? _licenseService;
    /// <summary>
    /// A delegate rather than a stored competition, so each call sees whichever file is open now;
    /// CurrentChanged must be called after a switch so the command re-evaluates.
    /// </summary>
    private readonly Func<Competition?> _currentCompetition;

    public SettingsViewModel(AppSettings settings, Action save, IDialogService dialogs, IFeedback owner,
        LicenseService? licenseService, LicenseDocument license, Version currentVersion,
        Func<Competition?> currentCompetition, string? backupRoot)
    {
        _settings = settings;
        _save = save;
        _dialogs = dialogs;
        _owner = owner;
        _licenseService = licenseService;
        _currentCompetition = currentCompetition;
        Version = currentVersion.ToString(3);
        BackupFolder = backupRoot;
        // The licence fields and the judge rows are filled before the view binds, so the first
        // read already sees settings values.
        ShowLicense(license);
        LoadDefaults();
    }

    /// <summary>После смены ключа пользователем.</summary>
    public event EventHandler<LicenseDocument>? LicenseChanged;

    /// <summary>После снятия привязки с этого компьютера.</summary>
    public event EventHandler? LicenseRemoved;

    // ---- Лицензия ------------------------------------------------------

    [ObservableProperty] private string _licenseKey = "";
    [ObservableProperty] private string _licenseType = "";
    [ObservableProperty] private string _licenseOwner = "";
    [ObservableProperty] private string _licenseIssued = "";
    [ObservableProperty] private string _licenseOffline = "";

    /// <summary>
    /// Typing into NewKey re-evaluates ChangeKeyCommand, so the button turns on as soon as the text
    /// is not blank.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ChangeKeyCommand))]
    private string _newKey = "";

    /// <summary>
    /// While a server call is pending, both licence commands report they cannot run, so a second
    /// activation or unbind cannot start on top of it.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ChangeKeyCommand), nameof(UnbindCommand))]
    private bool _isBusy;

    /// <summary>Ручное продление; его даёт главное окно.</summary>
    public IAsyncRelayCommand? RefreshLicenseCommand { get; set; }

    /// <summary>
    /// Without a LicenseService both licence commands stay disabled; the `!` uses in the commands
    /// rely on this check.
    /// </summary>
    public bool CanManageLicense => _licenseService is not null;

    public void ShowLicense(LicenseDocument license)
    {
        LicenseKey = license.KeyId;
        LicenseType = LicenseTexts.KeyType(license);
        LicenseOwner = license.Owner;
        // The stored UTC-style time is converted to local time before only the date is shown; a
        // null offline limit shows the unlimited text instead.
        LicenseIssued = license.IssuedAt.ToLocalTime().ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);
        LicenseOffline = license.OfflineValidUntil is { } until
            ? until.ToLocalTime().ToString("dd.MM.yyyy HH:mm", CultureInfo.CurrentCulture)
            : Strings.Settings_OfflineUnlimited;
    }

    [RelayCommand]
    private void CopyKey()
    {
        _dialogs.CopyText(LicenseKey);
        _owner.Info(Strings.Settings_KeyCopied);
    }

    /// <summary>
    /// Only a blank field is rejected here; the key format is checked when the command runs.
    /// </summary>
    private bool CanChangeKey() => CanManageLicense && !IsBusy && NewKey.Trim().Length > 0;

    [RelayCommand(CanExecute = nameof(CanChangeKey))]
    private async Task ChangeKeyAsync()
    {
        // A key that does not normalize is refused before IsBusy is set, so no server call is
        // made.
        if (ProductKey.Normalize(NewKey) is not { } key)
        {
            _owner.Error(Strings.Activation_BadKeyFormat);
            return;
        }
        IsBusy = true;
        try
        {
            // ConfigureAwait(true) brings the continuation back to the UI thread, where bound
            // properties and events are raised.
            var outcome = await _licenseService!.ActivateOnlineAsync(key, false).ConfigureAwait(true);
            // Success alone is not enough: the screen is refreshed from a fresh Check, and if that
            // yields no licence the error branch below runs instead.
            if (outcome.Success && _licenseService.Check().License is { } doc)
            {
                NewKey = "";
                ShowLicense(doc);
                _owner.Info(Strings.Activation_Success);
                LicenseChanged?.Invoke(this, doc);
                return;
            }
            // A rejected licence document gets its own description; otherwise the error code is
            // described together with the date a transfer becomes possible.
            _owner.Error(outcome.RejectedLicense is { } rejected
                ? $"{Strings.ActivationError_BadLicense} {LicenseTexts.Describe(rejected)}"
                : LicenseTexts.Describe(outcome.Error, outcome.TransferAvailableFrom));
        }
        catch (ServerUnavailableException e)
        {
            // Other exceptions leave the method, but finally still clears IsBusy so the commands
            // come back.
            _owner.Error(string.Format(CultureInfo.CurrentCulture, Strings.Activation_NetworkError, e.Message));
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanUnbind() => CanManageLicense && !IsBusy;

    [RelayCommand(CanExecute = nameof(CanUnbind))]
    private async Task UnbindAsync()
    {
        if (!_dialogs.Confirm(Strings.Settings_UnbindConfirm))
        {
            return;
        }
        IsBusy = true;
        try
        {
            // False means the server refused; only a true result raises LicenseRemoved, and the
            // displayed licence fields are left as they were.
            if (await _licenseService!.UnbindAsync().ConfigureAwait(true))
            {
                LicenseRemoved?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _owner.Error(Strings.Settings_UnbindRefused);
            }
        }
        catch (ServerUnavailableException)
        {
            _owner.Error(Strings.Settings_UnbindNoNetwork);
        }
        finally
        {
            IsBusy = false;
        }
    }

    // ---- Сервер и обновления -------------------------------------------

    public string Version { get; }

    /// <summary>Свой адрес сервера; пусто — встроенный.</summary>
    public string ServerUrl
    {
        get => _settings.ServerUrl ?? "";
        set
        {
            var url = value.Trim();
            if (url.Length > 0 && !(Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https"))
            {
                _owner.Error(Strings.Settings_BadUrl);
                // Refused input is not saved; raising PropertyChanged makes the bound text box
                // read back the previous value.
                OnPropertyChanged();
                return;
            }
            _settings.ServerUrl = url;
            Save();
            OnPropertyChanged();
            // EffectiveServerUrl depends on the stored address, so it is announced too.
            OnPropertyChanged(nameof(EffectiveServerUrl));
        }
    }

    public string StandardServerUrl => AppSettings.BuiltInServerUrl;

    public string EffectiveServerUrl => _settings.EffectiveServerUrl.ToString();

    /// <summary>AM_SERVER_URL задан: он важнее настроек.</summary>
    public bool ServerOverridden => AppSettings.ServerUrlOverridden;

    [RelayCommand]
    private void ResetServer() => ServerUrl = "";

    public bool CheckUpdatesOnStart
    {
        get => _settings.CheckUpdatesOnStart;
        // CallerMemberName in Change supplies "CheckUpdatesOnStart", so the right property is
        // announced.
        set => Change(() => _settings.CheckUpdatesOnStart = value);
    }

    // ---- Резервные копии -----------------------------------------------

    public string? BackupFolder { get; }

    /// <summary>
    /// False when no backup root was passed in; OpenBackupFolder then does nothing.
    /// </summary>
    public bool HasBackupFolder => BackupFolder is not null;

    public bool BackupsEnabled
    {
        get => _settings.Backups.Enabled;
        set => Change(() => _settings.Backups.Enabled = value);
    }

    public int BackupInterval
    {
        get => _settings.Backups.IntervalMinutes;
        set => Change(() => _settings.Backups.IntervalMinutes = value);
    }

    public int BackupKeep
    {
        get => _settings.Backups.Keep;
        set => Change(() => _settings.Backups.Keep = value);
    }

    [RelayCommand]
    private void OpenBackupFolder()
    {
        if (BackupFolder is null)
        {
            return;
        }
        // The folder is created first so it can be opened even before any backup exists.
        Directory.CreateDirectory(BackupFolder);
        _dialogs.OpenFolder(BackupFolder);
    }

    // ---- Параметры нового соревнования ---------------------------------

    private CompetitionDefaults D => _settings.NewCompetition;

    /// <summary>
    /// Each default writes straight into the settings object and is saved at once; the property
    /// name comes from the setter itself.
    /// </summary>
    public string Location { get => D.Location; set => Change(() => D.Location = value); }
    public string Venue { get => D.Venue; set => Change(() => D.Venue = value); }
    public string Organizer { get => D.Organizer; set => Change(() => D.Organizer = value); }
    public string Organizers { get => D.Organizers; set => Change(() => D.Organizers = value); }
    public string ChiefJudge { get => D.ChiefJudge; set => Change(() => D.ChiefJudge = value); }
    public string ChiefJudgeCategory { get => D.ChiefJudgeCategory; set => Change(() => D.ChiefJudgeCategory = value); }
    public string ChiefJudgeRegion { get => D.ChiefJudgeRegion; set => Change(() => D.ChiefJudgeRegion = value); }
    public string ChiefSecretary { get => D.ChiefSecretary; set => Change(() => D.ChiefSecretary = value); }
    public string ChiefSecretaryCategory { get => D.ChiefSecretaryCategory; set => Change(() => D.ChiefSecretaryCategory = value); }
    public string ChiefSecretaryRegion { get => D.ChiefSecretaryRegion; set => Change(() => D.ChiefSecretaryRegion = value); }

    public ObservableCollection<DefaultJudgeRowVm> Judges { get; } = new();

    /// <summary>Параметры результатов взяты из соревнования (иначе — стандартные).</summary>
    public bool HasResultSettings => D.Settings is not null;

    /// <summary>Из какого соревнования взяты параметры.</summary>
    public string SettingsFrom => D.SettingsFrom;

    /// <summary>Открытый файл сменился: «взять из текущего» доступно только с ним.</summary>
    public void CurrentChanged() => TakeFromCurrentCommand.NotifyCanExecuteChanged();

    private bool HasCurrent() => _currentCompetition() is not null;

    [RelayCommand(CanExecute = nameof(HasCurrent))]
    private void TakeFromCurrent()
    {
        // Checked again because the command can run with a stale CanExecute after the file closes.
        if (_currentCompetition() is not { } competition)
        {
            return;
        }
        // The whole defaults object is replaced, judges included, so the rows must be rebuilt from
        // it.
        _settings.NewCompetition = CompetitionDefaults.From(competition);
        Save();
        LoadDefaults();
    }

    [RelayCommand]
    private void UseStandard()
    {
        // Only the result parameters and their source name are dropped; the names, places and
        // judges stay.
        D.Settings = null!;
        D.SettingsFrom = "";
        Save();
        LoadDefaults();
    }

    [RelayCommand]
    private void ClearDefaults()
    {
        if (!_dialogs.Confirm(Strings.Settings_ConfirmClear))
        {
            return;
        }
        // After confirmation all defaults, judges included, are reset to a fresh object.
        _settings.NewCompetition = new CompetitionDefaults();
        Save();
        LoadDefaults();
    }

    [RelayCommand]
    private void AddJudge()
    {
        // A blank row is saved at once, so the settings file holds a judge with empty fields until
        // it is filled in.
        Judges.Add(new DefaultJudgeRowVm(this));
        SaveDefaults();
    }

    [RelayCommand]
    private void RemoveJudge(DefaultJudgeRowVm? row)
    {
        // Remove returns false for a row not in the list, and then nothing is written.
        if (row is not null && Judges.Remove(row))
        {
            SaveDefaults();
        }
    }

    /// <summary>Судьи из строк — в настройки, и запись.</summary>
    public void SaveDefaults()
    {
        // The list is rebuilt from the rows each time instead of patched, so row order becomes
        // judge order.
        D.Judges = Judges.Select(j => new Judge { Role = j.Role, Name = j.Name, Category = j.Category, Region = j.Region }).ToList();
        Save();
    }

    private void LoadDefaults()
    {
        // Old rows are dropped first, so calling this again never duplicates judges.
        Judges.Clear();
        foreach (var judge in D.Judges)
        {
            var row = new DefaultJudgeRowVm(this);
            row.Load(() =>
            {
                row.Role = judge.Role;
                row.Name = judge.Name;
                row.Category = judge.Category;
                row.Region = judge.Region;
            });
            Judges.Add(row);
        }
        // Every text field reads through to the settings, so one refresh of all properties is enough.
        OnPropertyChanged(string.Empty);
    }

    private void Change(Action set, [System.Runtime.CompilerServices.CallerMemberName] string? property = null)
    {
        set();
        Save();
        OnPropertyChanged(property);
    }

    /// <summary>Пишет через сохранение владельца: без файла настроек ничего не пишется.</summary>
    private void Save() => _save();
}
