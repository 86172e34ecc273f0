/*
 * Drives the protocol screen. It lists templates from a ProtocolLibrary and keeps an editable
 * clone of the selected one in Editing. It exposes the clone's settings and columns as bindable
 * properties, lists the events or rounds to include, and turns the clone plus the checked ids into
 * a Report for printing or file export. Selecting a template clones it, and LoadEditing pushes the
 * values to the view while _loading blocks them from being written back. After that, every setter
 * goes through Set, which marks the template dirty and calls Changed to re-evaluate the output
 * commands and raise PreviewChanged. Session and library Changed events both run Refresh. Library
 * and file operations go through Guard, which logs IO, access and invalid-operation failures and
 * shows them in a dialog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Protocols;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AthleticsManager.Reports;
using Serilog;

namespace AthleticsManager.App.ViewModels;

public sealed partial class ProtocolsViewModel : ObservableObject
{
    /// <summary>
    /// Supplies the competition data, the format passed to ProtocolBuilder and the info/error
    /// reporting; its Changed event triggers Refresh.
    /// </summary>
    private readonly CompetitionSession _session;
    private readonly IDialogService _dialogs;
    private readonly ProtocolLibrary _library;
    /// <summary>
    /// Set in RefreshItems after the checked ids are captured, so checks carry over only between
    /// two lists of the same kind.
    /// </summary>
    private bool _roundItems;  // whether Items lists rounds rather than events

    /// <summary>
    /// Mirrors _library.All in the same order; Refresh rebuilds it only when the per-template keys
    /// differ.
    /// </summary>
    public ObservableCollection<ProtocolTemplate> Templates { get; } = new();

    [ObservableProperty]
    private ProtocolTemplate? _selectedTemplate;

    /// <summary>Редактируемая копия выбранного шаблона; правки вносятся в неё, а не в библиотеку.</summary>
    [ObservableProperty]
    private ProtocolTemplate? _editing;

    /// <summary>
    /// Set by Set and ColumnsEdited, cleared on selection and after a save; while it is true
    /// Refresh does not reassign the selection.
    /// </summary>
    [ObservableProperty]
    private bool _isDirty;

    /// <summary>
    /// Kept apart from Editing.Name; its trimmed value becomes the name on save, so a rename alone
    /// enables Save even when IsDirty is false.
    /// </summary>
    [ObservableProperty]
    private string _templateName = "";

    public ObservableCollection<ProtocolItemVm> Items { get; } = new();

    /// <summary>
    /// Number of checked Items, recounted by RefreshItems, OnItemChanged and the bulk check
    /// commands; CanOutput reads it.
    /// </summary>
    [ObservableProperty]
    private int _checkedCount;

    public ObservableCollection<ColumnVm> Columns { get; } = new();

    public IReadOnlyList<Option<NameStyle>> NameStyles { get; } = Option.All<NameStyle>();

    public IReadOnlyList<Option<BirthStyle>> BirthStyles { get; } = Option.All<BirthStyle>();

    public IReadOnlyList<Option<RoundsLayout>> RoundsLayouts { get; } = Option.All<RoundsLayout>();

    public IReadOnlyList<Option<OrientationChoice>> Orientations { get; } = Option.All<OrientationChoice>();

    /// <summary>Превью пересобирается каждый раз, когда меняется выбор или настройка.</summary>
    public event EventHandler? PreviewChanged;

    public ProtocolsViewModel(CompetitionSession session, IDialogService dialogs, ProtocolLibrary library)
    {
        _session = session;
        _dialogs = dialogs;
        _library = library;

        // Guard lets a load or import failure of the competition's stored templates show an error
        // instead of aborting construction.
        Guard(() => library.Import(ProtocolCatalog.Load(session.Data.Competition.ProtocolTemplates)));

        // Any change of competition data or of the library rebuilds templates, items and preview.
        session.Changed += (_, _) => Refresh();
        library.Changed += (_, _) => Refresh();

        // Refresh fills Templates first; SelectedTemplate is still null there, so its reselect is
        // skipped and the assignment below runs OnSelectedTemplateChanged once.
        Refresh();
        SelectedTemplate = Templates.FirstOrDefault();
    }

    private CompetitionData Data => _session.Data;

    // ------------------------------------------------------------------ свойства

    public bool HasItems => Editing?.Kind is ProtocolKind.StartList or ProtocolKind.Results or ProtocolKind.RoundResults;

    public bool IsResults => Editing?.Kind == ProtocolKind.Results;

    /// <summary>
    /// Judges and Regions protocols have no column table.
    /// </summary>
    public bool HasColumns => Editing is not null
        && Editing.Kind is not (ProtocolKind.Judges or ProtocolKind.Regions);

    public bool CanDelete => SelectedTemplate is { BuiltIn: false };

    public bool IsBuiltIn => SelectedTemplate?.BuiltIn ?? false;

    /// <summary>
    /// Only user templates can be overwritten. For example, a saved name "Final" retyped as " Final
    /// " trims back to "Final", so without other edits Save stays disabled.
    /// </summary>
    private bool CanSave() => SelectedTemplate is { BuiltIn: false } selected
        && (IsDirty || TemplateName.Trim() != selected.Name);

    private bool CanSaveAs() => Editing is not null;

    partial void OnSelectedTemplateChanged(ProtocolTemplate? value)
    {
        // Editing is a clone, so edits never touch the library instance until Save. BuiltIn is
        // copied back by hand because Clone does not carry it.
        Editing = value?.Clone();
        if (Editing is not null && value is not null)
            Editing.BuiltIn = value.BuiltIn;
        TemplateName = value?.Name ?? "";
        LoadEditing();
        // Cleared after LoadEditing, which itself cannot set it because _loading blocks Set during
        // the property refresh.
        IsDirty = false;
        // Items depend on Editing.Kind, so they are rebuilt for the new clone.
        RefreshItems();
        foreach (string p in new[]
        {
            nameof(HasItems), nameof(IsResults), nameof(HasColumns), nameof(CanDelete), nameof(IsBuiltIn),
        })
            OnPropertyChanged(p);
        // The commands' CanExecute read SelectedTemplate and Editing, so they are re-queried here
        // by hand.
        DeleteTemplateCommand.NotifyCanExecuteChanged();
        SaveTemplateCommand.NotifyCanExecuteChanged();
        SaveTemplateAsCommand.NotifyCanExecuteChanged();
        ExportTemplateCommand.NotifyCanExecuteChanged();
        Changed();
    }

    /// <summary>
    /// CanSave reads both IsDirty and TemplateName, hence the re-query on each change.
    /// </summary>
    partial void OnIsDirtyChanged(bool value) => SaveTemplateCommand.NotifyCanExecuteChanged();

    partial void OnTemplateNameChanged(string value) => SaveTemplateCommand.NotifyCanExecuteChanged();

    // --- элементы области протоколирования, через них меняется сама правка -------

    public string Title
    {
        get => Editing?.Title ?? "";
        // Every setter below routes through Set, so an edit marks the template dirty and refreshes
        // the preview.
        set => Set(t => t.Title = value);
    }

    public bool ShowOrganizers
    {
        get => Editing?.ShowOrganizers ?? false;
        set => Set(t => t.ShowOrganizers = value);
    }

    public bool ShowLogos
    {
        get => Editing?.ShowLogos ?? false;
        set => Set(t => t.ShowLogos = value);
    }

    public bool ShowVenue
    {
        get => Editing?.ShowVenue ?? false;
        set => Set(t => t.ShowVenue = value);
    }

    public bool ShowEkp
    {
        get => Editing?.ShowEkp ?? false;
        set => Set(t => t.ShowEkp = value);
    }

    public bool ShowStages
    {
        get => Editing?.ShowStages ?? false;
        set => Set(t => t.ShowStages = value);
    }

    public bool ShowWeather
    {
        get => Editing?.ShowWeather ?? false;
        set => Set(t => t.ShowWeather = value);
    }

    public bool ShowRecords
    {
        get => Editing?.ShowRecords ?? false;
        set => Set(t => t.ShowRecords = value);
    }

    public bool ShowTiming
    {
        get => Editing?.ShowTiming ?? false;
        set => Set(t => t.ShowTiming = value);
    }

    public bool ShowRuleNotes
    {
        get => Editing?.ShowRuleNotes ?? false;
        set => Set(t => t.ShowRuleNotes = value);
    }

    public bool ShowSignatures
    {
        get => Editing?.ShowSignatures ?? false;
        set => Set(t => t.ShowSignatures = value);
    }

    public bool ShowDateFormed
    {
        get => Editing?.ShowDateFormed ?? false;
        set => Set(t => t.ShowDateFormed = value);
    }

    public bool ShowParticipantCount
    {
        get => Editing?.ShowParticipantCount ?? false;
        set => Set(t => t.ShowParticipantCount = value);
    }

    public bool ShowProgramInfo
    {
        // Built-in templates always report true here; with no clone the default is true.
        get => IsBuiltIn || (Editing?.ShowProgramInfo ?? true);
        set => Set(t => t.ShowProgramInfo = value);
    }

    public NameStyle NameStyle
    {
        get => Editing?.NameStyle ?? NameStyle.LastFirst;
        set => Set(t => t.NameStyle = value);
    }

    public BirthStyle BirthStyle
    {
        get => Editing?.BirthStyle ?? BirthStyle.Date;
        set => Set(t => t.BirthStyle = value);
    }

    public RoundsLayout Rounds
    {
        get => Editing?.Rounds ?? RoundsLayout.AllRounds;
        set => Set(t => t.Rounds = value);
    }

    public OrientationChoice Orientation
    {
        get => Editing?.Orientation ?? OrientationChoice.Auto;
        set => Set(t => t.Orientation = value);
    }

    public string FontSize
    {
        // Shown with at most one decimal in the current culture; a missing clone shows 9.
        get => (Editing?.FontSize ?? 9).ToString("0.#", CultureInfo.CurrentCulture);
        set
        {
            // Accepts a comma or a dot and only values from 6 to 14; "10,5" stores 10.5, while
            // "15", "-8" or "abc" leave the template unchanged and raise nothing.
            if (double.TryParse(value.Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out double size) && size is >= 6 and <= 14)
                Set(t => t.FontSize = size);
        }
    }

    /// <summary>
    /// Does nothing with no clone or while LoadEditing runs, so the view echoing freshly loaded
    /// values does not mark the template dirty.
    /// </summary>
    private void Set(Action<ProtocolTemplate> change)
    {
        if (Editing is null || _loading) return;
        change(Editing);
        IsDirty = true;
        Changed();
    }

    /// <summary>
    /// True only inside LoadEditing; Set and ColumnsEdited check it.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// Rebuilds the column rows from the clone, with each width as text, then raises change
    /// notifications for every bound setting so the view reads the new clone. The finally clears
    /// _loading even if a step throws.
    /// </summary>
    private void LoadEditing()
    {
        _loading = true;
        try
        {
            Columns.Clear();
            if (Editing is not null)
                foreach (ProtocolColumn c in Editing.Columns)
                    Columns.Add(new ColumnVm(this)
                    {
                        Key = c.Key,
                        Visible = c.Visible,
                        Header = c.Header,
                        Width = c.Width.ToString("0.#", CultureInfo.CurrentCulture),
                    });

            foreach (string p in new[]
            {
                nameof(Title), nameof(ShowOrganizers), nameof(ShowLogos), nameof(ShowVenue),
                nameof(ShowEkp), nameof(ShowStages), nameof(ShowWeather), nameof(ShowRecords),
                nameof(ShowTiming), nameof(ShowRuleNotes), nameof(ShowSignatures), nameof(ShowDateFormed),
                nameof(ShowParticipantCount), nameof(ShowProgramInfo), nameof(NameStyle), nameof(BirthStyle),
                nameof(Rounds), nameof(Orientation), nameof(FontSize),
            })
                OnPropertyChanged(p);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>После перестановки, показа или ширины столбца из таблицы.</summary>
    internal void ColumnsEdited()
    {
        // Replaces the clone's columns with a new list in the current row order.
        if (Editing is null || _loading) return;
        Editing.Columns = Columns.Select(c => new ProtocolColumn
        {
            Key = c.Key,
            Visible = c.Visible,
            Header = c.Header,
            Width = double.TryParse(c.Width.Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                                     CultureInfo.InvariantCulture, out var w) && w > 0.3 ? w : 1,
        }).ToList();
        IsDirty = true;
        Changed();
    }

    [RelayCommand]
    private void MoveColumn(object? parameter)
    {
        // Expects a two-element array holding a column row and an int offset; any other parameter
        // is ignored.
        if (parameter is not object[] { Length: 2 } pair || pair[0] is not ColumnVm c || pair[1] is not int delta) return;
        int i = Columns.IndexOf(c);
        int j = i + delta;
        // For example, moving the first row up gives i 0 and j -1 and is ignored, and so is a row
        // not in Columns (i is -1).
        if (i < 0 || j < 0 || j >= Columns.Count) return;
        Columns.Move(i, j);
        ColumnsEdited();
    }

    [RelayCommand]
    private void ColumnUp(ColumnVm column) => MoveColumn(new object[] { column, -1 });

    [RelayCommand]
    private void ColumnDown(ColumnVm column) => MoveColumn(new object[] { column, 1 });

    // ------------------------------------------------------------------ библиотека

    private void Refresh()
    {
        // Built-in templates compare by Id; user ones compare by their full JSON, so any stored
        // setting change counts as a difference.
        static string Key(ProtocolTemplate t) => t.BuiltIn
            ? t.Id
            : JsonSerializer.Serialize(t);

        string? keep = SelectedTemplate?.Id;
        var all = _library.All;
        // Rebuilding only on a real difference spares the selection from data changes that do not
        // touch the library.
        if (!Templates.Select(Key).SequenceEqual(all.Select(Key)))
        {
            Templates.Clear();
            foreach (ProtocolTemplate t in all) Templates.Add(t);
            // With unsaved edits, reselection is skipped so OnSelectedTemplateChanged does not
            // replace Editing. Otherwise the same Id is selected again, or the first template if
            // that Id is gone.
            if (keep is not null && !IsDirty)
                SelectedTemplate = Templates.FirstOrDefault(t => t.Id == keep) ?? Templates.FirstOrDefault();
        }

        // Round states may have changed with the data, so items and preview are refreshed on every
        // call.
        RefreshItems();
        Changed();
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void SaveTemplate() => Save(false);

    [RelayCommand(CanExecute = nameof(CanSaveAs))]
    private void SaveTemplateAs() => Save(true);

    private void Save(bool asNew)
    {
        if (Editing is null) return;
        // A blank name falls back to the clone's current name.
        ProtocolTemplate copy = Editing.Clone();
        copy.Name = TemplateName.Trim().Length > 0 ? TemplateName.Trim() : Editing.Name;
        // Save-as and saves of a built-in get a new Id. The copy suffix is appended until the name
        // is unique among Templates, so "Results" becomes "Results" plus the suffix, twice if that
        // name exists too. A plain save keeps the edited template's Id.
        if (asNew || Editing.BuiltIn)
        {
            copy.Id = Guid.NewGuid().ToString("N");
            while (Templates.Any(x => x.Name == copy.Name))
                copy.Name += Strings.Template_CopySuffix;
        }

        if (!Guard(() => _library.Save(copy))) return;
        IsDirty = false;
        // Selecting by the copy's Id reloads the clone from the library's instance; if no template
        // has that Id, the selection becomes null.
        SelectedTemplate = Templates.FirstOrDefault(x => x.Id == copy.Id);
        _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Template_Saved, copy.Name));
    }

    [RelayCommand(CanExecute = nameof(CanDelete))]
    private void DeleteTemplate()
    {
        ProtocolTemplate? t = SelectedTemplate;
        // Re-checked because the command can run without its CanExecute being queried.
        if (t is null || t.BuiltIn) return;
        if (!_dialogs.Confirm(string.Format(CultureInfo.CurrentCulture, Strings.Confirm_DeleteTemplate, t.Name)))
            return;
        if (!Guard(() => _library.Delete(t.Id))) return;
        // After deletion, the first template of the same kind is preferred, then the first
        // template of any kind.
        SelectedTemplate = Templates.FirstOrDefault(x => x.Kind == t.Kind) ?? Templates.FirstOrDefault();
        _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Template_Deleted, t.Name));
    }

    [RelayCommand]
    private void ResetTemplate() => OnSelectedTemplateChanged(SelectedTemplate);

    [RelayCommand(CanExecute = nameof(CanSaveAs))]
    private void ExportTemplate()
    {
        if (Editing is null) return;
        ProtocolTemplate copy = Editing.Clone();
        copy.Name = TemplateName.Trim().Length > 0 ? TemplateName.Trim() : Editing.Name;
        // A built-in exports under a fresh Id, so the file never carries the built-in's Id; user
        // templates keep theirs.
        if (Editing.BuiltIn) copy.Id = Guid.NewGuid().ToString("N");

        string file = copy.Name + ".amt";
        // Characters invalid in file names become underscores, so "A/B" is offered as "A_B.amt".
        foreach (char c in Path.GetInvalidFileNameChars()) file = file.Replace(c, '_');
        string? path = _dialogs.SaveFile(Strings.FileFilter_Template, file);
        if (path is null) return;
        if (Guard(() => AtomicFile.WriteAllText(path, ProtocolLibrary.Export(new[] { copy }))))
            _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Main_Exported, path));
    }

    [RelayCommand]
    private void ImportTemplate()
    {
        string? path = _dialogs.OpenFile(Strings.FileFilter_Template);
        if (path is null) return;
        int added = 0;
        IReadOnlyList<ProtocolTemplate> found = Array.Empty<ProtocolTemplate>();
        // The assignment happens inside the lambda so that Guard can report read and parse
        // failures.
        if (!Guard(() => found = ProtocolCatalog.Load(File.ReadAllText(path)))) return;
        if (found.Count == 0)
        {
            _session.ReportError(Strings.Template_ImportEmpty);
            return;
        }

        if (!Guard(() => added = _library.Import(found))) return;
        // When something was imported, the last entry in Templates is selected.
        if (added > 0) SelectedTemplate = Templates.LastOrDefault();
        _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Template_Imported, added));
    }

    // ------------------------------------------------------------------ элементы

    private void RefreshItems()
    {
        var kind = Editing?.Kind;
        // Checked ids are kept across rebuilds, so refreshing competition data does not clear the
        // user's choices. Event and round ids are apart, so they carry over only to the same kind.
        bool rounds = kind is ProtocolKind.StartList or ProtocolKind.RoundResults;
        // Checks are captured only when the old list has the same kind as the new one; switching
        // from Results to StartList drops them.
        HashSet<long> checkedNow = new(Items.Where(i => i.IsChecked && rounds == _roundItems).Select(i => i.Id));
        _roundItems = rounds;

        var fresh = new List<ProtocolItemVm>();
        // Results lists one item per event. StartList and RoundResults list one per round of every
        // event. Other kinds get an empty list.
        if (kind == ProtocolKind.Results)
        {
            fresh.AddRange(Data.Events.Select(EventItem));
        }
        else if (kind is ProtocolKind.StartList or ProtocolKind.RoundResults)
        {
            fresh.AddRange(Data.Events.SelectMany(e => Data.RoundsOf(e).Select(r =>
            {
                var state = RoundQueries.State(Data, r);
                return new ProtocolItemVm
                {
                    Id = r.Id,
                    Title = AthletesViewModel.EventTitle(e) + " — " + r.Name,
                    Info = Texts.Enum(state),
                    IsFinished = state == RoundState.Finished,
                };
            })));
        }

        // When ids, titles and infos all match, the existing items and their checks are kept as
        // they are; IsFinished is not compared.
        bool same = fresh.Select(i => (i.Id, i.Title, i.Info))
            .SequenceEqual(Items.Select(i => (i.Id, i.Title, i.Info)));
        if (!same)
        {
            foreach (ProtocolItemVm i in Items) i.PropertyChanged -= OnItemChanged;
            Items.Clear();
            foreach (ProtocolItemVm i in fresh)
            {
                // Checks are restored before subscribing, so restoring them raises no per-item
                // Changed.
                i.IsChecked = checkedNow.Contains(i.Id);
                i.PropertyChanged += OnItemChanged;
                Items.Add(i);
            }
        }

        // Recounted in both branches, since a rebuild can drop checked ids that no longer exist.
        CheckedCount = Items.Count(i => i.IsChecked);
        OnPropertyChanged(nameof(HasItems));
    }

    /// <summary>Протокол по виду: статус — по последнему начатому раунду.</summary>
    private ProtocolItemVm EventItem(AthleticsManager.Core.Model.Event e)
    {
        var rounds = Data.RoundsOf(e).Select(r => (Round: r, State: RoundQueries.State(Data, r))).ToList();
        // Finished only when the event has at least one round and every round is Finished; an
        // event with no rounds is never finished.
        bool done = rounds.Count > 0 && rounds.All(s => s.State == RoundState.Finished);
        // With one round the status is that round's own. With several, it is the name and state of
        // the last round that has left NotSeeded, falling back to the first round's state. For
        // example, with rounds Heats Finished and Final NotSeeded, the text is "Heats: " followed
        // by the Finished label.
        string info = done
            ? Texts.Enum(RoundState.Finished)
            : rounds.Count == 0 ? Texts.Enum(RoundState.NotSeeded)
            : rounds.LastOrDefault(s => s.State != RoundState.NotSeeded) is { Round: { } current } sel && rounds.Count > 1
                ? current.Name + ": " + Texts.Enum(sel.State)
                : Texts.Enum(rounds[0].State);
        return new ProtocolItemVm { Id = e.Id, Title = AthletesViewModel.EventTitle(e), Info = info, IsFinished = done };
    }

    private void OnItemChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only check toggles matter; the count and preview follow them.
        if (e.PropertyName != nameof(ProtocolItemVm.IsChecked)) return;
        CheckedCount = Items.Count(i => i.IsChecked);
        Changed();
    }

    [RelayCommand]
    private void CheckAll() => SetChecked(true);

    [RelayCommand]
    private void CheckNone() => SetChecked(false);

    [RelayCommand]
    private void CheckFinished()
    {
        // Handlers are detached during the bulk change, so the preview rebuilds once instead of
        // once per item.
        foreach (ProtocolItemVm i in Items) i.PropertyChanged -= OnItemChanged;
        foreach (ProtocolItemVm i in Items) i.IsChecked = i.IsFinished;
        foreach (ProtocolItemVm i in Items) i.PropertyChanged += OnItemChanged;
        CheckedCount = Items.Count(i => i.IsChecked);
        Changed();
    }

    private void SetChecked(bool value)
    {
        foreach (ProtocolItemVm i in Items) i.PropertyChanged -= OnItemChanged;
        foreach (ProtocolItemVm i in Items) i.IsChecked = value;
        foreach (ProtocolItemVm i in Items) i.PropertyChanged += OnItemChanged;
        // Every item now has the same value, so the count is either all of them or none.
        CheckedCount = value ? Items.Count : 0;
        Changed();
    }

    // ------------------------------------------------------------------ результат

    private void Changed()
    {
        // Refreshes what depends on template and checks: the output commands' CanExecute,
        // CanOutputNow and the preview.
        foreach (var c in new IRelayCommand[] { PrintCommand, ExportPdfCommand, ExportRtfCommand, ExportXlsxCommand, ExportHtmlCommand })
            c.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(CanOutputNow));
        PreviewChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanOutputNow => CanOutput();

    public Report BuildReport()
    {
        // With no clone, an empty report is returned.
        if (Editing is null) return new Report();
        // Ids are event ids for Results and round ids for StartList and RoundResults, in list
        // order; for other kinds the list is empty.
        var ids = Items.Where(i => i.IsChecked).Select(i => i.Id).ToList();
        return new ProtocolBuilder(Data, _session.Format).Build(Editing, ids);
    }

    /// <summary>
    /// Kinds without items can always be output; the others need at least one checked item.
    /// </summary>
    public bool CanOutput() => Editing is not null && (!HasItems || CheckedCount > 0);

    [RelayCommand(CanExecute = nameof(CanOutput))]
    private void Print()
    {
        if (!CanOutput()) { _session.ReportError(Strings.Protocols_NothingChecked); return; }
        Guard(() => _dialogs.Print(BuildReport()));
    }

    [RelayCommand(CanExecute = nameof(CanOutput))]
    private void ExportPdf() => Export(Strings.FileFilter_Pdf, ".pdf", MigraDocRenderer.SavePdf);

    [RelayCommand(CanExecute = nameof(CanOutput))]
    private void ExportRtf() => Export(Strings.FileFilter_Rtf, ".rtf", MigraDocRenderer.SaveRtf);

    [RelayCommand(CanExecute = nameof(CanOutput))]
    private void ExportXlsx() => Export(Strings.FileFilter_Xlsx, ".xlsx", XlsxRenderer.Save);

    [RelayCommand(CanExecute = nameof(CanOutput))]
    private void ExportHtml() => Export(Strings.FileFilter_Html, ".html", HtmlRenderer.Save);

    private void Export(string filter, string extension, Action<Report, string> save)
    {
        if (!CanOutput()) { _session.ReportError(Strings.Protocols_NothingChecked); return; }
        // The file name comes from the title, or from the template name when the title is empty.
        string name = Editing!.Title.Length > 0 ? Editing.Title : Editing.Name;
        string file = name + extension;
        foreach (char c in Path.GetInvalidFileNameChars()) file = file.Replace(c, '_');
        string? path = _dialogs.SaveFile(filter, file);
        if (path is null) return;
        Guard(() =>
        {
            save(BuildReport(), path);
            _session.ReportInfo(string.Format(CultureInfo.CurrentCulture, Strings.Main_Exported, path));
        });
    }

    /// <summary>
    /// Catches only IOException, UnauthorizedAccessException and InvalidOperationException, logs
    /// them and shows the message, then returns false. Any other exception propagates to the
    /// caller.
    /// </summary>
    private bool Guard(Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            Log.Error(ex, "Протоколы");
            _dialogs.ShowError(ex.Message);
            return false;
        }
    }
}
