/*
 * View model for the main window. It keeps at most one open competition session and builds the
 * section view models around it. It also routes the menu commands (open, new, copy, close,
 * undo/redo, import, export), backups, license checks and updates. OpenFile opens the new session
 * before closing the old one and subscribes to its Changed event, and CloseSession undoes all of
 * that. The _dirty and _lastBackup fields are shared by OpenFile, CloseSession, MakeBackup and
 * AutoBackup, and they decide when a backup copy is written. File work runs inside Guard, which
 * turns file, SQLite and spreadsheet errors into error dialogs.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Protocols;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Exchange.Entries;
using AthleticsManager.Exchange.Text;
using AthleticsManager.Licensing;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Serilog;

namespace AthleticsManager.App.ViewModels;

/// <summary>Главное окно: какой файл открыт, какой раздел показан, действия меню.</summary>
public sealed partial class MainViewModel : ObservableObject, IFeedback, INavigator, IDisposable
{
    private readonly IDialogService _dialogs;
    private readonly UpdateService _updates;
    private readonly Action _shutdown;
    private readonly AppSettings? _settings;
    private readonly string? _settingsPath;
    private readonly ProtocolLibrary _library;
    private readonly BackupService? _backups;
    private readonly EventAliasLibrary _aliases;
    /// <summary>
    /// Clock used for backup timing. It defaults to DateTime.Now, so a supplied clock can drive the
    /// interval checks in AutoBackup.
    /// </summary>
    private readonly Func<DateTime> _now;
    private readonly LicenseService? _licenseService;
    private readonly LicenseMonitor? _licenseMonitor;

    /// <summary>
    /// Set by any session Changed event through OnDataChanged. It is cleared when a copy is made, a
    /// file is opened or a session is closed, and AutoBackup and CloseSession write a copy only
    /// while it is true.
    /// </summary>
    private bool _dirty;
    /// <summary>
    /// Time of the last copy, or of the last file opening. AutoBackup measures its interval from
    /// here.
    /// </summary>
    private DateTime _lastBackup;

    /// <summary>Известит главное окно, что лицензия больше не действует.</summary>
    public event EventHandler<LicenseCheck>? LicenseLost;

    /// <summary>
    /// Одна проверка лицензии через монитор; с <paramref name="forceRefresh"/> — с продлением.
    /// Диалоги после проверки показывает уже окно, а не <see cref="LicenseService"/>.
    /// </summary>
    public async Task<LicenseStatus?> LicenseTickAsync(bool forceRefresh = false)
    {
        // Returns null without checking when no license service was supplied, or when a tick is
        // still awaiting. This way a manual refresh cannot overlap a tick already in progress.
        if (_licenseMonitor == null || _licenseTickRunning)
        {
            return null;
        }

        _licenseTickRunning = true;
        try
        {
            var status = await _licenseMonitor.TickAsync(forceRefresh);

            // The refresh result is only logged here. RefreshLicenseAsync turns it into a
            // status-line message.
            if (status.Refresh is { } result)
            {
                Log.Information("Продление лицензии: {Result}", result);
            }

            var check = status.Check;
            // The tick continues only if the license is active and its document is present.
            // Otherwise it raises LicenseLost for the window and leaves the banner as it is.
            if (check is not { IsActive: true, License: { } doc })
            {
                Log.Warning("Лицензия больше не действует: {State}", status.Check.State);
                LicenseLost?.Invoke(this, status.Check);
                return status;
            }

            LicenseInfo = string.Format(CultureInfo.CurrentCulture,
                Strings.Main_LicenseInfo, LicenseTexts.KeyType(doc));
            Settings.ShowLicense(doc);

            // The banner text is shown only when the current (kind, urgency) pair differs from the
            // dismissed one. For example, dismissing a non-urgent warning keeps it hidden until
            // the same deadline turns urgent or another kind appears.
            _shownWarning = status.Warning is { } w ? (w.Kind, w.Urgent) : null;
            // The urgency flag follows the warning even while a dismissal hides its text.
            LicenseWarningUrgent = status.Warning?.Urgent == true;
            LicenseWarning = status.Warning is { } shown
                             && (_shownWarning != _dismissedWarning)
                ? LicenseTexts.Describe(shown, doc)
                : null;

            return status;
        }
        finally
        {
            _licenseTickRunning = false;
        }
    }

    /// <summary>Ручное продление лицензии: итог показывается в строке состояния.</summary>
    [RelayCommand]
    private async Task RefreshLicenseAsync()
    {
        // The tick is forced to renew. It returns null when there is no monitor or a tick is
        // already running, and then no case matches. Any result other than the three listed leaves
        // the status line unchanged.
        var tick = await LicenseTickAsync(true);
        switch (tick?.Refresh)
        {
            case RefreshResult.Renewed:
                Info(Strings.License_Renewed);
                break;
            case RefreshResult.Offline:
                Error(Strings.License_RefreshOffline);
                break;
            case RefreshResult.Failed:
                Error(Strings.License_RefreshFailed);
                break;
        }
    }

    /// <summary>
    /// Кружок на баннере: срок того же вида больше не показывается, пока не сменятся вид или срочность.
    /// Лицензия при этом проверяется как раньше — отказ по времени остаётся.
    /// </summary>
    [RelayCommand]
    private void DismissLicenseWarning()
    {
        // Only the pair is remembered here. The next tick compares against it, so a changed kind
        // or urgency brings the banner back.
        _dismissedWarning = _shownWarning;
        LicenseWarning = null;
    }

    [ObservableProperty] private string? _licenseWarning;
    [ObservableProperty] private bool _licenseWarningUrgent;
    private bool _licenseTickRunning;

    /// <summary>Что сейчас показано на баннере и что пользователь с этим сделал.</summary>
    private (LicenseDeadline Kind, bool Urgent)? _dismissedWarning, _shownWarning;
    /// <summary>
    /// Optional dependencies switch features off when null. Without settings or their path nothing
    /// is saved and the recent list stays empty. Without backups there is no Backups panel and
    /// MakeBackup returns false. Without a license service there is no monitor, so ticks return
    /// null.
    /// </summary>
    public MainViewModel(IDialogService dialogs, UpdateService updates, LicenseDocument license,
        Action shutdown, AppSettings? settings = null, string? settingsPath = null,
        LicenseService? licenseService = null, ProtocolLibrary? library = null,
        BackupService? backups = null, Func<DateTime>? now = null,
        EventAliasLibrary? aliases = null)
    {
        _backups = backups;
        _aliases = aliases ?? new EventAliasLibrary();
        _now = now ?? (() => DateTime.Now);

        _dialogs = dialogs;
        _updates = updates;
        _shutdown = shutdown;
        _settings = settings;
        _settingsPath = settingsPath;
        _library = library ?? new ProtocolLibrary();
        // Initial text comes from the license passed in; later ticks and license changes replace
        // it.
        _licenseInfo = string.Format(CultureInfo.CurrentCulture,
            Strings.Main_LicenseInfo, LicenseTexts.KeyType(license));
        _status = Strings.Main_NoFile;

        // Saves go through SaveSettings, which writes only real settings to their file, so the
        // default AppSettings built here is never written over the user's file.
        Settings = new SettingsViewModel(
            settings ?? new AppSettings(), SaveSettings, dialogs, this,
            licenseService, license, updates.CurrentVersion,
            () => Session?.Data.Competition, backups?.Root);

        if (backups is not null)
        {
            // The Backups panel calls back into this view model. Its manual copy passes report
            // true, so it is attempted even when automatic backups are disabled in settings.
            Backups = new BackupsViewModel(backups, dialogs,
                () => CurrentFile, RestoreBackup, OpenBackupCopy, () => MakeBackup(BackupReason.Manual, true));
        }

        // Пользователь уже сам сменил лицензию — показываем её как есть.
        Settings.LicenseChanged += (_, doc) =>
        {
            LicenseInfo = string.Format(CultureInfo.CurrentCulture,
                Strings.Main_LicenseInfo, LicenseTexts.KeyType(doc));
            // Fire-and-forget tick so the banner and settings reflect the newly chosen license.
            _ = LicenseTickAsync();
        };

        _licenseService = licenseService;
        if (licenseService != null)
        {
            _licenseMonitor = new LicenseMonitor(licenseService);
            // The settings panel shares this refresh command, but only when licensing is present.
            Settings.RefreshLicenseCommand = RefreshLicenseCommand;
            // Removing the license raises LicenseLost with a fresh check, the same path a failed
            // tick takes.
            Settings.LicenseRemoved += (_, _) => LicenseLost?.Invoke(this, licenseService.Check());
        }

        RefreshRecent();
    }

    public SettingsViewModel Settings { get; }

    [RelayCommand]
    private void ToggleSettings() => IsSettingsOpen = !IsSettingsOpen;

    [ObservableProperty] private bool _isSettingsOpen;
    [ObservableProperty] private bool _isBackupsOpen;

    /// <summary>
    /// The settings and backups panels exclude each other: opening one closes the other.
    /// </summary>
    partial void OnIsSettingsOpenChanged(bool value)
    {
        if (value)
        {
            IsBackupsOpen = false;
        }
    }

    partial void OnIsBackupsOpenChanged(bool value)
    {
        // Opening the panel resets ShowAll and reloads the list, so copies written since it was
        // last shown appear.
        if (!value || Backups is null)
        {
            return;
        }
        IsSettingsOpen = false;
        Backups.ShowAll = false;
        Backups.Refresh();
    }

    // ---- Резервные копии ----------------------------------------------

    public BackupsViewModel? Backups { get; }

    public bool CanBackup => Backups is not null;

    [RelayCommand]
    private void ToggleBackups() => IsBackupsOpen = Backups is not null && !IsBackupsOpen;

    /// <summary>
    /// Falls back to default backup settings when there are no settings. A new instance is built on
    /// each access.
    /// </summary>
    private BackupSettings BackupOptions => _settings?.Backups ?? new BackupSettings();

    /// <summary>
    /// <paramref name="report"/> — строка состояния рассказывает о копии (вручную и при открытии).
    /// Простая запись по таймеру её не затрагивает. Возвращает, сделана ли копия.
    /// </summary>
    private bool MakeBackup(BackupReason reason, bool report = false)
    {
        // No copy is possible without a backup service and an open session.
        if (_backups is null || Session is not { } session)
        {
            return false;
        }

        // With report true the Enabled setting is bypassed. Manual and before-restore copies are
        // therefore always attempted, while Auto, Open and Close copies respect the setting.
        if (!report && !BackupOptions.Enabled)
        {
            return false;
        }

        try
        {
            // The session's own SaveCopy writes the copy. The Keep setting is passed along as the
            // number of copies to retain.
            var backup = _backups.Create(session.Path, reason, BackupOptions.Keep, session.SaveCopy);
            // Success clears the edit flag and restarts the interval. On failure both stay as they
            // were, so the next AutoBackup tries again.
            _dirty = false;
            _lastBackup = _now();

            if (report)
            {
                Info(string.Format(CultureInfo.CurrentCulture, Strings.Backups_Made,
                    backup.Time.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.CurrentCulture)));
            }
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or SqliteException)
        {
            Log.Warning(ex, "Резервная копия {Path}", session.Path);
            Error(string.Format(CultureInfo.CurrentCulture, Strings.Backups_Failed, ex.Message));
            return false;
        }
    }

    /// <summary>Пишем копию, если есть правки и с прошлой копии прошёл интервал.</summary>
    public void AutoBackup()
    {
        if (!_dirty || Session is null)
        {
            return;
        }
        // The interval is at least one minute, so 0 or negative values act as 1. With 10 minutes
        // and the last copy at 12:00, a call at 12:09 returns and a call at 12:10 writes.
        if (_now() - _lastBackup < TimeSpan.FromMinutes(Math.Max(1, BackupOptions.IntervalMinutes)))
        {
            return;
        }
        // MakeBackup still checks the Enabled setting, since report is false here.
        MakeBackup(BackupReason.Auto);
    }

    private void RestoreBackup(BackupInfo backup)
    {
        Guard(() =>
        {
            var target = backup.Source;
            // Read first: the "before restore" copy below may prune the chosen copy away.
            var content = File.ReadAllBytes(backup.Path);

            // Текущее состояние файла, который сейчас откроется, тоже сохраняем; без этой копии
            // файл не перезаписывается.
            if (Session is { } open && SamePath(open.Path, target))
            {
                // If the safety copy fails, the restore stops before anything is overwritten;
                // MakeBackup has already shown the error. Clearing _dirty afterwards keeps
                // CloseSession from writing a second, Close copy.
                if (!MakeBackup(BackupReason.Restore, true)) return;
                _dirty = false;
                CloseSession();
            }
            else if (File.Exists(target) && _backups is not null)
            {
                // The current content of a file that is not open is saved without a status
                // message. If this throws, Guard stops the restore before the overwrite.
                _backups.Create(target, BackupReason.Restore, BackupOptions.Keep);
            }

            // Recreates the original folder in case it no longer exists.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllBytes(target, content);
            // Reopening goes through OpenFile, which also handles the section choice, the recent
            // list and the opening copy.
            OpenFile(target);
            IsBackupsOpen = false;
            Info(string.Format(CultureInfo.CurrentCulture, Strings.Backups_Restored, backup.Time));
        });
    }

    private void OpenBackupCopy(BackupInfo backup)
    {
        // The name is built from the source name plus the copy time. For example, Cup.amc gives
        // "Cup <yyyy-MM-dd HH-mm>.amc", using invariant digits.
        var suggested = Path.GetFileNameWithoutExtension(backup.Source) + " "
                        + backup.Time.ToString("yyyy-MM-dd HH-mm", CultureInfo.InvariantCulture) + ".amc";

        if (_dialogs.SaveFile(Strings.FileFilter_Competition, suggested) is not { } file)
        {
            return;
        }
        // Copying onto the source would replace it without the safety copy that RestoreBackup
        // makes, so it is refused.
        if (SamePath(file, backup.Source))
        {
            Error(Strings.Main_CopyOverSelf);
            return;
        }

        Guard(() =>
        {
            // If the target is the file now open, the session is closed first, so it is not left
            // working on a file replaced beneath it.
            if (CurrentFile is { } open && SamePath(file, open))
            {
                CloseSession();
            }
            File.Copy(backup.Path, file, true);
            OpenFile(file);
            IsBackupsOpen = false;
        });
    }

    /// <summary>
    /// Both paths are resolved to full form, relative ones against the current directory, and
    /// compared ignoring case.
    /// </summary>
    private static bool SamePath(string a, string b) =>
        string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);

    /// <summary>Заявки, ждущие сопоставления с участниками.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsImportOpen))]
    private ImportViewModel? _import;

    public bool IsImportOpen => Import is not null;

    /// <summary>Берёт заявки из выбранного файла.</summary>
    [RelayCommand(CanExecute = nameof(HasFile))]
    private void ImportEntries()
    {
        if (_dialogs.OpenFile(Strings.FileFilter_Entries) is { } file)
        {
            StartImport(file);
        }
    }

    /// <summary>Открывает заявки из файла.</summary>
    public void StartImport(string path)
    {
        // Reading the file can throw spreadsheet or I/O errors, which Guard turns into dialogs.
        Guard(() => ShowImport(EntrySource.FromFile(path), Path.GetFileName(path)));
    }

    /// <summary>Заявки, вставленные из буфера обмена.</summary>
    public void ImportText(string text)
    {
        // Empty or whitespace-only clipboard text is ignored without a message.
        if (text.Trim().Length == 0)
        {
            return;
        }
        ShowImport(EntrySource.FromText(text), Strings.Import_FromClipboard);
    }

    private void ShowImport(EntrySource source, string what)
    {
        // Import needs an open session. The other panels are closed, and the import's close
        // callback clears Import, which hides it again.
        if (Session is not { } session)
        {
            return;
        }
        IsSettingsOpen = false;
        IsBackupsOpen = false;
        Import = new ImportViewModel(session, source,
            string.Format(CultureInfo.CurrentCulture, Strings.Import_Title, what),
            () => Import = null, _aliases);
    }

    /// <summary>Выгрузка соревнования в таблицу CSV.</summary>
    [RelayCommand(CanExecute = nameof(HasFile))]
    private void ExportTable() => Export(Strings.FileFilter_Csv, Strings.Export_TableName, ".csv",
        data => EntryTable.Write(data, ';'), TextFile.Utf8Bom);

    /// <summary>Выгрузка соревнования в формат LynxPad.</summary>
    [RelayCommand(CanExecute = nameof(HasFile))]
    private void ExportLynxPad() => Export(Strings.FileFilter_LynxPad, Strings.Export_LynxPadName, ".txt",
        data => LynxPadEntries.Write(data, ','), TextFile.Utf16);

    /// <summary>
    /// The suggested name comes from nameFormat and the session file name. The text produced by
    /// write is saved in the given encoding, and Guard reports any write failure.
    /// </summary>
    private void Export(string filter, string nameFormat, string extension,
        Func<CompetitionData, string> write, Encoding encoding)
    {
        if (Session is not { } session)
        {
            return;
        }
        var suggested = string.Format(CultureInfo.CurrentCulture, nameFormat,
            Path.GetFileNameWithoutExtension(session.Path)) + extension;
        if (_dialogs.SaveFile(filter, suggested) is not { } path)
        {
            return;
        }
        Guard(() =>
        {
            TextFile.Write(path, write(session.Data), encoding);
            Info(string.Format(CultureInfo.CurrentCulture, Strings.Export_Done, path));
        });
    }

    public void DropFile(string path)
    {
        // The extension is lowercased, so ".AMC" matches too. Entry files are accepted only while
        // a competition is open; otherwise they fall to the default and are reported as unknown.
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".amc":
                OpenFileSafe(path);
                break;
            case ".csv" or ".txt" or ".xlsx" or ".xlsm" or ".xls" when HasFile:
                StartImport(path);
                break;
            default:
                Error(Strings.Main_DropUnknown);
                break;
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasFile), nameof(Title))]
    [NotifyCanExecuteChangedFor(nameof(SaveCopyCommand), nameof(CloseCommand),
        nameof(ImportEntriesCommand), nameof(ExportTableCommand), nameof(ExportLynxPadCommand))]
    private CompetitionSession? _session;

    public bool HasFile => Session is not null;
    public string? CurrentFile => Session?.Path;

    /// <summary>
    /// Uses the competition name, or the file name when that name is empty, followed by the
    /// application title.
    /// </summary>
    public string Title => Session is { } s
        ? (s.Data.Competition.Name.Length > 0 ? s.Data.Competition.Name : Path.GetFileNameWithoutExtension(s.Path))
          + " — " + Strings.AppTitle
        : Strings.AppTitle;

    [ObservableProperty] private CompetitionViewModel? _competition;
    [ObservableProperty] private ProgramViewModel? _program;
    [ObservableProperty] private AthletesViewModel? _athletes;
    [ObservableProperty] private TeamScoresViewModel? _teamScores;
    [ObservableProperty] private ProtocolsViewModel? _protocols;
    [ObservableProperty] private MainSection _section = MainSection.Program;

    /// <summary>Последние открывавшиеся файлы: новые сверху, без повторов.</summary>
    public ObservableCollection<string> RecentFiles { get; } = new();

    [ObservableProperty] private string _status;
    [ObservableProperty] private bool _statusIsError;
    [ObservableProperty] private string _licenseInfo;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(UpdateText))]
    [NotifyCanExecuteChangedFor(nameof(InstallUpdateCommand))]
    private UpdateManifest? _availableUpdate;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(InstallUpdateCommand), nameof(CheckUpdatesCommand))]
    private bool _isUpdating;

    /// <summary>
    /// Empty when no update is known.
    /// </summary>
    public string UpdateText => AvailableUpdate is { } u
        ? string.Format(CultureInfo.CurrentCulture, Strings.Update_Available, u.Version)
        : "";

    public void Info(string message)
    {
        Status = message;
        StatusIsError = false;
    }

    public void Error(string message)
    {
        Status = message;
        StatusIsError = true;
    }

    public void OpenFile(string path)
    {
        // The new session is opened before the old one is closed. If opening throws, the current
        // file stays open and untouched.
        var session = CompetitionSession.Open(path, this);
        CloseSession();
        // One handler refreshes undo texts and the title; the other marks unsaved edits for
        // backup.
        session.Changed += OnSessionChanged;
        session.Changed += OnDataChanged;
        Session = session;
        Competition = new CompetitionViewModel(session, _dialogs);
        Athletes = new AthletesViewModel(session, _dialogs);
        Program = new ProgramViewModel(session, _dialogs, this);
        TeamScores = new TeamScoresViewModel(session);
        Protocols = new ProtocolsViewModel(session, _dialogs, _library);
        IsSettingsOpen = false;
        Settings.CurrentChanged();
        // A competition with no events and no athletes opens on the Competition section, otherwise
        // on Program.
        Section = session.Data.Events.Count == 0 && session.Data.Athletes.Count == 0
            ? MainSection.Competition
            : MainSection.Program;
        // Fills the undo/redo texts and the title for the new session.
        OnSessionChanged(this, EventArgs.Empty);

        // _dirty is reset after setup. An opening copy is made only for non-empty files, but
        // _lastBackup restarts either way, so the first automatic copy waits a full interval.
        _dirty = false;
        if (session.Data.Events.Count > 0 || session.Data.Athletes.Count > 0)
        {
            MakeBackup(BackupReason.Open);
        }
        _lastBackup = _now();
        Info(string.Format(CultureInfo.CurrentCulture, Strings.Main_Opened, path));
        if (_settings is not null)
        {
            // The recent list is updated and written only when settings exist. SaveSettings logs
            // I/O failures instead of throwing.
            _settings.AddRecent(path);
            SaveSettings();
            RefreshRecent();
        }
    }

    /// <summary>Переходит к участнику (из протоколов, командного зачёта).</summary>
    public void ShowAthlete(long athleteId)
    {
        Section = MainSection.Athletes;
        // Athletes is null when no file is open; the section still switches.
        Athletes?.Focus(athleteId);
    }

    /// <summary>Открывает круг и выбирает лист.</summary>
    public void ShowRound(long roundId, ProgramTab tab)
    {
        Section = MainSection.Program;
        Program?.Select(roundId, tab);
    }

    private void OnSessionChanged(object? sender, EventArgs e)
    {
        // Texts are empty when there is nothing to undo or redo, or no session.
        UndoText = Session?.UndoDescription is { } u ? string.Format(CultureInfo.CurrentCulture, Strings.Main_UndoWhat, u) : "";
        RedoText = Session?.RedoDescription is { } r ? string.Format(CultureInfo.CurrentCulture, Strings.Main_RedoWhat, r) : "";
        OnPropertyChanged(nameof(Title));
        UndoCommand.NotifyCanExecuteChanged();
        RedoCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty] private string _undoText = "";
    [ObservableProperty] private string _redoText = "";

    private void OnDataChanged(object? sender, EventArgs e) => _dirty = true;

    private void CloseSession()
    {
        if (Session is null)
        {
            return;
        }
        // Unsaved edits get a Close copy before disposal. The handlers are detached before
        // Dispose, so the old session no longer reaches this view model.
        if (_dirty)
        {
            MakeBackup(BackupReason.Close);
        }
        _dirty = false;
        Import = null;
        Session.Changed -= OnSessionChanged;
        Session.Changed -= OnDataChanged;
        Session.Dispose();
        Session = null;
        Competition = null;
        Program = null;
        Athletes = null;
        TeamScores = null;
        Protocols = null;
        // Lets settings and the undo/redo texts and title reflect that no file is open.
        Settings.CurrentChanged();
        OnSessionChanged(this, EventArgs.Empty);
    }

    private void SaveSettings()
    {
        // Without settings or their path nothing is written. Only IOException is caught and
        // logged; other exceptions propagate.
        if (_settings is null || _settingsPath is null)
        {
            return;
        }
        try
        {
            _settings.Save(_settingsPath);
        }
        catch (IOException ex)
        {
            Log.Warning(ex, "Сохранение настроек");
        }
    }

    private void RefreshRecent()
    {
        RecentFiles.Clear();
        // The list is empty when there are no settings.
        foreach (var file in _settings?.RecentFiles ?? new())
        {
            RecentFiles.Add(file);
        }
    }

    /// <summary>
    /// Entry point for callers outside the commands, such as dropped files, with Guard's error
    /// dialogs.
    /// </summary>
    public void OpenFileSafe(string path) => Guard(() => OpenFile(path));

    [RelayCommand]
    private void Open()
    {
        if (_dialogs.OpenFile(Strings.FileFilter_Competition) is { } file)
        {
            Guard(() => OpenFile(file));
        }
    }

    [RelayCommand]
    private void OpenRecent(string? path)
    {
        if (path is null)
        {
            return;
        }
        // A vanished file is reported and removed from the saved recent list instead of being
        // opened.
        if (!File.Exists(path))
        {
            Error(string.Format(CultureInfo.CurrentCulture, Strings.Main_FileMissing, path));
            _settings?.RecentFiles.Remove(path);
            SaveSettings();
            RefreshRecent();
            return;
        }
        Guard(() => OpenFile(path));
    }

    [RelayCommand]
    private void New()
    {
        if (_dialogs.SaveFile(Strings.FileFilter_Competition, Strings.Main_NewFileName) is not { } path)
        {
            return;
        }
        Guard(() =>
        {
            // The chosen path is compared with the open file as given, ignoring case. If it
            // matches, that session is closed before the file is deleted, so OpenFile starts from
            // no file at all.
            if (string.Equals(path, CurrentFile, StringComparison.OrdinalIgnoreCase))
            {
                CloseSession();
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            OpenFile(path);
            // Defaults from settings are applied as one session action named Action_ApplyDefaults,
            // and only when they are not empty.
            var defaults = _settings?.NewCompetition;
            if (defaults is { IsEmpty: false } && Session is { } open)
            {
                open.Run(Strings.Action_ApplyDefaults, w =>
                {
                    var competition = w.Load().Competition;
                    defaults.ApplyTo(competition);
                    w.SetCompetition(competition);
                });
                // The defaults are part of creating the file, not an edit to back up on close.
                _dirty = false;
            }
            Section = MainSection.Competition;
        });
    }

    [RelayCommand(CanExecute = nameof(HasFile))]
    private void SaveCopy()
    {
        if (Session is not { } session)
        {
            return;
        }
        // The suggested copy name adds the current time, for example "Cup <yyyy-MM-dd HH-mm>.amc".
        var suggested = Path.GetFileNameWithoutExtension(session.Path)
                        + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm", CultureInfo.InvariantCulture) + ".amc";
        if (_dialogs.SaveFile(Strings.FileFilter_Competition, suggested) is not { } file)
        {
            return;
        }
        // Saving the copy over the session's own file is refused.
        if (string.Equals(Path.GetFullPath(file), Path.GetFullPath(session.Path), StringComparison.OrdinalIgnoreCase))
        {
            Error(Strings.Main_CopyOverSelf);
            return;
        }
        Guard(() =>
        {
            session.SaveCopy(file);
            Info(string.Format(CultureInfo.CurrentCulture, Strings.Main_Copied, file));
        });
    }

    [RelayCommand(CanExecute = nameof(HasFile))]
    private void Close()
    {
        // Closing still writes a Close copy when there are unsaved edits.
        CloseSession();
        Info(Strings.Main_NoFile);
    }

    private bool CanUndo() => Session?.UndoDescription is not null;
    private bool CanRedo() => Session?.RedoDescription is not null;

    [RelayCommand(CanExecute = nameof(CanUndo))]
    private void Undo() => Guard(() => Session!.Undo());

    [RelayCommand(CanExecute = nameof(CanRedo))]
    private void Redo() => Guard(() => Session!.Redo());

    /// <summary>
    /// Disposing closes the session, including its Close copy when there are edits.
    /// </summary>
    public void Dispose() => CloseSession();

    // ---- Обновление ---------------------------------------------------

    [RelayCommand(CanExecute = nameof(CanCheckUpdates))]
    public async Task CheckUpdatesAsync()
    {
        Info(Strings.Update_Checking);
        try
        {
            // Null means no newer version. Check failures are logged and reported through Info,
            // not Error.
            AvailableUpdate = await _updates.CheckAsync();
            Info(AvailableUpdate is null
                ? string.Format(CultureInfo.CurrentCulture, Strings.Update_None, _updates.CurrentVersion.ToString(3))
                : UpdateText);
        }
        catch (Exception ex) when (ex is ServerUnavailableException or UpdateException)
        {
            Log.Warning(ex, "Проверка обновлений");
            Info(string.Format(CultureInfo.CurrentCulture, Strings.Update_Failed, ex.Message));
        }
    }

    private bool CanCheckUpdates() => !IsUpdating;

    private bool CanInstallUpdate() => AvailableUpdate is not null && !IsUpdating;

    [RelayCommand(CanExecute = nameof(CanInstallUpdate))]
    private async Task InstallUpdateAsync()
    {
        // IsUpdating disables both update commands for the duration of the download.
        IsUpdating = true;
        Info(Strings.Update_Downloading);
        try
        {
            var installer = await _updates.DownloadAsync(AvailableUpdate!);
            // On success the installer is launched and the application shuts down with IsUpdating
            // still true. Only the failure path re-enables the commands.
            UpdateService.LaunchInstaller(installer);
            _shutdown();
        }
        catch (Exception ex) when (ex is ServerUnavailableException or UpdateException
                                        or IOException or System.ComponentModel.Win32Exception)
        {
            Log.Warning(ex, "Установка обновления");
            Error(string.Format(CultureInfo.CurrentCulture, Strings.Update_Failed, ex.Message));
            IsUpdating = false;
        }
    }

    /// <summary>
    /// Любое действие с файлом проходит через это окно ошибок: открылся не тот файл
    /// или диск недоступен — приложение не валится, а честно объясняет.
    /// </summary>
    private void Guard(Action action)
    {
        // Spreadsheet errors get their own message, and file, access, SQLite and newer-version
        // errors show the exception text. Anything else propagates to the caller.
        try
        {
            action();
        }
        catch (SpreadsheetException ex)
        {
            Log.Warning(ex, "Чтение книги Excel");
            _dialogs.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.Error_Spreadsheet, ex.Message));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or SqliteException
                                       or NewerFileVersionException)
        {
            Log.Error(ex, "Операция с файлом");
            _dialogs.ShowError(ex.Message);
        }
    }
}
