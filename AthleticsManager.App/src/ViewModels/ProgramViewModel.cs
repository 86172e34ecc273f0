/*
 * Lists every round of every event as an editable row, filtered by gender and a search text, and
 * shows the selected round in five detail panes. ProgramViewModel builds the rows from the
 * session's competition data and rebuilds them each time the session raises Changed. It then
 * passes the current event and round to the editor, entries, seeding, results and standings panes.
 * Date and time edits on a row come back through SaveStart, which parses them and runs an update
 * in the session. Commands add, delete, renumber and seed events or rounds through the session.
 * Option and Option<T> supply value and text pairs for combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using AthleticsManager.App.Services;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using Microsoft.Win32;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>A choice entry with display text (used for combos).</summary>
public sealed class Option<T>
{
    public Option(T value, string text)
    {
        Value = value;
        Text = text;
    }

    public T Value { get; }

    public string Text { get; }

    /// <summary>
    /// Returning the text lets a combo without an item template show the label instead of the type
    /// name.
    /// </summary>
    public override string ToString() => Text;
}

/// <summary>Factory for the simple value lists shown in the dialogs.</summary>
public static class Option
{
    /// <summary>
    /// Builds one option per enum member, in the order Enum.GetValues returns them. T must be an
    /// enum type, otherwise Enum.GetValues throws.
    /// </summary>
    public static IReadOnlyList<Option<T>> All<T>() where T : struct =>
        Enum.GetValues(typeof(T)).Cast<T>().Select(v => new Option<T>(v, Texts.Enum(v))).ToList();
}

/// <summary>One round row of the program view.</summary>
public sealed partial class RoundItemVm : EditableRow
{
    /// <summary>
    /// Owner that parses and saves this row's date and time edits.
    /// </summary>
    private readonly ProgramViewModel owner;

    public RoundItemVm(ProgramViewModel owner) => this.owner = owner;

    /// <summary>The DB id of this round.</summary>
    public long RoundId { get; init; }

    [ObservableProperty]
    private long eventId;

    [ObservableProperty]
    private int eventNumber;

    [ObservableProperty]
    private string eventName = "";

    [ObservableProperty]
    private string gender = "";

    [ObservableProperty]
    private string roundName = "";

    [ObservableProperty]
    private int roundNumber;

    private string _date = "";

    /// <summary>Round date (editable, saved together with time).</summary>
    public string Date
    {
        get => _date;
        // Date and Time both save through owner.SaveStart, which reads both fields, so an edit to
        // either one writes the combined start.
        set => Edit(ref _date, value, () => owner.SaveStart(this), nameof(Date));
    }

    private string _time = "";

    /// <summary>Round time (editable, saved together with date).</summary>
    public string Time
    {
        get => _time;
        set => Edit(ref _time, value, () => owner.SaveStart(this), nameof(Time));
    }

    [ObservableProperty]
    private RoundState state;

    [ObservableProperty]
    private bool hasTies;

    [ObservableProperty]
    private int participants;

    [ObservableProperty]
    private string stateText = "";

    /// <summary>Raw start timestamp for sorting (max value = missing date).</summary>
    [ObservableProperty]
    private DateTime startKey = DateTime.MaxValue;

    /// <summary>
    /// Set by Fill: true while the round is NotSeeded or Seeded. CanClearSeeding is true only when
    /// it is Seeded.
    /// </summary>
    [ObservableProperty]
    private bool canSeed;

    [ObservableProperty]
    private bool canClearSeeding;
}


public sealed partial class ProgramViewModel : ObservableObject
{
    private readonly CompetitionSession _session;
    private readonly IDialogService _dialogs;

    [ObservableProperty]
    private Gender? _genderFilter;

    [ObservableProperty]
    private RoundItemVm? _selectedRound;

    /// <summary>
    /// Rows of the list's multi-selection as last passed to SetSelection. When empty, the single
    /// SelectedRound stands in for it.
    /// </summary>
    private IReadOnlyList<RoundItemVm> _selected = Array.Empty<RoundItemVm>();

    public ObservableCollection<RoundItemVm> Rounds { get; } = [];

    /// <summary>
    /// The null value of the first option means no gender filter.
    /// </summary>
    public IReadOnlyList<Option<Gender?>> GenderFilters { get; } =
    [
        new(null, Strings.Filter_AllGenders),
        new(Gender.Male, Strings.Gender_Male),
        new(Gender.Female, Strings.Gender_Female),
        new(Gender.Mixed, Strings.Gender_Mixed)
    ];

    [ObservableProperty]
    private string _search = "";

    [ObservableProperty]
    private ProgramTab _tab = ProgramTab.Entries;

    [ObservableProperty]
    private string _title = "";

    public ProgramViewModel(
        CompetitionSession session,
        IDialogService dialogs,
        INavigator? navigator = null)
    {
        _session = session;
        _dialogs = dialogs;
        Navigator = navigator ?? NoNavigation.Instance;

        // The child panes are built before the first Refresh, because ShowRound calls Show on each
        // of them.
        Editor = new EventEditorViewModel(session, this);
        Entries = new EntriesViewModel(session, Navigator);
        Seeding = new SeedingViewModel(session, Navigator);
        Results = new ResultsViewModel(session, this);
        Standings = new StandingsViewModel(session, Navigator);

        // Every session change rebuilds the list and the panes. Picking the first row afterwards
        // runs ShowRound again through OnSelectedRoundChanged.
        session.Changed += (_, _) => Refresh();
        Refresh();
        SelectedRound = Rounds.FirstOrDefault();
    }

    private CompetitionData Data => _session.Data;
    public INavigator Navigator { get; }
    internal IDialogService Dialogs => _dialogs;

    public EventEditorViewModel Editor { get; }
    public EntriesViewModel Entries { get; }
    public SeedingViewModel Seeding { get; }
    public ResultsViewModel Results { get; }
    public StandingsViewModel Standings { get; }

    /// <summary>The round of the selected row.</summary>
    public Round? CurrentRound => SelectedRound == null
        ? null
        : Data.Rounds.FirstOrDefault(x => x.Id == SelectedRound.RoundId);

    public Event? CurrentEvent => CurrentRound == null ? null : Data.EventOf(CurrentRound);

    // A filter that hides the selected row moves the selection, so the panes follow the list.
    partial void OnSearchChanged(string value) => Refresh();

    partial void OnGenderFilterChanged(Gender? value) => Refresh();

    partial void OnSelectedRoundChanged(RoundItemVm? value) => ShowRound();

    // --- Multi-selection ------------------------------------------------

    public Action<IList> SelectionHandler => SetSelection;

    /// <summary>
    /// Keeps only RoundItemVm items. HasSelection depends on this list, so both selection commands
    /// re-evaluate CanExecute.
    /// </summary>
    public void SetSelection(IList selected)
    {
        _selected = selected.OfType<RoundItemVm>().ToList();
        foreach (var c in new IRelayCommand[] { DeleteEventsCommand, SeedSelectedCommand })
        {
            c.NotifyCanExecuteChanged();
        }
        Editor.SelectedRoundsChanged();
    }

    /// <summary>The round ids of the selection — or of the shown rows when none is selected.</summary>
    public IReadOnlyList<long> SelectedRoundIds()
    {
        // Ids come in selection order and are not deduplicated, because each row is its own round.
        if (_selected.Count > 0)
        {
            return _selected.Select(r => r.RoundId).ToList();
        }
        return SelectedRound == null ? new List<long>() : new List<long> { SelectedRound.RoundId };
    }

    public IReadOnlyList<long> SelectedEventIds()
    {
        if (_selected.Count > 0)
        {
            // Distinct is needed because several selected rounds can belong to one event. For
            // example, two rounds of event 5 give one id.
            return _selected.Select(r => r.EventId).Distinct().ToList();
        }
        return SelectedRound == null ? new List<long>() : new List<long> { SelectedRound.EventId };
    }

    // --- List -----------------------------------------------------------

    private void Refresh()
    {
        // The list is rebuilt first so ShowRound can check whether the selected row is still in
        // Rounds.
        RefreshList();
        ShowRound();
    }

    private void RefreshList()
    {
        var d = Data;
        var text = Search.Trim();
        // Performance counts per round and entry counts per event are built once per refresh, not
        // once per row.
        var counts = d.Performances.GroupBy(p => p.RoundId)
            .ToDictionary(g => g.Key, g => g.Count());
        var entries = d.Entries.GroupBy(e => e.EventId)
            .ToDictionary(g => g.Key, g => g.Count());

        var items = new List<(Event Event, Round Round)>();
        foreach (var ev in d.Events)
        {
            if (GenderFilter is { } g && ev.Gender != g)
            {
                continue;
            }
            // Text matches a name substring, ignoring case in the current culture, or the exact
            // event number. For example, "12" matches event 12 and any name that contains "12".
            if (text.Length > 0
                && ev.Name.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) < 0
                && ev.Number.ToString(CultureInfo.InvariantCulture) != text)
            {
                continue;
            }
            // Rounds are added in the order RoundsOf returns them, event by event.
            items.AddRange(d.RoundsOf(ev).Select(r => (ev, r)));
        }

        // Rows are keyed by round id on both sides. The first lambda makes a row for an id not yet
        // listed, with RoundId set in the initializer because it is init-only. The second refills
        // a row that is already listed.
        RowSync.Sync<RoundItemVm, (Event Event, Round Round), long>(
            Rounds,
            items,
            i => i.Round.Id,
            r => r.RoundId,
            i => Fill(new RoundItemVm(this) { RoundId = i.Round.Id }, i),
            (r, i) => Fill(r, i));

        RoundItemVm Fill(RoundItemVm row, (Event Event, Round Round) i)
        {
            var (ev, round) = i;
            row.EventId = ev.Id;
            row.EventNumber = ev.Number;
            // With an age group the name reads "Name, AgeGroup". An empty age group leaves the
            // name alone.
            row.EventName = ev.Name + (ev.AgeGroup.Length > 0 ? ", " + ev.AgeGroup : "");
            row.Gender = Texts.GenderShort(ev.Gender);
            row.RoundName = round.Name;
            row.RoundNumber = round.Number;
            row.State = RoundQueries.State(d, round);
            row.StateText = Texts.Enum(row.State);
            row.StartKey = round.StartTime ?? DateTime.MaxValue;
            // Results decide; with no performance yet → the event's entry list.
            row.Participants = counts.TryGetValue(round.Id, out var n) ? n
                : round.Number == 1 && entries.TryGetValue(ev.Id, out var m) ? m : 0;
            row.CanSeed = row.State is RoundState.NotSeeded or RoundState.Seeded;
            row.CanClearSeeding = row.State == RoundState.Seeded;
            // Ties are looked up only from InProgress onwards in the enum order. If Standings
            // throws a RuleException, the row is flagged as having ties.
            try
            {
                row.HasTies = row.State >= RoundState.InProgress
                    && RoundQueries.Standings(d, round).HasUnresolvedTies;
            }
            catch (RuleException)
            {
                row.HasTies = true;
            }
            // Both fields are set inside row.Load. A start at exactly 00:00 shows a blank time,
            // since TryParseStart stores a missing time as midnight. For example, 3 May 14:30
            // shows "03.05" and "14:30".
            row.Load(() =>
            {
                row.Date = round.StartTime?.ToString("dd.MM", CultureInfo.InvariantCulture) ?? "";
                row.Time = round.StartTime is { } s && s.TimeOfDay != TimeSpan.Zero
                    ? s.ToString("H:mm", CultureInfo.InvariantCulture) : "";
            });
            return row;
        }
    }

    private void ShowRound()
    {
        // If a filter removed the selected row, selection moves to the first row, or to null when
        // the list is empty.
        if (SelectedRound != null && !Rounds.Contains(SelectedRound))
        {
            SelectedRound = Rounds.FirstOrDefault();
        }
        var round = CurrentRound;
        var ev = CurrentEvent;
        // ev is non-null only when CurrentRound is, so round is set whenever the title is built
        // from it.
        Title = ev == null
            ? Strings.Program_NoEvent
            : $"{ev.Number}. {ev.Name}, {Texts.Gender(ev.Gender)} — {round!.Name}";

        Editor.Show(ev, round);
        Entries.Show(ev);
        Seeding.Show(round);
        Results.Show(round);
        Standings.Show(round);
    }

    /// <summary>
    /// Start date and time of a round in the list. Without a date the previous day holds,
    /// else the competition start or today; without a time only the date counts.
    /// </summary>
    internal bool TryParseStart(
        string date, string time, DateTime? previous,
        out DateTime? value, out bool dateError, out bool timeError)
    {
        value = null;
        dateError = timeError = false;
        date = date.Trim();
        time = time.Trim();
        if (date.Length == 0 && time.Length == 0)
        {
            // Both fields empty succeeds with a null value, which clears the round's start.
            return true;
        }
        // The base day is the previous start, else the competition start, else today. A typed date
        // takes only the year from it. A time typed alone keeps its day.
        var day = previous ?? Data.Competition.StartDate ?? DateTime.Today;
        var d = day.Date;
        // The base year is appended so "dd.MM" parses as a full date. For example, "29.02" fails
        // unless the base year is a leap year.
        if (date.Length > 0
            && !DateTime.TryParseExact($"{date}.{d.Year}", "dd.MM.yyyy",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
        {
            dateError = true;
        }
        var t = TimeSpan.Zero;
        // Accepts "9:05" or "14:30". Hours of 24 or more are rejected as a time error.
        if (time.Length > 0
            && (!TimeSpan.TryParseExact(time, @"h\:mm", CultureInfo.InvariantCulture, out t)
                || t.TotalHours >= 24))
        {
            timeError = true;
        }
        // Both errors are reported together, so the date and time cells can be marked at the same
        // time.
        if (dateError || timeError)
        {
            return false;
        }
        value = d.Date + t;
        return true;
    }

    internal void SaveStart(RoundItemVm row)
    {
        // The round's stored start is passed as previous, so editing only the time keeps the day
        // already saved.
        var round = Data.Rounds.First(r => r.Id == row.RoundId);
        if (!TryParseStart(row.Date, row.Time, round.StartTime, out var start,
                out var dateBad, out var timeBad))
        {
            // Each cell gets its own error. The stored start stays unchanged until both parse.
            if (dateBad)
            {
                row.SetError(nameof(RoundItemVm.Date), Strings.Error_Date);
            }
            if (timeBad)
            {
                row.SetError(nameof(RoundItemVm.Time), Strings.Error_Time);
            }
            return;
        }
        // Errors are cleared only once both fields parse.
        row.ClearError(nameof(RoundItemVm.Date));
        row.ClearError(nameof(RoundItemVm.Time));
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_RoundTime, row.EventName, row.RoundName),
            w => EventOperations.UpdateRounds(w, [row.RoundId], r => r.StartTime = start));
    }

    // --- Commands -------------------------------------------------------

    [RelayCommand]
    private void AddEvent()
    {
        // The gender follows the active filter so the new event is not hidden by it. Search is
        // cleared below for the same reason.
        var ev = new Event { Name = Strings.Event_NewName, Gender = GenderFilter ?? Gender.Male, Discipline = Discipline.Track, RelayLegs = 4 };
        if (!_session.Run(Strings.Action_AddEvent, w => EventOperations.Create(w, ev, RoundNames.For(ev, 1))))
        {
            return;
        }
        Search = "";
        // Opens the new event's row on the Parameters tab and focuses its name, so the placeholder
        // name can be replaced.
        SelectedRound = Rounds.FirstOrDefault(r => r.EventId == ev.Id);
        Tab = ProgramTab.Parameters;
        Editor.RequestNameFocus();
    }

    private bool HasSelection() => SelectedEventIds().Count > 0;

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void DeleteEvents() => DeleteEvents(SelectedEventIds());

    private void DeleteEvents(IReadOnlyList<long> ids)
    {
        // The entry count across all the events picks which confirmation text is shown.
        var entries = Data.Entries.Count(e => ids.Contains(e.EventId));
        var text = entries == 0
            ? string.Format(CultureInfo.CurrentCulture, Strings.Confirm_DeleteEvents, ids.Count)
            : string.Format(CultureInfo.CurrentCulture, Strings.Confirm_DeleteEventsWithEntries, ids.Count, entries);
        if (!_dialogs.Confirm(text))
        {
            return;
        }
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_DeleteEvents, ids.Count),
            w => EventOperations.Delete(w, ids));
    }

    /// <summary>The whole selection — each round is drawn on its own.</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void SeedSelected()
    {
        var ids = SelectedRoundIds();
        // One random source from the factory is shared by every round in the batch. The label
        // lambda turns a round id into "event — round", or an empty string if that round is not
        // listed.
        var random = _session.RandomFactory();
        _session.RunBatch(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_SeedMany, ids.Count),
            w => SeedingOperations.SeedMany(w, ids, random),
            id => Rounds.FirstOrDefault(r => r.RoundId == id) is { } row
                ? $"{row.EventName} — {row.RoundName}" : "");
    }

    [RelayCommand]
    private void Renumber()
    {
        if (!_dialogs.Confirm(Strings.Confirm_RenumberEvents))
        {
            return;
        }
        var d = Data;
        // By the start of the first round, then by the previous order.
        var order = d.Events
            .Select((e, i) => (e.Id, i, First: d.RoundsOf(e).Select(r => r.StartTime ?? DateTime.MaxValue)
                .DefaultIfEmpty(DateTime.MaxValue).Min()))
            .OrderBy(x => x.First).ThenBy(x => x.i).Select(x => x.Id).ToList();
        _session.Run(Strings.Action_RenumberEvents, w => EventOperations.Renumber(w, order, 1));
    }

    [RelayCommand]
    private void SeedRound(RoundItemVm? row)
    {
        if (row == null)
        {
            return;
        }
        // Each single seeding gets a fresh random source from the session's factory.
        var random = _session.RandomFactory();
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_Seed, row.EventName + " — " + row.RoundName),
            w => SeedingOperations.Seed(w, row.RoundId, random));
    }

    [RelayCommand]
    private void ClearRound(RoundItemVm? row)
    {
        if (row == null)
        {
            return;
        }
        // Clears the seeding of this one round, named by event and round in the action text.
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_ClearSeeding, row.EventName + " — " + row.RoundName),
            w => SeedingOperations.ClearSeeding(w, row.RoundId));
    }

    [RelayCommand]
    private void OpenResults(RoundItemVm? row)
    {
        if (row != null)
        {
            Select(row.RoundId, ProgramTab.Results);
        }
    }

    [RelayCommand]
    private void OpenSeeding(RoundItemVm? row)
    {
        if (row != null)
        {
            Select(row.RoundId, ProgramTab.Seeding);
        }
    }

    [RelayCommand]
    private void DeleteEvent(RoundItemVm? row)
    {
        if (row != null)
        {
            DeleteEvents([row.EventId]);
        }
    }

    /// <summary>Selects a round and a tab; search and filter are reset if need be.</summary>
    public void Select(long roundId, ProgramTab tab)
    {
        // A round hidden by search or filter is found after both are cleared, each of which
        // refreshes the list. If the id is not in the data at all, the selection becomes null.
        var row = Rounds.FirstOrDefault(r => r.RoundId == roundId);
        if (row == null)
        {
            Search = "";
            GenderFilter = null;
            row = Rounds.FirstOrDefault(r => r.RoundId == roundId);
        }
        SelectedRound = row;
        Tab = tab;
    }
}
