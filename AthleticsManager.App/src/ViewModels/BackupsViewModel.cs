/*
 * Lists local backup copies of competition files, either those of the open file or all of them,
 * and lets the user restore a copy, open one, make one now or open the backups folder. BackupRowVm
 * wraps one BackupInfo with the texts a row shows. BackupsViewModel fills Items from
 * BackupService.List. Every command calls a delegate given to the constructor and then Refresh,
 * which rebuilds the list, keeps the selected copy and re-announces the derived properties.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

public sealed class BackupRowVm(BackupInfo info)
{
    public BackupInfo Info { get; } = info;
    public DateTime Time => Info.Time;
    public string TimeText => Info.Time.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.CurrentCulture);
    public string ReasonText => Texts.Enum(Info.Reason);

    /// <summary>
    /// From 1 MiB upward the size is in megabytes with one decimal, otherwise in whole kilobytes: 1
    /// 572 864 bytes gives "1.5 МБ" and 51 200 bytes gives "50 КБ", with the decimal mark taken
    /// from the current culture.
    /// </summary>
    public string SizeText
        => Info.Size >= 1024 * 1024
            ? (Info.Size / 1024.0 / 1024.0).ToString("0.0", CultureInfo.CurrentCulture) + " МБ"
            : (Info.Size / 1024.0).ToString("0", CultureInfo.CurrentCulture) + " КБ";

    public string FileName => Path.GetFileName(Info.Source);
    public string Source => Info.Source;
}

/// <summary>
/// Локальные копии файлов соревнований: копии открытого файла или все.
/// </summary>
public sealed partial class BackupsViewModel : ObservableObject
{
    private readonly BackupService _service;
    private readonly IDialogService _dialogs;
    private readonly Func<string?> _currentFile;
    private readonly Action<BackupInfo> _restore;
    private readonly Action<BackupInfo> _openCopy;
    private readonly Action _backupNow;

    /// <summary>
    /// Restore and OpenCopy can run only while HasSelection holds, so a new selection re-evaluates
    /// both.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(RestoreCommand), nameof(OpenCopyCommand))]
    private BackupRowVm? _selected;

    [ObservableProperty] private bool _showAll;

    public BackupsViewModel(
        BackupService service,
        IDialogService dialogs,
        Func<string?> currentFile,
        Action<BackupInfo> restore,
        Action<BackupInfo> openCopy,
        Action backupNow)
    {
        _service = service;
        _dialogs = dialogs;
        _currentFile = currentFile;
        _restore = restore;
        _openCopy = openCopy;
        _backupNow = backupNow;
    }

    public ObservableCollection<BackupRowVm> Items { get; } = new();

    /// <summary>
    /// Computed from the delegate on each read and never announced by itself, so Refresh raises it
    /// and the properties derived from it.
    /// </summary>
    public bool HasFile => _currentFile() is not null;

    /// <summary>Без открытого файла копий некуда относить — показываем все.</summary>
    public bool ShowsAll => ShowAll || !HasFile;

    public string Header
        => ShowsAll
            ? Strings.Backups_Title
            : string.Format(CultureInfo.CurrentCulture, Strings.Backups_ForFile, Path.GetFileName(_currentFile()));

    public string Folder => _service.Root;

    public void Refresh()
    {
        // The path is null when all copies are shown, otherwise it is the open file's path.
        var path = ShowsAll ? null : _currentFile();
        // Rows are rebuilt as new objects, so the selection is remembered by the copy's Path; if
        // that copy is no longer listed, Selected becomes null.
        var selected = Selected?.Info.Path;

        Items.Clear();
        foreach (var info in _service.List(path))
            Items.Add(new BackupRowVm(info));

        Selected = Items.FirstOrDefault(i => i.Info.Path == selected);
        // These values change with the open file, not with a field of this class, so they are
        // announced by hand; BackupNow's CanExecute depends on HasFile.
        foreach (var property in new[] { nameof(HasFile), nameof(ShowsAll), nameof(Header) })
            OnPropertyChanged(property);
        BackupNowCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Switching between this file's copies and all copies reloads the list.
    /// </summary>
    partial void OnShowAllChanged(bool value) => Refresh();

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void Restore(BackupRowVm? row)
    {
        var target = row ?? Selected;
        if (target is null)
            return;
        // The question names the source file without extension and the copy's time; declining
        // changes nothing.
        if (!_dialogs.Confirm(string.Format(CultureInfo.CurrentCulture, Strings.Backups_ConfirmRestore,
                Path.GetFileNameWithoutExtension(target.Source), target.Time)))
            return;

        _restore(target.Info);
        Refresh();
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void OpenCopy(BackupRowVm? row)
    {
        var target = row ?? Selected;
        if (target is null)
            return;
        _openCopy(target.Info);
        Refresh();
    }

    /// <summary>
    /// Commands get the row as a parameter; without one they act on the current selection.
    /// </summary>
    private bool HasSelection(BackupRowVm? row) => (row ?? Selected) is not null;

    [RelayCommand(CanExecute = nameof(HasFile))]
    private void BackupNow()
    {
        _backupNow();
        Refresh();
    }

    [RelayCommand]
    private void OpenFolder()
    {
        // The folder is created first so that it can be opened even before any copy has been made.
        Directory.CreateDirectory(_service.Root);
        _dialogs.OpenFolder(_service.Root);
    }
}
