/*
 * Drives an import wizard over an EntrySource. ImportViewModel builds column, line and cell view
 * models in Reload. After every edit it re-parses the source, rebuilds or keeps the event mapping,
 * and runs a preview import through the session; that preview feeds the summary, the issue list
 * and whether Import can run. The child view models for cells, columns and events report changes
 * back to the owner. A shared _loading flag silences those callbacks while the owner sets values
 * itself. Event choices are kept per raw key and gender, so they survive a rebuild of the mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.App.Resources;
using AthleticsManager.Exchange.Entries;
using AthleticsManager.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using AthleticsManager.App.Services;
using AthleticsManager.Data;
using AthleticsManager.Exchange.Text;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Caption and value of one column choice in the import wizard.
/// </summary>
public sealed class ColumnOption
{
    public ColumnOption(EntryColumn column, string text)
    {
        Column = column;
        Text = text;
    }

    public EntryColumn Column { get; }

    public string Text { get; }

    public override string ToString() => Text;
}

/// <summary>One spreadsheet column with its chosen column and the column choices.</summary>
public sealed partial class ImportColumnVm : ObservableObject
{
    private readonly ImportViewModel _owner;

    public ImportColumnVm(ImportViewModel owner, int index, EntryColumn column)
    {
        _owner = owner;
        Index = index;
        // First throws if no option matches, but ColumnOptions holds one option per EntryColumn
        // value. Assigning the field directly keeps OnSelectedChanged from firing during
        // construction.
        _selected = _owner.ColumnOptions.First(o => o.Column == column);
    }

    public int Index { get; }

    public IReadOnlyList<ColumnOption> Options => _owner.ColumnOptions;

    [ObservableProperty]
    private ColumnOption _selected;

    /// <summary>
    /// Every change goes to the owner, which ignores it while it is loading.
    /// </summary>
    partial void OnSelectedChanged(ColumnOption value) => _owner.ColumnChanged(this);
}

/// <summary>
/// One problem raised while reading the import file, with its line, its text
/// and what it cost.
/// </summary>
public sealed class ImportIssueVm
{
    public ImportIssueVm(ImportIssue issue)
    {
        Line = issue.Line;
        Severity = issue.Severity;
        Text = Texts.ImportIssue(issue);
        // Any severity other than Error or Warning reads as nothing lost.
        SeverityText = issue.Severity switch
        {
            ImportSeverity.Error => Strings.Import_Skipped,
            ImportSeverity.Warning => Strings.Import_Partly,
            _ => Strings.Import_Nothing,
        };
    }

    public int Line { get; }

    public ImportSeverity Severity { get; }

    public string Text { get; }

    public string SeverityText { get; }
}

/// <summary>
/// One event from the import file on the event step of the import wizard:
/// what was read, how often, and the event it stands for.
/// </summary>
public sealed partial class EventMapVm : ObservableObject
{
    private readonly ImportViewModel _owner;
    private bool _loading;

    internal EventMapVm(ImportViewModel owner, EventMappingItem item, IReadOnlyList<Option<long?>> options)
    {
        _owner = owner;
        Item = item;
        Options = options;
        // Keeps the initial assignment of Selected from being reported to the owner as a mapping
        // choice. A skipped item shows options[0], the null entry. Otherwise the option with the
        // item's EventId is shown, or null if that event is not among the options.
        _loading = true;
        Selected = item.State == MappingState.Skip
            ? options[0]
            : options.FirstOrDefault(o => o.Value.HasValue && o.Value == item.EventId);
        _loading = false;
    }

    internal EventMappingItem Item { get; }

    public string Raw => Item.Raw;

    public string GenderText => Item.Gender is { } gender ? Texts.GenderShort(gender) : "—";

    public int Rows => Item.Rows;

    public IReadOnlyList<Option<long?>> Options { get; }

    public string StatusText
    {
        get
        {
            // The argument names the female caption for a female item and the male caption for any
            // other gender, null included.
            if (!Item.IsResolved && Item.OtherGenderOnly)
            {
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Import_OtherGenderOnly,
                    Item.Gender == Gender.Female ? Strings.Gender_Female : Strings.Gender_Male);
            }

            return Texts.Enum(Item.State);
        }
    }

    /// <summary>Rows still waiting for a decision.</summary>
    public bool IsUnresolved => !Item.IsResolved;

    /// <summary>Orders the rows so that those still waiting for a decision come first.</summary>
    public int SortKey => IsUnresolved ? 0 : Item.State is MappingState.Probable ? 1 : 2;

    [ObservableProperty]
    private Option<long?> _selected;

    partial void OnSelectedChanged(Option<long?> value)
    {
        // A null selection is not passed on. StatusText and IsUnresolved read Item, which the
        // owner has just updated through Choose, so they are raised afterwards.
        if (_loading || value is null)
        {
            return;
        }

        _owner.MappingChanged(this, value.Value);
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(IsUnresolved));
    }
}


/// <summary>Edits an entry list line by line: fields, columns, the header line, skipped lines and – in grid lists – the event that each event line stands for, until the list is fully determined and can be read in.</summary>
public sealed partial class ImportViewModel : ObservableObject
{
    /// <summary>The most lines shown.</summary>
    public const int PreviewRows = 3000;

    private readonly CompetitionSession _session;
    private readonly EntrySource _source;
    private readonly Action _close;
    private readonly EventAliasLibrary _aliases;
    /// <summary>
    /// Event id, or null for skip, chosen by the user for a raw key and gender; RebuildMapping
    /// reapplies these after each edit.
    /// </summary>
    private readonly Dictionary<(string raw, Gender? gender), long?> _choices = [];
    /// <summary>
    /// Null until the first Refresh builds it.
    /// </summary>
    private EventMapping? _mapping;
    /// <summary>
    /// Set while the owner writes into child view models, so their change callbacks return at once
    /// instead of re-entering.
    /// </summary>
    private bool _loading;

    public ImportViewModel(CompetitionSession session, EntrySource source, string title, Action close,
        EventAliasLibrary? aliases = null)
    {
        _session = session;
        _source = source;
        _close = close;
        // Without a library, one built from null is used.
        _aliases = aliases ?? new EventAliasLibrary(null);
        Title = title;
        // Options follow enum value order. ColumnChanged resets a duplicated column to the first
        // of these.
        ColumnOptions = Enum.GetValues(typeof(EntryColumn)).Cast<EntryColumn>()
            .Select(c => new ColumnOption(c, Texts.EntryColumn(c))).ToList();
        Sheets = source.Sheets.Select((s, i) => new Option<int>(i, s.Name)).ToList();
        // Assigning the field avoids OnSelectedSheetChanged. The current sheet index must lie
        // within Sheets.
        _selectedSheet = Sheets.Count > 0 ? Sheets[source.SheetIndex] : null;
        // Reload builds every collection and ends with Refresh, so the first preview is ready
        // after construction.
        Reload();
    }

    public string Title { get; }
    public bool IsTable => _source.Format == EntryFormat.Table;
    public string FormatText => IsTable ? Strings.Import_FormatTable : Strings.Import_FormatLynxPad;
    public IReadOnlyList<ColumnOption> ColumnOptions { get; }
    public ObservableCollection<ImportColumnVm> Columns { get; } = [];
    public ObservableCollection<ImportLineVm> Rows { get; } = [];
    public ObservableCollection<EventMapVm> EventMaps { get; } = [];

    /// <summary>
    /// With 5000 original lines, the text reports 3000 of 5000 shown.
    /// </summary>
    public string RowsInfo => _source.OriginalLines.Count > PreviewRows
        ? string.Format(CultureInfo.CurrentCulture, Strings.Import_RowsShown, PreviewRows, _source.OriginalLines.Count)
        : _source.HasEdits ? Strings.Import_Edited : Strings.Import_EditHint;

    /// <summary>The columns and lines of the editing page were reloaded.</summary>
    public event EventHandler? LayoutChanged;

    /// <summary>A list file has no <c>sheet</c> choice.</summary>
    public IReadOnlyList<Option<int>> Sheets { get; }
    /// <summary>
    /// Only a workbook with more than one sheet offers a choice.
    /// </summary>
    public bool HasSheets => _source.IsWorkbook && Sheets.Count > 1;

    [ObservableProperty] private Option<int>? _selectedSheet;

    partial void OnSelectedSheetChanged(Option<int>? value)
    {
        // Re-selecting the current sheet, or a change made while loading, does nothing.
        if (_loading || value == null || value.Value == _source.SheetIndex) return;
        _source.SelectSheet(value.Value);
        Reload();
    }

    public string HeaderText =>
        !IsTable ? "" : _source.HeaderLine is { } h ? string.Format(CultureInfo.CurrentCulture, Strings.Import_HeaderLine, h) : Strings.Import_NoHeader;

    [RelayCommand]
    private void UseAsHeader(ImportLineVm? line)
    {
        if (line == null || !IsTable) return;
        // Reload follows because the header decides which lines are skipped and how rows are
        // marked.
        _source.SetHeaderLine(line.Number);
        Reload();
    }

    [RelayCommand]
    private void NoHeader()
    {
        if (!IsTable) return;
        _source.SetHeaderLine(null);
        Reload();
    }

    private void Reload()
    {
        _loading = true;
        Columns.Clear();
        for (var i = 0; i < _source.Columns.Count; i++) Columns.Add(new ImportColumnVm(this, i, _source.Columns[i]));
        Rows.Clear();
        // At least one cell per row, even when the source has no width.
        var width = Math.Max(_source.Width, 1);
        // The preview is limited.
        foreach (var l in _source.OriginalLines.Take(PreviewRows))
        {
            var row = new ImportLineVm(this, l.Number)
            {
                IsHeader = IsTable && _source.HeaderLine == l.Number,
                IsSkipped = IsTable && _source.HeaderLine is { } h && l.Number < h,
                IsExcluded = _source.IsExcluded(l.Number),
            };
            // Cells receive text and edited state through the constructor, which sets fields
            // directly and so does not call CellEdited.
            row.Cells = Enumerable.Range(0, width).Select(i => new ImportCellVm(this, row, i, _source.Cell(l.Number, i), _source.IsEdited(l.Number, i))).ToArray();
            row.IsEdited = _source.IsLineEdited(l.Number);
            Rows.Add(row);
        }
        // Cleared before notifications and Refresh, so later user edits are handled again.
        _loading = false;
        foreach (var p in new[] { nameof(IsTable), nameof(FormatText), nameof(HeaderText), nameof(RowsInfo), nameof(HasSheets) })
            OnPropertyChanged(p);
        // Lets the view rebuild its columns for the new layout.
        LayoutChanged?.Invoke(this, EventArgs.Empty);
        Refresh();
    }

    internal void CellEdited(ImportCellVm cell)
    {
        // Ignores text written by Reload or RevertLine.
        if (_loading) return;
        var line = cell.Line;
        _source.SetCell(line.Number, cell.Column, cell.Text);
        // The edited flags are read back from the source rather than set to true.
        cell.IsEdited = _source.IsEdited(line.Number, cell.Column);
        line.IsEdited = _source.IsLineEdited(line.Number);
        OnPropertyChanged(nameof(RowsInfo));
        // Setting the header to the same line again and reloading rebuilds columns and rows from
        // the changed header text.
        if (line.IsHeader) { _source.SetHeaderLine(line.Number); Reload(); }
        else Refresh();
    }

    [RelayCommand]
    private void ToggleExclude(ImportLineVm? line)
    {
        if (line == null) return;
        // Flips the exclusion, then reads the resulting state back from the source.
        _source.Exclude(line.Number, !line.IsExcluded);
        line.IsExcluded = _source.IsExcluded(line.Number);
        OnPropertyChanged(nameof(RowsInfo));
        Refresh();
    }

    [RelayCommand]
    private void RevertLine(ImportLineVm? line)
    {
        if (line == null) return;
        // The header state is captured before the reverted cells are written under _loading, so
        // their setters do not write back into the source.
        _source.Revert(line.Number);
        var headerWas = line.IsHeader;
        _loading = true;
        foreach (var cell in line.Cells) { cell.Text = _source.Cell(line.Number, cell.Column); cell.IsEdited = false; }
        _loading = false;
        line.IsEdited = false;
        line.IsExcluded = false;
        OnPropertyChanged(nameof(RowsInfo));
        if (headerWas) { _source.SetHeaderLine(line.Number); Reload(); }
        else Refresh();
    }

    /// <summary>
    /// Example: choosing a column value already used by column 0 resets column 0 to the first
    /// option. Skip may repeat. _loading stops those resets from calling back here. All choices are
    /// then copied into the source in index order.
    /// </summary>
    internal void ColumnChanged(ImportColumnVm column)
    {
        if (_loading) return;
        var value = column.Selected.Column;
        _loading = true;
        // Each value may occur only once, otherwise the line is ambiguous.
        if (value != EntryColumn.Skip)
            foreach (var other in Columns.Where(c => !ReferenceEquals(c, column) && c.Selected.Column == value))
                other.Selected = ColumnOptions[0];
        _loading = false;
        for (var i = 0; i < Columns.Count; i++) _source.Columns[i] = Columns[i].Selected.Column;
        Refresh();
    }

    public bool HasEventMaps => EventMaps.Count > 0;
    [ObservableProperty] private string _eventMapsInfo = "";
    [ObservableProperty] private string _summary = "";
    public ObservableCollection<ImportIssueVm> Issues { get; } = [];

    /// <summary>
    /// Ignored before a mapping exists. The choice is stored for later rebuilds. Refresh skips the
    /// rebuild so the existing EventMaps rows, including the one being edited, are kept.
    /// </summary>
    internal void MappingChanged(EventMapVm row, long? eventId)
    {
        if (_mapping == null) return;
        _mapping.Choose(row.Item, eventId);
        _choices[(row.Item.RawKey, row.Item.Gender)] = eventId;
        Refresh(rebuildMapping: false);
    }

    private void RebuildMapping(EntryFile file)
    {
        var events = _session.Data.Events;
        // Rebuilt from the freshly parsed file; saved manual choices are then reapplied item by
        // item.
        _mapping = EventMapping.Build(file, events, _aliases.Aliases);
        foreach (var item in _mapping.Items)
            if (_choices.TryGetValue((item.RawKey, item.Gender), out var saved)) _mapping.Choose(item, saved);
        EventMaps.Clear();
        // Unresolved items come first, then items by raw text, ignoring case.
        foreach (var item in _mapping.Items.OrderBy(i => i.IsResolved ? 1 : 0).ThenBy(i => i.Raw, StringComparer.CurrentCultureIgnoreCase))
        {
            // Gender, number and name – the mapping needs no more, and only that is to be seen.
            var options = new List<Option<long?>> { new(null, Strings.Import_EventSkip) };
            // An item without gender is offered every event; otherwise events of its gender and
            // mixed events, by number, after the skip entry.
            options.AddRange(events.Where(e => item.Gender is not { } g || e.Gender == g || e.Gender == Gender.Mixed)
                .OrderBy(e => e.Number).Select(e => new Option<long?>(e.Id, AthletesViewModel.EventTitle(e))));
            EventMaps.Add(new EventMapVm(this, item, options));
        }
        // HasEventMaps is computed, so it must be raised by hand.
        OnPropertyChanged(nameof(HasEventMaps));
    }

    private void Refresh(bool rebuildMapping = true)
    {
        // The file is parsed anew on each refresh, picking up every edit, column and header
        // change.
        var file = _source.Parse();
        if (rebuildMapping || _mapping == null) RebuildMapping(file);
        var mapping = _mapping!;
        // The preview report drives the summary, the issues and HasChanges.
        var report = _session.Preview(w => EntryImport.Run(w, file, mapping));
        var unknown = mapping.Items.Where(i => !i.IsResolved).ToList();
        Summary = Texts.ImportSummary(report);
        // Example: 5 items, 2 unresolved covering 14 rows, formats with 5, 2 and 14; with no items
        // the text is empty.
        EventMapsInfo = mapping.Items.Count == 0 ? "" : string.Format(CultureInfo.CurrentCulture, Strings.Import_EventsInfo,
            mapping.Items.Count, unknown.Count, unknown.Sum(i => i.Rows));
        HasChanges = !report.IsEmpty;
        Issues.Clear();
        foreach (var i in report.Issues) Issues.Add(new ImportIssueVm(i));
        // Import can only run when the preview reported changes, so the command's state is
        // refreshed here.
        ImportCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty] private bool _hasChanges;

    [RelayCommand(CanExecute = nameof(HasChanges))]
    private void Import()
    {
        var file = _source.Parse();
        // A mapping is built on the spot if none exists yet.
        var mapping = _mapping ?? EventMapping.Build(file, _session.Data.Events, _aliases.Aliases);
        // If the run fails or gives no report, the wizard stays open and nothing is remembered.
        if (!_session.Run(Strings.Action_Import, w => EntryImport.Run(w, file, mapping), out ImportReport? report) || report == null) return;
        // Only here, after a successful import – in the preview, changes that may still be discarded would already be remembered.
        _aliases.Remember(mapping.ManualAliases());
        _close();
        var summary = Texts.ImportSummary(report);
        // Any error issue turns the message into an error that names the skipped rows; otherwise a
        // plain info is shown.
        if (report.Issues.Count(i => i.Severity == ImportSeverity.Error) > 0)
            _session.ReportError(string.Format(CultureInfo.CurrentCulture, Strings.Import_DoneWithSkipped, summary, report.RowsSkipped));
        else _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Import_Done, summary));
    }

    [RelayCommand]
    private void Cancel() => _close();
}

public sealed partial class ImportCellVm : ObservableObject
{
    public ImportCellVm(ImportViewModel owner, ImportLineVm line, int column, string text, bool isEdited)
    {
        _owner = owner;
        _text = text;
        Line = line;
        Column = column;
        _isEdited = isEdited;
    }

    private ImportViewModel _owner;

    public ImportLineVm Line { get; }
    public int Column { get; }

    private string _text;
    public string Text
    {
        get => _text;
        // Null becomes empty. Only a real change reaches the owner, which may still ignore it
        // while loading.
        set { if (!SetProperty(ref _text, value ?? "")) return; _owner.CellEdited(this); }
    }

    [ObservableProperty] private bool _isEdited;
}
