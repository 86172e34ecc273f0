using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.App.Resources;
using AthleticsManager.Exchange.Entries;
using AthleticsManager.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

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

    /// <summary>
    /// Lets controls without a display path show the caption.
    /// </summary>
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
        // Sets the field rather than the property, so the owner is not told about the starting
        // column. First throws if the column has no option in ColumnOptions.
        _selected = _owner.ColumnOptions.First(o => o.Column == column);
    }

    public int Index { get; }

    public IReadOnlyList<ColumnOption> Options => _owner.ColumnOptions;

    [ObservableProperty]
    private ColumnOption _selected;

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
        // Any severity other than Critical or Warning reads as nothing lost.
        SeverityText = issue.Severity switch
        {
            ImportSeverity.Critical => Strings.Import_Skipped,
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
        // Keeps the first assignment of Selected from reaching the owner, so building the row
        // never counts as a user change.
        _loading = true;
        // Skipped rows show the first option. Other rows show the option holding the event's id.
        // If none matches, Selected stays null, which OnSelectedChanged ignores.
        Selected = item.State == MappingState.Skipped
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
            // The other-gender hint shows only while the row is unresolved. Once it is decided,
            // the state text shows instead.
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
    public int SortKey => IsUnresolved ? 0 : Item.State is MappingState.Suggested or MappingState.New ? 1 : 2;

    [ObservableProperty]
    private Option<long?> _selected;

    partial void OnSelectedChanged(Option<long?> value)
    {
        // A null selection is ignored, so clearing the combo box leaves the mapping as it is.
        if (_loading || value is null)
        {
            return;
        }

        _owner.MappingChanged(this, value.Value);
        // Both values are read from Item, which the owner has just updated, so they must be raised
        // after MappingChanged.
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(IsUnresolved));
    }
}
