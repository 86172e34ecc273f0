using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Entries of one event.
///
/// Individual events: the entered athletes, and the athletes not yet entered as
/// candidates, under an optional filter by team and a search. Relay events: the
/// entered relay teams, the candidates only of the event's gender, and for the
/// current relay its legs — each leg is saved as soon as it is changed.
/// </summary>
public sealed partial class EntriesViewModel : ObservableObject
{
    private readonly CompetitionSession _session;
    private readonly INavigator _navigator;
    private Event? _event;
    private bool _loadingLegs;

    public EntriesViewModel(CompetitionSession session, INavigator? navigator = null)
    {
        _session = session;
        _navigator = navigator ?? NoNavigation.Instance;
    }

    // --- collections ---

    public ObservableCollection<EntryRowVm> Rows { get; } = [];
    public ObservableCollection<CandidateVm> Candidates { get; } = [];
    public ObservableCollection<LegVm> Legs { get; } = [];
    public ObservableCollection<Option<long?>> LegAthletes { get; } = [];
    public ObservableCollection<Option<long?>> TeamFilters { get; } = [];

    [ObservableProperty] private IReadOnlyList<Option<long>> _teams = [];

    [ObservableProperty]
    private string _candidateSearch = "";

    [ObservableProperty] private long? _teamFilter;
    [ObservableProperty] private string _summary = "";
    [ObservableProperty] private EntryRowVm? _currentEntry;
    [ObservableProperty] private string _relayTitle = "";
    [ObservableProperty] private long _relayTeam;

    /// <summary>What the marks beside the name are measured in — of the current event.</summary>
    public MaskKind SeedMask => _event?.MarkKind switch
    {
        MarkKind.Time => MaskKind.Time,
        MarkKind.Points => MaskKind.Points,
        null => MaskKind.None,
        _ => MaskKind.Metres,
    };

    private CompetitionData Data => _session.Data;

    public bool HasEvent => _event != null;
    public bool IsRelay => _event?.IsRelay ?? false;

    partial void OnCandidateSearchChanged(string value) => RefreshCandidates();

    partial void OnTeamFilterChanged(long? value) => RefreshCandidates();

    partial void OnCurrentEntryChanged(EntryRowVm? value)
    {
        // Changing the current entry reloads the legs of the newly chosen relay, or clears them
        // for a non-relay entry.
        RefreshLegs();
        OnPropertyChanged("IsAthleteEntry");
    }

    public void Show(Event ev)
    {
        _event = ev;
        Refresh();
        OnPropertyChanged(nameof(HasEvent));
        OnPropertyChanged(nameof(IsRelay));
        OnPropertyChanged(nameof(SeedMask));
    }

    private void Refresh()
    {
        var data = Data;
        var entries = _event == null ? [] : data.EntriesOf(_event).ToList();

        // Entries with at least one official performance; the row is marked seeded from this set.
        var seeded = data.Performances.Where(p => p.HeatId is not null).Select(p => p.EntryId).ToHashSet();
        var members = data.RelayMembers.ToLookup(m => m.EntryId);
        var athletes = data.Athletes.ToDictionary(a => a.Id);
        var format = _session.Format;
        // Sorted by participant name, case-insensitive, in Russian alphabetical order.
        var ru = StringComparer.Create(CultureInfo.GetCultureInfo("ru-RU"), ignoreCase: true);
        var ordered = entries.OrderBy(e => Texts.Participant(data, e), ru).ToList();
        // Existing rows are matched by entry id and refilled in place rather than recreated, so
        // selection and pending edits on unchanged rows survive a refresh.
        RowSync.Sync(Rows, ordered, e => e.Id, r => r.EntryId,
            e => Adopt(new EntryRowVm(this) { EntryId = e.Id }, e),
            (r, e) => Adopt(r, e));

        Summary = _event == null ? "" : string.Format(CultureInfo.CurrentCulture, Strings.Entries_Summary,
            entries.Count, entries.Count(e => e.OutOfCompetition));

        // The team filter offers every team, headed by "All teams"; a filter whose
        // team is gone falls back to all.
        Teams = data.Teams.OrderBy(t => t.Name, ru).Select(t => new Option<long>(t.Id, t.Name)).ToList();
        var filters = new List<Option<long?>> { new(null, Strings.Filter_AllTeams) };
        filters.AddRange(data.Teams.OrderBy(t => t.Name, ru)
            .Select(t => new Option<long?>(t.Id, t.Name)));
        SyncOptions(TeamFilters, filters);
        // Must follow SyncOptions so the list already lacks the removed team; resetting the filter
        // also refreshes the candidates once through OnTeamFilterChanged.
        if (TeamFilter is long tf && data.Teams.All(t => t.Id != tf)) TeamFilter = null;

        // Runs after the filter check, so candidates are filtered by a team that still exists.
        RefreshCandidates();
        RefreshLegs();

        // Fills the row from its entry: athlete, start number, name, team, birth,
        // the entry marks in the competition's format, and the legs of a relay.
        EntryRowVm Adopt(EntryRowVm row, Entry e)
        {
            var athleteId = e.AthleteId;
            // The indexer throws if an entry names an athlete missing from the data, so every
            // athlete entry must point to an existing athlete.
            var athlete = athleteId is { } id ? athletes[id] : null;
            row.AthleteId = athlete?.Id;
            row.Bib = Texts.Bib(data, e);
            row.BibKey = Texts.BibKey(row.Bib);
            row.Name = Texts.Participant(data, e);
            row.Team = Texts.TeamOf(data, e);
            row.Birth = athlete == null ? "" : Texts.BirthText(athlete);
            row.IsSeeded = seeded.Contains(e.Id);
            row.SeedKey = Texts.MarkKey(e.SeedMark);
            row.Legs = string.Join(", ", members[e.Id]
                .Select(m => $"{m.Leg}. " + (athletes.TryGetValue(m.AthleteId, out var a) ? a.LastName : "")));
            // Inside Load, so filling the editable fields is not taken as an edit and does not
            // trigger SaveRow.
            row.Load(() =>
            {
                row.SeedMark = Texts.Mark(e.SeedMark, format);
                row.SeasonBest = Texts.Mark(e.SeasonBest, format);
                row.PersonalBest = Texts.Mark(e.PersonalBest, format);
                row.OutOfCompetition = e.OutOfCompetition;
                row.Rank = e.SportsRank;
            });
            return row;
        }
    }

    /// <summary>
    /// The candidates not yet entered: relay teams in a relay event, athletes
    /// otherwise — only of the event's gender unless it is mixed, under the team
    /// filter and the search by name, start number or team.
    /// </summary>
    private void RefreshCandidates()
    {
        var data = Data;
        var ev = _event;
        var list = new List<CandidateVm>();
        if (ev != null)
        {
            var search = CandidateSearch.Trim();
            var ru = StringComparer.Create(CultureInfo.GetCultureInfo("ru-RU"), ignoreCase: true);
            if (ev.IsRelay)
            {
                // Entries without a relay team drop out through OfType, so only real relay ids
                // block a candidate.
                var entered = data.EntriesOf(ev).Select(e => e.RelayTeamId).OfType<long>().ToHashSet();
                list.AddRange(data.RelayTeams
                    .Where(r => !entered.Contains(r.Id) && (ev.Gender == Gender.Mixed || r.Gender == ev.Gender))
                    .Select(FromRelay)
                    .Where(Matches)
                    .OrderBy(c => c.Name, ru));
            }
            else
            {
                var entered = data.EntriesOf(ev).Select(e => e.AthleteId).OfType<long>().ToHashSet();
                list.AddRange(data.Athletes
                    .Where(a => !entered.Contains(a.Id) && (ev.Gender == Gender.Mixed || a.Gender == ev.Gender))
                    .Select(FromAthlete)
                    .Where(Matches)
                    .OrderBy(c => c.Name, ru));
            }

            // The team filter and search apply to both branches; an empty or blank search matches
            // every candidate. Name and team match by prefix, start number only in full, e.g. "12"
            // matches bib "12" but not "123".
            bool Matches(CandidateVm c) =>
                (TeamFilter == null || c.TeamId == TeamFilter)
                && (search.Length == 0
                    || c.Name.StartsWith(search, StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(c.Bib, search, StringComparison.OrdinalIgnoreCase)
                    || c.Team.StartsWith(search, StringComparison.CurrentCultureIgnoreCase));
        }
        // The candidate objects built above become the rows when new; existing rows with the same
        // id copy their fields instead.
        RowSync.Sync(Candidates, list, c => c.Id, c => c.Id, c => c, (row, c) => row.CopyFrom(c));

        CandidateVm FromRelay(RelayTeam r) => new()
        {
            Id = r.Id,
            Bib = r.Bib,
            BibKey = Texts.BibKey(r.Bib),
            Name = Texts.RelayName(data, r),
            Team = data.TeamOf(r.TeamId)?.Name ?? "",
            TeamId = r.TeamId,
        };

        CandidateVm FromAthlete(Athlete a) => new()
        {
            Id = a.Id,
            Bib = a.Bib,
            BibKey = Texts.BibKey(a.Bib),
            Name = Texts.Name(a),
            Team = data.TeamOf(a.TeamId)?.Name ?? Strings.Team_Unattached,
            TeamId = a.TeamId,
            Birth = Texts.BirthText(a),
        };
    }

    /// <summary>
    /// The legs of the current relay and the athletes who may run them: the relay's
    /// team, of its gender unless it is mixed. Loading the legs writes nothing.
    /// </summary>
    private void RefreshLegs()
    {
        var data = Data;
        // Set before anything else and cleared in finally, so an exception while loading still
        // lets later leg changes be saved.
        _loadingLegs = true;
        try
        {
            var ev = _event;
            var entry = ev is { IsRelay: true } && CurrentEntry != null
                ? data.Entries.FirstOrDefault(e => e.Id == CurrentEntry.EntryId)
                : null;
            if (entry?.RelayTeamId is not { } relayId)
            {
                Legs.Clear();
                RelayTitle = "";
                return;
            }

            // First throws if the entry names a relay team that no longer exists; entries are
            // expected never to outlive their relay team.
            var relay = data.RelayTeams.First(r => r.Id == relayId);
            RelayTitle = Texts.RelayName(data, relay);
            var ru = StringComparer.Create(CultureInfo.GetCultureInfo("ru-RU"), ignoreCase: true);
            var options = new[] { new Option<long?>(null, "—") }
                .Concat(data.Athletes
                    .Where(a => a.TeamId == relay.TeamId && (relay.Gender == Gender.Mixed || a.Gender == relay.Gender))
                    .OrderBy(a => Texts.Name(a), ru)
                    .Select(a => new Option<long?>(a.Id, Texts.Name(a))))
                .ToList();
            SyncOptions(LegAthletes, options);

            // ToDictionary throws if two members of this entry share a leg, so each entry must
            // hold at most one member per leg.
            var members = data.RelayMembers.Where(m => m.EntryId == entry.Id).ToDictionary(m => m.Leg, m => m.AthleteId);
            // Leg numbers run from 1 to the event's RelayLegs, e.g. 1, 2, 3, 4 for four legs,
            // whether or not a member is stored for each; members on legs beyond that range get no
            // row.
            RowSync.Sync(Legs, Enumerable.Range(1, ev!.RelayLegs).ToList(), l => l, r => r.Leg,
                l => AdoptLeg(new LegVm(this) { Leg = l }, l),
                (r, l) => AdoptLeg(r, l));

            LegVm AdoptLeg(LegVm row, int leg)
            {
                // Assigned inside Load so the row takes the value as loaded state, not as a user
                // edit; a leg with no member shows as null, the "—" option.
                row.Load(() => row.AthleteId = members.TryGetValue(leg, out var athleteId) ? athleteId : (long?)null);
                return row;
            }
        }
        finally
        {
            _loadingLegs = false;
        }
    }

    // --- option lists ---

    private static void SyncOptions<T>(ObservableCollection<Option<T>> target, IReadOnlyList<Option<T>> items)
    {
        // Rebuilding only when value or text differ keeps the collection, and the combo-box
        // selections bound to it, untouched on a refresh that changes nothing.
        if (target.Select(o => (o.Value, o.Text)).SequenceEqual(items.Select(o => (o.Value, o.Text)))) return;
        target.Clear();
        foreach (var item in items) target.Add(item);
    }

    // --- selection: an adapter reports it, the commands read it back ---

    // The selection lives here and nothing else: a view hands over a Selector, the
    // test a list — the command never knows which.

    // A selection nothing set is an empty list, not null — “nothing selected” is the
    // same answer either way, and a single shape keeps HasCandidates/HasEntries honest.
    private IList _selectedEntries = Array.Empty<object?>();
    private IList _selectedCandidates = Array.Empty<object?>();

    /// <summary>A hook, not a binding — the list sits outside the view bindings.</summary>
    public Action<IList> EntrySelectionHandler => SetEntrySelection;

    /// <summary>A hook, not a binding — the bottom list sits outside the view bindings.</summary>
    public Action<IList> CandidateSelectionHandler => SetCandidateSelection;

    public void SetEntrySelection(IList selected)
    {
        _selectedEntries = selected;
        UnenterCommand.NotifyCanExecuteChanged();
    }

    public void SetCandidateSelection(IList selected)
    {
        _selectedCandidates = selected;
        EnterSelectedCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Counts only CandidateVm items, so a selection list holding other objects leaves the command
    /// disabled.
    /// </summary>
    private bool HasCandidates() => _selectedCandidates.OfType<CandidateVm>().Any();

    [RelayCommand(CanExecute = nameof(HasCandidates))]
    private void EnterSelected() => Enter(_selectedCandidates.OfType<CandidateVm>().Select(c => c.Id).ToList());

    /// <summary>“Enter found” — enters the first candidate the search left and clears the search.</summary>
    [RelayCommand]
    private void EnterFound()
    {
        // The first candidate in the current sorted, filtered list, so it depends on the search
        // and team filter just applied.
        var first = Candidates.FirstOrDefault();
        if (first == null) return;
        Enter(new[] { first.Id });
        // Cleared after entering; the change reruns RefreshCandidates through
        // OnCandidateSearchChanged.
        CandidateSearch = "";
    }

    /// <summary>
    /// Enters the given athletes, or relay teams in a relay event, in the current event.
    /// The command reads what is selected; the tests call this one directly.
    /// </summary>
    public void Enter(IReadOnlyList<long> ids)
    {
        // No event or an empty id list does nothing, so no empty batch is run.
        if (_event is not { } ev || ids.Count == 0) return;
        var title = AthletesViewModel.EventTitle(ev);
        if (ev.IsRelay)
        {
            _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Strings.Action_Enter, title),
                w => EntryOperations.EnterRelays(w, ev.Id, ids),
                id => Data.RelayTeams.FirstOrDefault(r => r.Id == id) is { } r ? Texts.RelayName(Data, r) : "");
        }
        else
        {
            _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Strings.Action_Enter, title),
                w => EntryOperations.Enter(w, ev.Id, ids),
                id => Data.Athletes.FirstOrDefault(a => a.Id == id) is { } a ? Texts.Name(a) : "");
        }
    }

    private bool HasEntries() => _selectedEntries.OfType<EntryRowVm>().Any();

    [RelayCommand(CanExecute = nameof(HasEntries))]
    private void Unenter() => Unenter(_selectedEntries.OfType<EntryRowVm>().Select(r => r.EntryId).ToList());

    /// <summary>
    /// Takes the given entries out of the current event. The command reads what is
    /// selected; the test calls this directly.
    /// </summary>
    public void Unenter(IReadOnlyList<long> entryIds)
    {
        if (_event is not { } ev || entryIds.Count == 0) return;
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Strings.Action_Unenter, AthletesViewModel.EventTitle(ev)),
            w => EntryOperations.Unenter(w, entryIds),
            id => Data.Entries.FirstOrDefault(e => e.Id == id) is { } e ? Texts.Participant(Data, e) : "");
    }

    [RelayCommand]
    private void UnenterRow(EntryRowVm? row)
    {
        if (row == null) return;
        Unenter([row.EntryId]);
    }

    [RelayCommand]
    private void ShowAthlete(EntryRowVm? row)
    {
        if (row?.AthleteId is { } athleteId) _navigator.ShowAthlete(athleteId);
    }

    /// <summary>
    /// Opens the athlete behind a candidate — in a relay event the candidates are
    /// relay teams, which have none.
    /// </summary>
    [RelayCommand]
    private void ShowCandidate(CandidateVm? row)
    {
        // In a relay event candidate ids are relay team ids, so passing them as athlete ids would
        // open the wrong record.
        if (row == null || _event is not { IsRelay: false }) return;
        _navigator.ShowAthlete(row.Id);
    }

    // --- the entries ---

    /// <summary>
    /// Creates a relay team of the chosen team in the event's gender and enters it
    /// in the current relay event.
    /// </summary>
    [RelayCommand]
    private void AddRelayTeam()
    {
        // Zero counts as no team chosen.
        if (_event is not { IsRelay: true } ev || RelayTeam == 0) return;
        var teamId = RelayTeam;
        var gender = ev.Gender;
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Enter, AthletesViewModel.EventTitle(ev)),
            w =>
            {
                // Creating and entering run in one session action, so both belong to the same
                // change.
                var relay = EntryOperations.CreateRelayTeam(w, teamId, gender);
                EntryOperations.EnterRelays(w, ev.Id, [relay.Id]);
            });
    }

    internal void SaveRow(EntryRowVm row)
    {
        if (_event is not { } ev) return;
        var kind = ev.MarkKind;

        // Every mark is checked in the unit of the event, so each field shows its own
        // error; if any of them fails, nothing is written and the old marks stand.
        Mark? seed = null, season = null, personal = null;
        // The non-short-circuiting & runs all three parses, so every field gets its error set or
        // cleared in one pass; && would stop at the first failure and leave stale or missing
        // errors on the rest.
        if (!(Parse(row.SeedMark, nameof(EntryRowVm.SeedMark), out seed)
              & Parse(row.SeasonBest, nameof(EntryRowVm.SeasonBest), out season)
              & Parse(row.PersonalBest, nameof(EntryRowVm.PersonalBest), out personal)))
            return;

        var ooc = row.OutOfCompetition;
        // The rank is normalized before the write; the marks were parsed above, so the closure
        // only assigns values already checked.
        var rank = SportsRanks.Normalize(row.Rank);
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_EditEntry, row.Name),
            w => EntryOperations.UpdateEntries(w, [row.EntryId],
                e =>
                {
                    e.SeedMark = seed;
                    e.SeasonBest = season;
                    e.PersonalBest = personal;
                    e.OutOfCompetition = ooc;
                    // Only an athlete's entry carries a sports rank.
                    if (e.AthleteId != null) e.SportsRank = rank;
                }));

        bool Parse(string text, string property, out Mark? mark)
        {
            if (AthletesViewModel.TryParseMark(text, kind, out mark))
            {
                row.ClearError(property);
                return true;
            }
            // The hint names the format expected for this event's mark kind.
            row.SetError(property, Texts.MarkHint(kind));
            return false;
        }
    }

    internal void SaveLeg(LegVm leg)
    {
        // Loading legs assigns AthleteId on each LegVm, which can call back here; the flag keeps
        // that load from writing the same legs straight back as edits.
        if (_loadingLegs || CurrentEntry is not { } row) return;
        var athleteId = leg.AthleteId;
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_RelayLeg, leg.Leg, row.Name),
            w => EntryOperations.SetRelayLeg(w, row.EntryId, leg.Leg, athleteId));
    }
}
