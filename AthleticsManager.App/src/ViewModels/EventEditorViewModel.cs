/*
 * Backs an editor for one athletics event and its current round, saving each edit to the
 * competition store right away. Show fills the fields from the store. The event, round,
 * round-count, record, norm and round-row setters each pass their change to a save method for
 * their area. Each save method checks the typed text, sets or clears per-field errors, and writes
 * through one CompetitionSession.Run that carries a readable action label. The row classes hold a
 * reference to this editor and call its save methods, so the rows share its displayed event and
 * round.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Seeding;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// An editable record of the selected event. Any change saves the event's
/// whole set of records.
/// </summary>
public sealed class RecordRowVm : EditableRow
{
    /// <summary>
    /// The editor whose SaveRecords every change on this row calls, since records are only ever
    /// written as a full set.
    /// </summary>
    private readonly EventEditorViewModel _owner;
    private string _code;
    private string _mark;
    private string _holder;
    /// <summary>
    /// Fields start empty, so a new row counts as blank to SaveRecords and is skipped until
    /// something is typed.
    /// </summary>
    public RecordRowVm(EventEditorViewModel owner)
    { _owner = owner; _code = ""; _mark = ""; _holder = ""; }
    /// <summary>
    /// Every setter routes through Edit with the owner's save, so a single keystroke-level change
    /// rewrites the event's whole record set.
    /// </summary>
    public string Code { get => _code; set => Edit(ref _code, value, _owner.SaveRecords); }
    /// <summary>
    /// The mark is kept as typed text and parsed only when SaveRecords runs, in the displayed
    /// event's unit.
    /// </summary>
    public string Mark { get => _mark; set => Edit(ref _mark, value, _owner.SaveRecords); }
    public string Holder { get => _holder; set => Edit(ref _holder, value, _owner.SaveRecords); }
}

/// <summary>
/// A score norm: the mark for a rank. Any change saves the event's whole
/// set of norms.
/// </summary>
public sealed class NormRowVm : EditableRow
{
    private readonly EventEditorViewModel _owner;
    private string _rank;
    private string _mark;
    public NormRowVm(EventEditorViewModel owner)
    { _owner = owner; _rank = ""; _mark = ""; }
    /// <summary>
    /// The rank is stored trimmed and never parsed, so any text is accepted as a rank label.
    /// </summary>
    public string Rank { get => _rank; set => Edit(ref _rank, value, _owner.SaveNorms); }
    /// <summary>
    /// Parsed in the event's unit on save; a row with a rank but no mark still goes to
    /// MarkFormat.TryParse.
    /// </summary>
    public string Mark { get => _mark; set => Edit(ref _mark, value, _owner.SaveNorms); }
}

/// <summary>
/// A round of the selected event. Unlike the other rows it carries its id,
/// and a change saves only this row.
/// </summary>
public sealed class RoundRowVm : EditableRow
{
    private readonly EventEditorViewModel _owner;
    private string _name;
    private string _date;
    private string _time;
    private string _weather;
    public RoundRowVm(EventEditorViewModel owner)
    { _owner = owner; _name = ""; _date = ""; _time = ""; _weather = ""; }
    /// <summary>
    /// Set once from the stored round, and SaveRoundRow uses it to find the round to update.
    /// </summary>
    public long Id { get; init; }
    /// <summary>
    /// Plain property with no save action: it is only display, refreshed by FillRoundRow.
    /// </summary>
    public int Number { get; set; }
    /// <summary>
    /// Each change saves just this row's round through SaveRoundRow, not the whole list.
    /// </summary>
    public string Name { get => _name; set => Edit(ref _name, value, () => _owner.SaveRoundRow(this)); }
    public string Date { get => _date; set => Edit(ref _date, value, () => _owner.SaveRoundRow(this)); }
    public string Time { get => _time; set => Edit(ref _time, value, () => _owner.SaveRoundRow(this)); }
    public string Weather { get => _weather; set => Edit(ref _weather, value, () => _owner.SaveRoundRow(this)); }
}


/// <summary>
/// Edits the selected event and one of its rounds. Each change is saved as one
/// <see cref="CompetitionSession.Run"/>.
///
/// This editor only changes an event that exists.
/// </summary>
public sealed partial class EventEditorViewModel : EditableRow
{
    private readonly CompetitionSession _session;

    /// <summary>
    /// Fixed order of choices for the gender picker: male, female, mixed.
    /// </summary>
    public IReadOnlyList<Option<Gender>> Genders { get; } = new[]
    {
        new Option<Gender>(Gender.Male, Strings.Gender_Male),
        new Option<Gender>(Gender.Female, Strings.Gender_Female),
        new Option<Gender>(Gender.Mixed, Strings.Gender_Mixed),
    };

    /// <summary>Every discipline, flat.</summary>
    public IReadOnlyList<Option<Discipline>> DisciplineOptions { get; } = Enum.GetValues(typeof(Discipline))
        .Cast<Discipline>()
        .Select(d => new Option<Discipline>(d, Texts.Discipline(d)))
        .ToList();

    /// <summary>
    /// The first entry pairs null with a dash, so the picker can show a combined type as unset; the
    /// enum values follow in declaration order.
    /// </summary>
    public IReadOnlyList<Option<CombinedEventType?>> CombinedTypes { get; } =
        new Option<CombinedEventType?>[] { new(null, "—") }
            .Concat(Enum.GetValues(typeof(CombinedEventType)).Cast<CombinedEventType>()
                .Select(t => new Option<CombinedEventType?>(t, Texts.Enum(t))))
            .ToList();

    /// <summary>
    /// The choice lists for seeding and advancement, each covering its whole enum via Option.All.
    /// </summary>
    public IReadOnlyList<Option<HeatAssignment>> HeatAssignments { get; } = Option.All<HeatAssignment>();
    public IReadOnlyList<Option<HeatOrder>> HeatOrders { get; } = Option.All<HeatOrder>();
    public IReadOnlyList<Option<LaneAssignment>> LaneAssignments { get; } = Option.All<LaneAssignment>();
    public IReadOnlyList<Option<LaneDraw>> LaneDraws { get; } = Option.All<LaneDraw>();
    public IReadOnlyList<Option<NextRoundRanking>> NextRoundRankings { get; } = Option.All<NextRoundRanking>();

    /// <summary>How many rounds the event may have: never fewer than the rounds already held, never fewer than 1.</summary>
    public IReadOnlyList<int> RoundCounts { get; private set; } = new[] { 1, 2, 3, 4, 5 };

    /// <summary>What a qualifying standard is expressed in, by the round's own kind of mark.</summary>
    public MaskKind StandardMask { get; private set; } = MaskKind.Metres;

    /// <summary>The event's rounds, one editable row apiece.</summary>
    public ObservableCollection<RoundRowVm> RoundRows { get; } = new();

    /// <summary>The event's records, one editable row apiece.</summary>
    public ObservableCollection<RecordRowVm> Records { get; } = new();

    /// <summary>The event's rank norms, fastest first.</summary>
    public ObservableCollection<NormRowVm> Norms { get; } = new();

    public IReadOnlyList<Option<Timing>> Timings { get; } = Option.All<Timing>();

    /// <summary>
    /// These four flags are computed only in Show and announced there, because they have no setter
    /// the view can trigger.
    /// </summary>
    public bool CanChangeGender { get; private set; }
    public bool CanChangeDiscipline { get; private set; }
    public bool CanEditSeeding { get; private set; }
    public bool CanEditAdvancement { get; private set; }

    /// <summary>How a time, distance or score is written in the selected event's own unit.</summary>
    public MaskKind EventMask => _event?.MarkKind switch
    {
        MarkKind.Time => MaskKind.Time,
        MarkKind.Points => MaskKind.Points,
        _ => MaskKind.Metres,
    };

    /// <summary>
    /// Read through the session each time, so every query sees the store's current data, not a copy
    /// taken earlier.
    /// </summary>
    private CompetitionData Data => _session.Data;
    private readonly ProgramViewModel _program;

    public EventEditorViewModel(CompetitionSession session, ProgramViewModel program)
    {
        _session = session;
        _program = program;
    }

    /// <summary>
    /// Adds a blank row and does not save: SaveRecords skips blank rows, so the store is unchanged
    /// until typing begins.
    /// </summary>
    [RelayCommand]
    private void AddRecord() => Records.Add(new RecordRowVm(this));

    [RelayCommand]
    private void RemoveRecord(RecordRowVm? row)
    {
        // A null parameter means the command fired with no row selected, so nothing is removed or
        // saved.
        if (row is null) return;
        Records.Remove(row);
        // Saving after removal rewrites the whole record set without the removed row.
        SaveRecords();
    }

    [RelayCommand]
    private void AddNorm() => Norms.Add(new NormRowVm(this));

    [RelayCommand]
    private void RemoveNorm(NormRowVm? row)
    {
        if (row is null) return;
        // As with records, the remaining norms are written as a complete set.
        Norms.Remove(row);
        SaveNorms();
    }

    /// <summary>
    /// Writes the records. A blank row is one the organiser has not finished typing: it is
    /// not saved, but it is not an error either. A row with something typed in it must
    /// parse, or saving stops on it.
    /// </summary>
    internal void SaveRecords()
    {
        // With no event displayed there is nothing to attach the records to, so the call does
        // nothing.
        if (_event is not { } ev) return;

        List<EventRecord> list = [];
        foreach (RecordRowVm row in Records)
        {
            // A row counts as blank only when code, mark and holder are all whitespace; a row with
            // just a holder is still saved.
            if (row.Code.Trim().Length == 0 &&
                row.Mark.Trim().Length == 0 &&
                row.Holder.Trim().Length == 0)
                continue;
            // A record may have no mark: a blank mark with a code or holder is saved as null
            // rather than an error.
            Mark? mark = null;
            if (row.Mark.Trim().Length > 0)
            {
                if (!MarkFormat.TryParse(row.Mark, ev.MarkKind, out Mark parsed))
                {
                    // Returning here means none of the rows are written, not even those already
                    // checked, so the stored set stays as it was until every row parses.
                    row.SetError(nameof(row.Mark), Texts.MarkHint(ev.MarkKind));
                    // The row stays as it is, errors and all.
                    return;
                }
                mark = parsed;
            }
            // Reached only when the mark is blank or parsed, so an error left from an earlier
            // keystroke disappears.
            row.ClearError(nameof(row.Mark));
            list.Add(new EventRecord
            {
                Code = row.Code.Trim(),
                Mark = mark,
                Holder = row.Holder.Trim(),
            });
        }

        // One Run per save, labelled with the event's name, replacing the event's records with
        // exactly this list.
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_Records, ev.Name),
            w => w.SetRecords(ev.Id, list));
    }

    /// <summary>
    /// Writes the norms, fastest first.
    ///
    /// A norm's mark must parse in the event's own unit; a norm the organiser cannot keep
    /// must not be kept silently. A blank row, by contrast, is the organiser having not
    /// typed it yet - it is not saved, and no error is shown.
    /// </summary>
    internal void SaveNorms()
    {
        // Same guard as SaveRecords: without a displayed event the norms have no owner.
        if (_event is not { } ev) return;

        List<RankNorm> list = [];
        foreach (NormRowVm row in Norms)
        {
            if (string.IsNullOrWhiteSpace(row.Rank) && string.IsNullOrWhiteSpace(row.Mark))
                continue;
            // Unlike a record, a norm has no optional mark: any non-blank row must parse or the
            // save stops here and nothing is written.
            if (!MarkFormat.TryParse(row.Mark, ev.MarkKind, out Mark mark))
            {
                row.SetError(nameof(row.Mark), Texts.MarkHint(ev.MarkKind));
                return;
            }
            row.ClearError(nameof(row.Mark));
            // Only the rank is trimmed here; the mark is stored as the parsed value.
            list.Add(new RankNorm { Rank = row.Rank.Trim(), Mark = mark });
        }

        // Fastest first: the place column reads down the list in the order every other mark does.
        list = list.OrderBy(x => x.Mark.LowerIsBetter ? x.Mark.Value : -x.Mark.Value).ToList();

        // The sorted list is written as the event's complete norm set.
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_Norms, ev.Name),
            w =>
            {
                // The event is reloaded inside the write and only RankNorms is replaced, so the
                // other stored fields are written back exactly as loaded, not from the editor's
                // cached copy.
                Event current = w.Load().Events.First(x => x.Id == ev.Id);
                current.RankNorms = list;
                w.UpdateEvent(current);
            });
    }

    /// <summary>
    /// Backing fields for the editable text boxes; numbers are held as text until a save parses
    /// them.
    /// </summary>
    private string _number = "";
    private string _name = "";
    private string _distance = "";
    private string _relayLegs = "";
    private string _ageGroup = "";
    private string _details = "";
    /// <summary>
    /// Starts at 1, matching the lowest entry RoundCounts can offer.
    /// </summary>
    private int _roundCount = 1;
    private string _lanes = "";
    private string _heatCount = "";
    private string _lanePreference = "";
    private string _byPlace = "";
    private string _byMark = "";
    private string _attempts = "";
    private string _finalists = "";
    private string _standard = "";
    private Timing _timing;
    private Gender _gender;
    private Discipline _discipline;
    private bool _isRelay;
    private bool _isScored;
    private CombinedEventType? _combinedType;
    private HeatAssignment _heatAssignment;
    private HeatOrder _heatOrder;
    private LaneAssignment _laneAssignment;
    private LaneDraw _laneDraw;
    private NextRoundRanking _nextRoundRanking;

    /// <summary>
    /// The event and round Show displays; every save method and computed flag reads these rather
    /// than asking the program.
    /// </summary>
    private Event? _event;
    private Round? _round;

    public bool HasEvent => _event is not null;

    /// <summary>
    /// True only for the combined discipline; SaveRoundCount uses it to leave combined events'
    /// rounds alone.
    /// </summary>
    public bool IsCombined => _event?.Discipline == Discipline.Combined;

    /// <summary>
    /// Uses RoundDiscipline, so a combined event's round is judged by its own test: a jump inside a
    /// combined event counts as field.
    /// </summary>
    public bool IsField => _round is not null && _event is not null &&
                           Disciplines.IsField(RoundDiscipline(_event, _round));

    /// <summary>
    /// Any displayed event that is not field counts as track, including when no round is selected.
    /// </summary>
    public bool IsTrack => HasEvent && !IsField;

    /// <summary>
    /// Combined events are excluded outright, whatever RoundQueries.NextRound would return for
    /// them.
    /// </summary>
    public bool HasNextRound => _round is not null && _event is not null &&
                                !RoundQueries.IsCombined(_event) &&
                                RoundQueries.NextRound(Data, _round) is not null;

    public bool IsSeeded => _round is not null && Data.PerformancesOf(_round).Any();

    public string RoundTitle => _round?.Name ?? "";

    /// <summary>
    /// Counted on each read from the program's selection; only notified when SelectedRoundsChanged
    /// or Show runs.
    /// </summary>
    public int SelectedRounds => _program.SelectedRoundIds().Count;

    /// <summary>Asks the view to put the focus in the name box.</summary>
    public event EventHandler? NameFocusRequested;

    public void RequestNameFocus() => NameFocusRequested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The program calls this when its selection changes, so the count and the apply command's
    /// enabled state refresh without a full Show.
    /// </summary>
    internal void SelectedRoundsChanged()
    {
        OnPropertyChanged(nameof(SelectedRounds));
        ApplyToSelectedCommand.NotifyCanExecuteChanged();
    }

    /// <summary>What a round is: the event's own discipline, unless the round is one of a
    /// combined event's tests.</summary>
    private static Discipline RoundDiscipline(Event ev, Round round) =>
        ev.Discipline == Discipline.Combined && round.CombinedDiscipline is { } code
            ? Disciplines.FromCombinedCode(code)
            : ev.Discipline;

    public string Details
    {
        get => _details;
        // Every event-level setter saves the whole event through SaveEvent, so one change rewrites
        // all event fields.
        set => Edit(ref _details, value, SaveEvent, nameof(Details));
    }

    public Timing Timing
    {
        get => _timing;
        set => Edit(ref _timing, value, SaveEvent, nameof(Timing));
    }

    public string Number
    {
        get => _number;
        set => Edit(ref _number, value, SaveEvent, nameof(Number));
    }

    public string Name
    {
        get => _name;
        set => Edit(ref _name, value, SaveEvent, nameof(Name));
    }

    public Gender Gender
    {
        get => _gender;
        set => Edit(ref _gender, value, SaveEvent, nameof(Gender));
    }

    public Discipline Discipline
    {
        get => _discipline;
        set => Edit(ref _discipline, value, SaveEvent, nameof(Discipline));
    }

    public string Distance
    {
        get => _distance;
        set => Edit(ref _distance, value, SaveEvent, nameof(Distance));
    }

    public bool IsRelay
    {
        get => _isRelay;
        set => Edit(ref _isRelay, value, SaveEvent, nameof(IsRelay));
    }

    public string RelayLegs
    {
        get => _relayLegs;
        set => Edit(ref _relayLegs, value, SaveEvent, nameof(RelayLegs));
    }

    public bool IsScored
    {
        get => _isScored;
        set => Edit(ref _isScored, value, SaveEvent, nameof(IsScored));
    }

    public string AgeGroup
    {
        get => _ageGroup;
        set => Edit(ref _ageGroup, value, SaveEvent, nameof(AgeGroup));
    }

    public CombinedEventType? CombinedType
    {
        get => _combinedType;
        set => Edit(ref _combinedType, value, SaveEvent, nameof(CombinedType));
    }

    public int RoundCount
    {
        get => _roundCount;
        // Unlike the other event fields, a round-count change goes to SaveRoundCount, which adds
        // or removes rounds.
        set => Edit(ref _roundCount, value, SaveRoundCount, nameof(RoundCount));
    }

    public string Lanes
    {
        get => _lanes;
        // From here on, setters write the current round's parameters through SaveRound.
        set => Edit(ref _lanes, value, SaveRound, nameof(Lanes));
    }

    public string HeatCount
    {
        get => _heatCount;
        set => Edit(ref _heatCount, value, SaveRound, nameof(HeatCount));
    }

    public HeatAssignment HeatAssignment
    {
        get => _heatAssignment;
        set => Edit(ref _heatAssignment, value, SaveRound, nameof(HeatAssignment));
    }

    public HeatOrder HeatOrder
    {
        get => _heatOrder;
        set => Edit(ref _heatOrder, value, SaveRound, nameof(HeatOrder));
    }

    public LaneAssignment LaneAssignment
    {
        get => _laneAssignment;
        set => Edit(ref _laneAssignment, value, SaveRound, nameof(LaneAssignment));
    }

    public LaneDraw LaneDraw
    {
        get => _laneDraw;
        set => Edit(ref _laneDraw, value, SaveRound, nameof(LaneDraw));
    }

    public string LanePreference
    {
        get => _lanePreference;
        set => Edit(ref _lanePreference, value, SaveRound, nameof(LanePreference));
    }

    public string ByPlace
    {
        get => _byPlace;
        set => Edit(ref _byPlace, value, SaveRound, nameof(ByPlace));
    }

    public string ByMark
    {
        get => _byMark;
        set => Edit(ref _byMark, value, SaveRound, nameof(ByMark));
    }

    public NextRoundRanking NextRoundRanking
    {
        get => _nextRoundRanking;
        set => Edit(ref _nextRoundRanking, value, SaveRound, nameof(NextRoundRanking));
    }

    public string Attempts
    {
        get => _attempts;
        set => Edit(ref _attempts, value, SaveRound, nameof(Attempts));
    }

    public string Finalists
    {
        get => _finalists;
        set => Edit(ref _finalists, value, SaveRound, nameof(Finalists));
    }

    public string QualifyingStandard
    {
        get => _standard;
        set => Edit(ref _standard, value, SaveRound, nameof(QualifyingStandard));
    }

    /// <summary>
    /// Shows an event, its round and the event's rounds. Navigation calls this; the
    /// editor never reaches back for selection state.
    ///
    /// The cascades - rounds, records, norms, round count, masks - read only the displayed
    /// event, and re-run on every call.
    /// </summary>
    public void Show(Event? ev, Round? round)
    {
        // Worked out before _event is overwritten: true only when the same event id is shown
        // again, which is passed to both RowSync.Fill calls below.
        bool sameEvent = ev is not null && _event?.Id == ev.Id;
        // Set before the field assignments below so that the save actions wired into the setters
        // see the new event and round, not the previous ones.
        _event = ev;
        _round = round;
        Load(() =>
        {
            if (ev is not null)
            {
                // Numbers are shown in the current culture, but ParseInt reads them back with the
                // invariant culture and NumberStyles.None.
                Number = ev.Number.ToString(CultureInfo.CurrentCulture);
                Name = ev.Name;
                Gender = ev.Gender;
                Discipline = ev.Discipline;
                Distance = ev.Distance?.ToString(CultureInfo.CurrentCulture) ?? "";
                IsRelay = ev.IsRelay;
                RelayLegs = ev.RelayLegs.ToString(CultureInfo.CurrentCulture);
                IsScored = ev.IsScored;
                AgeGroup = ev.AgeGroup;
                Details = ev.Details;
                Timing = ev.Timing;
                CombinedType = ev.CombinedType;
                // The picker shows how many rounds are stored right now, not a saved setting.
                RoundCount = Data.RoundsOf(ev).Count();
            }
            if (round is not null)
            {
                SeedingOptions s = round.Seeding;
                Lanes = s.Lanes.ToString(CultureInfo.CurrentCulture);
                // A null heat count shows as blank, which ReadRound turns back into null.
                HeatCount = s.HeatCount?.ToString(CultureInfo.CurrentCulture) ?? "";
                HeatAssignment = s.HeatAssignment;
                HeatOrder = s.HeatOrder;
                LaneAssignment = s.LaneAssignment;
                LaneDraw = s.LaneDraw;
                // The lane table is joined with commas, one of the separators ReadRound splits on.
                LanePreference = s.LanePreference is { } lp ? string.Join(",", lp) : "";

                ByPlace = round.Advancement.ByPlace.ToString(CultureInfo.CurrentCulture);
                ByMark = round.Advancement.ByMark.ToString(CultureInfo.CurrentCulture);
                NextRoundRanking = round.NextRoundRanking;
                Attempts = round.Attempts.ToString(CultureInfo.CurrentCulture);
                Finalists = round.Finalists.ToString(CultureInfo.CurrentCulture);
                // Rendered with the session's mark format, so a round with no standard shows
                // whatever Texts.Mark gives for null.
                QualifyingStandard = Texts.Mark(round.QualifyingStandard, _session.Format);
            }
        });

        CompetitionData d = Data;
        bool hasEntries = ev is not null && d.EntriesOf(ev).Any();
        // Gender and discipline stay editable only until the event has entries; gender is also
        // fixed for a combined event.
        CanChangeGender = ev is not null && !hasEntries && ev.Discipline != Discipline.Combined;
        CanChangeDiscipline = ev is not null && !hasEntries;
        // Seeding stays editable while CompetitionRules.CanSeed returns null for the round's
        // performances.
        CanEditSeeding = round is not null &&
                         CompetitionRules.CanSeed(d.PerformancesOf(round)) is null;
        // Advancement can change while there is no next round, or while the next round has no
        // performances yet.
        CanEditAdvancement = round is not null &&
                             (RoundQueries.NextRound(d, round) is not { } nextRound ||
                              !d.PerformancesOf(nextRound).Any());

        // Rounds with no performances are left out; DefaultIfEmpty(0) keeps Max from throwing when
        // none have been held.
        int heldThrough = ev is null ? 0 : d.RoundsOf(ev)
            .Where(r => d.PerformancesOf(r).Any()).Select(r => r.Number).DefaultIfEmpty(0).Max();
        // heldThrough is the highest round number that already has performances, so the list
        // starts there and never below 1; it always ends at 5, and is empty once more than 5 rounds
        // (a combined event's disciplines) are held. Example: rounds 1 and 2 held gives
        // heldThrough 2 and offers 2, 3, 4, 5; nothing held offers 1 to 5.
        RoundCounts = Enumerable.Range(Math.Max(1, heldThrough), Math.Max(0, 6 - Math.Max(1, heldThrough))).ToList();
        // A round's standard is written in the round's own kind of mark: time, points or metres.
        StandardMask = round is not null && ev is not null
            ? CompetitionStore.RoundMarkKind(ev, round) switch
            { MarkKind.Time => MaskKind.Time, MarkKind.Points => MaskKind.Points, _ => MaskKind.Metres }
            : MaskKind.Points;

        // Materialised once so RowSync compares against a fixed list of rounds.
        List<Round> rounds = ev is null ? [] : d.RoundsOf(ev).ToList();
        var marks = _session.Format;
        // Rows are matched to rounds by id: new rounds get a fresh row with its id set, and
        // existing rows are refilled in place.
        RowSync.Sync(RoundRows, rounds, r => r.Id, r => r.Id,
            r => FillRoundRow(new RoundRowVm(this) { Id = r.Id }, r),
            (row, r) => FillRoundRow(row, r));
        RowSync.Fill(Records, ev is null ? [] : d.RecordsOf(ev).ToList(), () => new RecordRowVm(this),
            (row, r) => row.Load(() =>
            {
                row.Code = r.Code;
                row.Mark = Texts.Mark(r.Mark, marks);
                row.Holder = r.Holder;
            }),
            row => row.Code.Trim().Length + row.Mark.Trim().Length + row.Holder.Trim().Length == 0, sameEvent);
        RowSync.Fill(Norms, ev?.RankNorms ?? [], () => new NormRowVm(this),
            (row, n) => row.Load(() => { row.Rank = n.Rank; row.Mark = Texts.Mark(n.Mark, marks); }),
            row => row.Rank.Trim().Length + row.Mark.Trim().Length == 0, sameEvent);

        // None of these derived properties has a setter, so Show announces them all after it has
        // finished changing state.
        OnPropertyChanged(nameof(EventMask));
        foreach (string property in new[]
        {
            nameof(HasEvent), nameof(IsCombined), nameof(IsField), nameof(IsTrack), nameof(HasNextRound),
            nameof(IsSeeded), nameof(RoundTitle), nameof(SelectedRounds), nameof(RoundCounts),
            nameof(CanChangeGender), nameof(CanChangeDiscipline), nameof(CanEditSeeding),
            nameof(CanEditAdvancement), nameof(StandardMask),
        })
        {
            OnPropertyChanged(property);
        }
        // Whether the apply command is enabled depends on _round, which Show has just replaced.
        ApplyToSelectedCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// NumberStyles.None accepts digits only, with no sign, inner spaces or thousands separators,
    /// and the range is inclusive. For example, " 12 " gives 12, while "-3" or "1,000" give null.
    /// </summary>
    private static int? ParseInt(string text, int min, int max) =>
        int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int value) &&
        value >= min && value <= max ? value : null;

    /// <summary>
    /// Sets or clears the field's error so the shown errors match the latest parse, and reports
    /// whether the value is usable.
    /// </summary>
    private bool Require(int? value, string property, string message)
    {
        if (value is null)
        {
            SetError(property, message);
            return false;
        }
        ClearError(property);
        return true;
    }

    private void SaveEvent()
    {
        // Editing needs an existing event; with none shown the edit is not saved.
        if (_event is null) return;

        int? number = ParseInt(Number, 1, 9999);
        // A blank distance is allowed and becomes 0, which the Event below stores as null. A
        // non-blank distance must lie between 1 and 1,000,000.
        int? distance = Distance.Trim().Length == 0 ? 0 : ParseInt(Distance, 1, 1_000_000);
        int? legs = ParseInt(RelayLegs, 2, 20);

        // The non-short-circuit & runs every Require, so all three fields get their error set or
        // cleared in one pass, not just the first bad one.
        bool valid = Require(number, nameof(Number), Strings.Error_EventNumber) &
                     Require(distance, nameof(Distance), Strings.Error_Distance) &
                     Require(legs, nameof(RelayLegs), Strings.Error_RelayLegs);

        if (Name.Trim().Length == 0)
        {
            SetError(nameof(Name), Strings.Rule_EventNameRequired);
            valid = false;
        }
        else ClearError(nameof(Name));

        // Nothing is written while any field is invalid, so the store keeps the last valid event.
        if (!valid) return;

        var ev = new Event
        {
            Id = _event.Id,
            Number = number!.Value,
            Name = Name.Trim(),
            Gender = Gender,
            Discipline = Discipline,
            Distance = distance == 0 ? null : distance,
            // Relay is something an event *is*, but only a track discipline can be one. Cleared
            // the moment the organiser leaves for a field event, so the rule "a relay is track"
            // always holds.
            IsRelay = IsRelay && Discipline is Discipline.Track,
            RelayLegs = legs!.Value,
            IsScored = IsScored,
            AgeGroup = AgeGroup.Trim(),
            Details = Details.Trim(),
            Timing = Timing,
            // Edited through the norms panel - round-tripped here so this write does not
            // erase them.
            RankNorms = _event.RankNorms,
            // Only a combined event has a type.
            CombinedType = Discipline == Discipline.Combined ? CombinedType ?? DefaultCombined(Gender) : null,
        };

        // Round names for a count of one are passed to EventOperations.Update along with the
        // event.
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_EditEvent, ev.Name),
            w => EventOperations.Update(w, ev, RoundNames.For(ev, 1)));
    }

    /// <summary>The type a combined event saved without one gets, by gender.</summary>
    private static CombinedEventType DefaultCombined(Gender g) =>
        g == Gender.Female ? CombinedEventType.HeptathlonWomen : CombinedEventType.DecathlonMen;

    private void SaveRoundCount()
    {
        // A combined event's rounds are not reshaped by the round-count picker.
        if (_event is null || IsCombined) return;
        Event ev = _event;
        List<string> existing = Data.RoundsOf(ev).Select(r => r.Name).ToList();
        // A round that already carries a name of its own is never renamed for the count.
        var roundNames = RoundNames.For(ev, RoundCount);
        // Every default name the event could have at counts 1 to 5; a stored name outside this set
        // counts as typed by the organiser.
        var known = new HashSet<string>(Enumerable.Range(1, 5).SelectMany(n => RoundNames.For(ev, n)));
        // At each position the existing name is kept if it is the organiser's own, otherwise the
        // default for the new count is used. For example, if round 1 was renamed to a custom title
        // and the count rises to 3, position 0 keeps the title and positions 1 and 2 take the
        // defaults.
        List<string> names = roundNames.Select((name, i) =>
            i < existing.Count && !known.Contains(existing[i]) ? existing[i] : name).ToList();
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_RoundCount, ev.Name, RoundCount),
            w => EventOperations.SetRounds(w, ev.Id, names));
    }

    internal void SaveRoundRow(RoundRowVm row)
    {
        // The round is looked up fresh by id, so a round deleted since the rows were filled is
        // skipped silently.
        Round? current = Data.Rounds.FirstOrDefault(r => r.Id == row.Id);
        if (current is null) return;

        if (!_program.TryParseStart(row.Date, row.Time, current.StartTime, out DateTime? start,
                out bool dateBad, out bool timeBad))
        {
            // The date and time errors are set on their own, so both can show at once.
            if (dateBad) row.SetError(nameof(row.Date), Strings.Error_Date);
            if (timeBad) row.SetError(nameof(row.Time), Strings.Error_Time);
            return;
        }
        // Cleared only after a successful parse, so an earlier date or time error stays until the
        // text is valid.
        row.ClearError(nameof(row.Date));
        row.ClearError(nameof(row.Time));

        // Trimmed before Run so the action label and the stored name agree.
        string name = row.Name.Trim();
        string weather = row.Weather.Trim();
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_EditRound, name),
            w => EventOperations.UpdateRounds(w, [row.Id], r =>
            {
                r.Name = name;
                r.StartTime = start;
                r.Weather = weather;
            }));
    }

    /// <summary>
    /// Parses every round field, sets or clears its errors, and returns the seeding options,
    /// advancement rule, attempts, finalists and standard, or null if any field is invalid.
    /// </summary>
    private (SeedingOptions, AdvancementRule, int, int, Mark?)? ReadRound(Round round)
    {
        int? lanes = ParseInt(Lanes, 1, 1000);
        // As with distance, a blank heat count becomes 0 and then null, meaning no fixed number of
        // heats.
        int? heatCount = HeatCount.Trim().Length == 0 ? 0 : ParseInt(HeatCount, 1, 500);
        int? byPlace = ParseInt(ByPlace, 0, 100);
        int? byMark = ParseInt(ByMark, 0, 1000);
        int? attempts = ParseInt(Attempts, 1, 12);
        int? finalists = ParseInt(Finalists, 0, 100);

        // Non-short-circuit & again, so every round field shows its own error at once.
        bool valid = Require(lanes, nameof(Lanes), Strings.Error_Lanes) &
                     Require(heatCount, nameof(HeatCount), Strings.Error_Count) &
                     Require(byPlace, nameof(ByPlace), Strings.Error_Count) &
                     Require(byMark, nameof(ByMark), Strings.Error_Count) &
                     Require(attempts, nameof(Attempts), Strings.Error_Count) &
                     Require(finalists, nameof(Finalists), Strings.Error_Count);

        // A lane preference must be a valid table for the round's lane count.
        IReadOnlyList<int>? preference = null;
        // The table is only checked once the lane count has parsed, because its validity depends
        // on that count.
        if (LanePreference.Trim().Length > 0 && lanes is { } laneCount)
        {
            // Tokens may be split by commas, spaces, semicolons or dashes; a token that is not
            // plain digits becomes -1 and is left to LanePreferences.IsValid to judge.
            int[] drawn = LanePreference.Split(new[] { ',', ' ', ';', '-' },
                    StringSplitOptions.RemoveEmptyEntries)
                .Select(x => int.TryParse(x, NumberStyles.None, CultureInfo.InvariantCulture, out int n) ? n : -1)
                .ToArray();
            if (LanePreferences.IsValid(drawn, laneCount))
                preference = drawn;
            else
            {
                SetError(nameof(LanePreference),
                    string.Format(CultureInfo.CurrentCulture, Strings.Error_LaneTable, laneCount));
                valid = false;
            }
        }
        // When the lane count fails to parse, the table is not checked and an earlier error on it
        // is left in place.
        if (preference is not null || LanePreference.Trim().Length == 0) ClearError(nameof(LanePreference));

        // The standard lane placing is defined for at most ten lanes.
        if (LaneAssignment == LaneAssignment.Standard && lanes is > 10)
        {
            SetError(nameof(Lanes), Strings.Error_StandardLanes);
            valid = false;
        }

        // A qualifying standard: blank means none; a mark the organiser cannot keep
        // must not be silently dropped.
        Mark? standard = null;
        if (QualifyingStandard.Trim().Length > 0)
        {
            // The standard is parsed in the round's own kind of mark, the same kind StandardMask
            // uses.
            MarkKind kind = CompetitionStore.RoundMarkKind(Data.EventOf(round), round);
            if (MarkFormat.TryParse(QualifyingStandard, kind, out Mark parsed)) standard = parsed;
            else
            {
                SetError(nameof(QualifyingStandard), Texts.MarkHint(kind));
                valid = false;
            }
        }
        if (standard is not null || QualifyingStandard.Trim().Length == 0) ClearError(nameof(QualifyingStandard));

        // Nothing is built until every field is valid.
        if (!valid) return null;

        SeedingOptions options = new()
        {
            Lanes = lanes!.Value,
            HeatCount = heatCount == 0 ? null : heatCount,
            HeatAssignment = HeatAssignment,
            HeatOrder = HeatOrder,
            LaneAssignment = LaneAssignment,
            LaneDraw = LaneDraw,
            LanePreference = preference,
        };
        // The suppressed nulls are safe here because valid was true, which only happens when each
        // Require passed.
        return (options, new AdvancementRule { ByPlace = byPlace!.Value, ByMark = byMark!.Value },
            attempts!.Value, finalists!.Value, standard);
    }

    private void SaveRound()
    {
        // Round fields are edited only while a round is shown.
        if (_round is not { } round) return;
        (SeedingOptions options, AdvancementRule advancement, int attempts, int finalists, Mark? standard)?
            values = ReadRound(round);
        if (values is not { } read) return;
        // Read before Run so the saved ranking is the value at the moment of this edit.
        NextRoundRanking ranking = NextRoundRanking;

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_RoundParameters, round.Name),
            w => EventOperations.UpdateRounds(w, [round.Id], r =>
            {
                r.Seeding = read.options;
                r.Advancement = read.advancement;
                r.NextRoundRanking = ranking;
                r.Attempts = read.attempts;
                r.Finalists = read.finalists;
                r.QualifyingStandard = read.standard;
            }));
    }

    /// <summary>
    /// Applying makes sense only when a round is shown to copy from and more than one round is
    /// selected.
    /// </summary>
    private bool CanApplyToSelected() => _round is not null && SelectedRounds > 1;

    [RelayCommand(CanExecute = nameof(CanApplyToSelected))]
    private void ApplyToSelected()
    {
        (SeedingOptions options, AdvancementRule advancement, int attempts, int finalists, Mark? standard)?
            values = _round is null ? null : ReadRound(_round);
        // Invalid fields on the shown round stop the whole apply, and no selected round is
        // changed.
        if (values is not { } read) return;
        // Includes the shown round if it is selected; the count goes into the action label.
        IReadOnlyList<long> ids = _program.SelectedRoundIds();
        NextRoundRanking ranking = NextRoundRanking;

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Strings.Action_ApplyToSelected, ids.Count),
            w => EventOperations.UpdateRounds(w, ids, r =>
            {
                r.Seeding = read.options;
                r.Advancement = read.advancement;
                r.NextRoundRanking = ranking;
                // Attempts and final size are round parameters like every other.
                r.Attempts = read.attempts;
                // The qualifying standard is read and checked but not copied: each round keeps its
                // own.
                r.Finalists = read.finalists;
            }));
    }

    /// <summary>Copies a round's number, name, start and weather onto its row.</summary>
    private static RoundRowVm FillRoundRow(RoundRowVm row, Round r)
    {
        // Number is set outside Load because its plain setter has no save action to consider.
        row.Number = r.Number;
        row.Load(() =>
        {
            row.Name = r.Name;
            // The date is shown as day and month only, in the invariant culture.
            row.Date = r.StartTime?.ToString("dd.MM", CultureInfo.InvariantCulture) ?? "";
            // A start at exactly midnight shows a blank time, so a round with only a date shows no
            // time; 9:30 shows as "9:30" and 14:05 as "14:05".
            row.Time = r.StartTime is { } start && start.TimeOfDay != TimeSpan.Zero
                ? start.ToString("H:mm", CultureInfo.InvariantCulture)
                : "";
            row.Weather = r.Weather;
        });
        return row;
    }
}
