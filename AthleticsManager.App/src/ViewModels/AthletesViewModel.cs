/*
 * Backs the screen for editing athletes, teams and relays, and the per-athlete event card. It
 * keeps observable row collections that mirror the session's `Data`. They are rebuilt on every
 * session `Changed` event, and the athlete list is rebuilt again whenever a filter or the selected
 * team changes. Editing a cell on a row view model calls back into the owner's `SaveRow`,
 * `SaveTeam`, `SaveRelay`, `ToggleEntry`, `SaveSeedMark` or `SaveEntryRank`, which write through
 * `_session.Run` or `_session.RunBatch`. The view pushes its multi-selection in through
 * `SetSelection` and `SetTeamSelection`, and the mass commands act on those selections.
 */
using System.ComponentModel;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using AthleticsManager.App.Views;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// One athlete line in the table. Editing a cell asks the view model to persist the row; the bound values stay
/// on this row.
/// </summary>
public sealed class AthleteRowVm : EditableRow, IDragItem
{
    /// <summary>
    /// Every cell edit that goes through `Save` is routed to this owner's `SaveRow`, which persists
    /// the whole row at once.
    /// </summary>
    private readonly AthletesViewModel _owner;
    private string _bib = "", _lastName = "", _firstName = "", _middleName = "", _birth = "", _team = "", _rank = "",
        _coach = "", _city = "", _region = "", _note = "", _license = "";
    private Gender _gender;
    private string _events = "";
    /// <summary>
    /// Filled from `Texts.BibKey(a.Bib)` in `RefreshAthletes`, so the bib column can sort by number
    /// rather than by text.
    /// </summary>
    private int _bibKey;
    private int _birthKey;
    /// <summary>
    /// Starts true, and it stays true on the unsaved blank row because `FillRow` returns that row
    /// before touching this flag.
    /// </summary>
    private bool _canChangeGender = true;

    public AthleteRowVm(AthletesViewModel owner) => _owner = owner;

    /// <summary>Identifier of the underlying athlete row, used for drag-and-drop.</summary>
    public long Id { get; set; }
    /// <summary>
    /// Returns the same id as `Id`, so the unsaved blank row drags with id 0.
    /// </summary>
    public long DragId => Id;

    /// <summary>
    /// Properties set through `Edit` pass `Save` as the callback. Properties set with plain
    /// `SetProperty` (`Rank`, `Events`, `BibKey`, `BirthKey`, `CanChangeGender`) never call
    /// `SaveRow`.
    /// </summary>
    public string Bib { get => _bib; set => Edit(ref _bib, value, Save); }

    public string LastName { get => _lastName; set => Edit(ref _lastName, value, Save); }

    public string FirstName { get => _firstName; set => Edit(ref _firstName, value, Save); }

    public string MiddleName { get => _middleName; set => Edit(ref _middleName, value, Save); }

    public Gender Gender { get => _gender; set => Edit(ref _gender, value, Save); }

    public string Birth { get => _birth; set => Edit(ref _birth, value, Save); }

    public string Team { get => _team; set => Edit(ref _team, value, Save); }

    /// <summary>
    /// Filled from `Texts.AthleteRank` in `RefreshAthletes`. `SaveRow` writes no rank field, so
    /// this value is display only.
    /// </summary>
    public string Rank { get => _rank; set => SetProperty(ref _rank, value); }

    public string License { get => _license; set => Edit(ref _license, value, Save); }

    public string Coach { get => _coach; set => Edit(ref _coach, value, Save); }

    public string City { get => _city; set => Edit(ref _city, value, Save); }

    public string Region { get => _region; set => Edit(ref _region, value, Save); }

    public string Note { get => _note; set => Edit(ref _note, value, Save); }

    /// <summary>
    /// A comma-joined list of "number. name" for each event the athlete is entered in, ordered by
    /// event number.
    /// </summary>
    public string Events { get => _events; set => SetProperty(ref _events, value); }

    /// <summary>Numeric bib for ordering.</summary>
    public int BibKey { get => _bibKey; set => SetProperty(ref _bibKey, value); }

    /// <summary>Birth date key for ordering.</summary>
    public int BirthKey { get => _birthKey; set => SetProperty(ref _birthKey, value); }

    /// <summary>Whether the gender cell is editable.</summary>
    public bool CanChangeGender { get => _canChangeGender; set => SetProperty(ref _canChangeGender, value); }

    /// <summary>
    /// `Trim` drops the separator space when one part is empty. For example, `LastName` "" and
    /// `FirstName` "Ann" give "Ann". `SaveRow` uses this text in its action caption.
    /// </summary>
    public string FullName => (LastName + " " + FirstName).Trim();

    private void Save() => _owner.SaveRow(this);
}

/// <summary>
/// A team in the list on the left. Besides the real teams, the list offers "All teams" and "Unattached", which
/// use the reserved ids <see cref="AllTeams"/> and <see cref="Unattached"/>.
/// </summary>

public sealed partial class TeamRowVm : EditableRow
{
    /// <summary>
    /// `Save` routes to the owner's `SaveTeam`, which ignores the two pseudo-team rows.
    /// </summary>
    private readonly AthletesViewModel _owner;
    private string _name = "", _shortName = "", _region = "";

    /// <summary>
    /// These reserved ids can sit alongside real teams only because `IsRealTeam` treats every
    /// positive id as a real team.
    /// </summary>
    public const long AllTeams = 0L;
    public const long Unattached = -1L;

    public TeamRowVm(AthletesViewModel owner) => _owner = owner;

    /// <summary>The team id; 0 is reserved for "All teams" and -1 for "Unattached".</summary>
    public long Id { get; init; }

    /// <summary>
    /// Decides which rows can be saved, can receive relays, and count in the team selection used
    /// for delete and merge.
    /// </summary>
    public bool IsRealTeam => Id > 0;

    public string Name { get => _name; set => Edit(ref _name, value, Save); }

    public string ShortName { get => _shortName; set => Edit(ref _shortName, value, Save); }

    public string Region { get => _region; set => Edit(ref _region, value, Save); }

    /// <summary>
    /// Filled by `RefreshTeams`. The "All teams" row shows the total athlete count, and the
    /// "Unattached" row shows athletes with no team.
    /// </summary>
    [ObservableProperty]
    private int _athletes;

    /// <summary>
    /// A summary such as "&lt;gender&gt;: A, B · &lt;gender&gt;: C", built from this team's relay
    /// designations grouped by gender.
    /// </summary>
    [ObservableProperty]
    private string _relays = "";

    /// <summary>
    /// Persists name, short name and region together, because `SaveTeam` writes a whole `Team`
    /// record.
    /// </summary>
    private void Save() => _owner.SaveTeam(this);
}

/// <summary>
/// One relay shown in the relay table. Changing a cell calls <see cref="AthletesViewModel.SaveRelay"/>.
/// </summary>
public sealed class RelayRowVm : EditableRow
{
    /// <summary>
    /// Relay cell edits call back into this owner's `SaveRelay`, which keeps the relay's stored
    /// team id.
    /// </summary>
    private readonly AthletesViewModel _owner;
    private string _designation = "", _bib = "";
    private Gender _gender;

    public RelayRowVm(AthletesViewModel owner) => _owner = owner;

    public long Id { get; init; }

    public string Designation { get => _designation; set => Edit(ref _designation, value, Save); }

    public string Bib { get => _bib; set => Edit(ref _bib, value, Save); }

    public Gender Gender { get => _gender; set => Edit(ref _gender, value, Save); }

    /// <summary>
    /// A display-only, comma-joined list of the names of events this relay is entered in, filled by
    /// `RefreshRelays`.
    /// </summary>
    public string Events { get; set; } = "";

    /// <summary>
    /// `SaveRelay` writes designation, bib and gender together, so any one cell edit saves all
    /// three.
    /// </summary>
    private void Save() => _owner.SaveRelay(this);
}

/// <summary>
/// One event checkbox in the event-choice grid. Toggling <see cref="IsEntered"/> adds or removes the entry
/// immediately, and editing the seed mark or the rank writes it back to the entry straight away.
/// </summary>
public sealed class EventChoiceVm : EditableRow
{
    /// <summary>
    /// Toggles and cell edits are forwarded to the owner, which acts on the athlete in `Current`.
    /// </summary>
    private readonly AthletesViewModel _owner;
    private bool _isEntered;
    private string _seedMark = "", _rank = "";

    public EventChoiceVm(AthletesViewModel owner) => _owner = owner;

    /// <summary>
    /// Together with `Title` and `Kind`, this forms the sync key in `RefreshCard`. A renamed event
    /// therefore gets a fresh row instead of an update.
    /// </summary>
    public long EventId { get; init; }

    /// <summary>Set once the athlete is entered in the event.</summary>
    public long? EntryId { get; set; }

    public string Title { get; init; } = "";

    /// <summary>
    /// Chooses the mask: `Time` and `Points` map to their own masks, and every other kind falls
    /// back to metres.
    /// </summary>
    public MarkKind Kind { get; init; }

    /// <summary>The entry mask to show for this event's mark.</summary>
    public MaskKind Mask => Kind switch
    {
        MarkKind.Time => MaskKind.Time,
        MarkKind.Points => MaskKind.Points,
        _ => MaskKind.Metres,
    };

    /// <summary>Whether the event has a seed mark.</summary>
    public bool IsSeeded { get; set; }

    /// <summary>
    /// Checked means entered. `RefreshCard` sets it inside `Load` from whether an entry exists for
    /// this event.
    /// </summary>
    public bool IsEntered
    {
        get => _isEntered;
        // `ToggleEntry` reads `IsEntered` to choose between entering and unentering, so it relies
        // on the new value being in place when this callback runs.
        set => Edit(ref _isEntered, value, () => _owner.ToggleEntry(this));
    }

    /// <summary>
    /// Shown as text formatted by `Texts.Mark`. An empty value clears the stored seed mark.
    /// </summary>
    public string SeedMark
    {
        get => _seedMark;
        // `SaveSeedMark` validates the text against `Kind` first and marks the cell with an error
        // if it does not parse.
        set => Edit(ref _seedMark, value, () => _owner.SaveSeedMark(this));
    }

    /// <summary>
    /// Normalised through `SportsRanks.Normalize` before saving. An empty rank on an event the
    /// athlete is not entered in changes nothing.
    /// </summary>
    public string Rank
    {
        get => _rank;
        // When the athlete is not yet entered, a non-empty rank enters the athlete first; see
        // `SaveEntryRank`.
        set => Edit(ref _rank, value, () => _owner.SaveEntryRank(this));
    }
}


public sealed partial class AthletesViewModel : ObservableObject
{
    /// <summary>
    /// The source of `Data` and the only write path. Each `Run` or `RunBatch` can raise `Changed`,
    /// which rebuilds the whole screen.
    /// </summary>
    private readonly CompetitionSession _session;
    private readonly IDialogService _dialogs;

    /// <summary>
    /// Besides saved athletes, this can hold one unsaved blank row with `Id` 0, created by
    /// `AddAthlete`.
    /// </summary>
    public ObservableCollection<AthleteRowVm> Athletes { get; } = new();
    /// <summary>
    /// The first two rows are always the "All teams" (0) and "Unattached" (-1) pseudo-teams,
    /// followed by real teams sorted by name.
    /// </summary>
    public ObservableCollection<TeamRowVm> Teams { get; } = new();
    public ObservableCollection<RelayRowVm> Relays { get; } = new();
    public ObservableCollection<EventChoiceVm> EventChoices { get; } = new();
    /// <summary>
    /// Real team names only, sorted with the same ru-RU comparer as `Teams`. It is replaced only
    /// when the sequence actually differs.
    /// </summary>
    public ObservableCollection<string> TeamNames { get; } = new();

    /// <summary>
    /// Offers only male and female for athletes; `Gender.Mixed` appears only on events.
    /// </summary>
    public IReadOnlyList<Option<Gender>> Genders { get; } = new[]
    {
        new Option<Gender>(Gender.Male, Resources.Strings.Gender_Male),
        new Option<Gender>(Gender.Female, Resources.Strings.Gender_Female),
    };

    /// <summary>
    /// The null option means no gender filter.
    /// </summary>
    public IReadOnlyList<Option<Gender?>> GenderFilters { get; } = new[]
    {
        new Option<Gender?>(null, Resources.Strings.Filter_AllGenders),
        new Option<Gender?>(Gender.Male, Resources.Strings.Gender_Male),
        new Option<Gender?>(Gender.Female, Resources.Strings.Gender_Female),
    };

    public IReadOnlyList<Option<BibOrder>> BibOrders { get; } = Option.All<BibOrder>();

    /// <summary>
    /// The option with value 0 means "all events". Relay events are never listed.
    /// </summary>
    public ObservableCollection<Option<long>> EventFilters { get; } = new();

    /// <summary>
    /// Events that every selected athlete may enter, used by the mass enter and unenter commands.
    /// Rebuilt on each selection change.
    /// </summary>
    [ObservableProperty]
    private IReadOnlyList<Option<long>> _eventTargets = Array.Empty<Option<long>>();

    /// <summary>
    /// The null option means "all years".
    /// </summary>
    public ObservableCollection<Option<int?>> BirthYears { get; } = new();

    [ObservableProperty]
    private int? _birthYearFilter;

    [ObservableProperty]
    private string _search = "";

    [ObservableProperty]
    private Gender? _genderFilter;

    /// <summary>
    /// Zero means no event filter. Any other value keeps only athletes with an entry in that event.
    /// </summary>
    [ObservableProperty]
    private long _eventFilter;

    [ObservableProperty]
    private TeamRowVm? _selectedTeam;

    /// <summary>
    /// The athlete whose event card is shown. A null or blank row (`Id` 0) leaves the card empty.
    /// </summary>
    [ObservableProperty]
    private AthleteRowVm? _current;

    [ObservableProperty]
    private string _summary = "";

    [ObservableProperty]
    private int _selectedCount;

    [ObservableProperty]
    private string _massTeam = "";

    [ObservableProperty]
    private Gender _massGender;

    /// <summary>
    /// `EnterCommand` and `UnenterCommand` depend on this value through `CanEnter`, hence the extra
    /// notification.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(EnterCommand), nameof(UnenterCommand))]
    private long? _massEvent;

    /// <summary>
    /// True renumbers every athlete. False renumbers only the selected athletes, falling back to
    /// all when nothing is selected.
    /// </summary>
    [ObservableProperty]
    private bool _numberAll = true;

    /// <summary>
    /// Parsed only when bibs are assigned. Digits only; see `AssignBibs`.
    /// </summary>
    [ObservableProperty]
    private string _bibStart = "1";

    [ObservableProperty]
    private BibOrder _bibOrder;

    [ObservableProperty]
    private string _newTeamName = "";

    /// <summary>
    /// The view's raw selection list. It may hold non-athlete items and the blank row, so readers
    /// filter it through `SelectedIds`.
    /// </summary>
    private IList _selected = Array.Empty<object>();

    /// <summary>
    /// `Refresh` must run before `SelectedTeam` is set so that `Teams` is populated and its first
    /// row is "All teams". Setting `SelectedTeam` then re-runs the athlete and relay refresh
    /// through `OnSelectedTeamChanged`.
    /// </summary>
    public AthletesViewModel(CompetitionSession session, IDialogService dialogs)
    {
        _session = session;
        _dialogs = dialogs;
        session.Changed += (_, _) => Refresh();
        Refresh();
        SelectedTeam = Teams.FirstOrDefault();
    }

    /// <summary>
    /// Read fresh on every access, so each refresh sees the session's latest snapshot.
    /// </summary>
    private CompetitionData Data => _session.Data;

    /// <summary>
    /// Each filter change re-runs only the athlete list, because teams, relays and the card do not
    /// depend on the filters.
    /// </summary>
    partial void OnBirthYearFilterChanged(int? value)
    {
        RefreshAthletes();
    }

    partial void OnSearchChanged(string value)
    {
        RefreshAthletes();
    }

    partial void OnGenderFilterChanged(Gender? value)
    {
        RefreshAthletes();
    }

    partial void OnEventFilterChanged(long value)
    {
        RefreshAthletes();
    }

    /// <summary>
    /// The team selection also picks whose relays are listed, and it decides whether a relay can be
    /// added.
    /// </summary>
    partial void OnSelectedTeamChanged(TeamRowVm? value)
    {
        RefreshAthletes();
        RefreshRelays();
        DeleteTeamsCommand.NotifyCanExecuteChanged();
        AddRelayCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// A different current athlete means a different card, so the card is re-synced against that
    /// athlete's gender and entries.
    /// </summary>
    partial void OnCurrentChanged(AthleteRowVm? value)
    {
        RefreshCard();
    }

    /// <summary>
    /// The event targets depend on the selected athletes' genders. `NumberSelectedText` and
    /// `NumberScopes` are computed from the selection and have no backing field, so their change
    /// has to be raised here by hand. `NumberAll` is raised as well so the scope selector re-reads
    /// its value against the new option list.
    /// </summary>
    public void SetSelection(IList selected)
    {
        _selected = selected;
        SelectedCount = SelectedIds().Count;
        RefreshEventTargets();
        OnPropertyChanged(nameof(NumberSelectedText));
        OnPropertyChanged(nameof(NumberScopes));
        OnPropertyChanged(nameof(NumberAll));
        // Each of these commands has a selection-based `CanExecute`, so each must be re-queried.
        foreach (var command in new IRelayCommand[] { SetTeamCommand, SetGenderCommand, EnterCommand, UnenterCommand, DeleteCommand })
        {
            command.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Lets the view bind a delegate to push its selection without calling a method by name.
    /// </summary>
    public Action<IList> SelectionHandler => SetSelection;

    // Выбор в списке команд считаем отдельно: там выбирают, чтобы удалить
    // или объединить команды, а не чтобы попавших в строки зачислить.
    public Action<IList> TeamSelectionHandler => SetTeamSelection;

    /// <summary>
    /// Skips the unsaved blank row (`Id` 0). Selecting only that row yields an empty list, which
    /// disables the selection commands.
    /// </summary>
    public IReadOnlyList<long> SelectedIds() => _selected.OfType<AthleteRowVm>()
        .Where(r => r.Id != 0)
        .Select(r => r.Id)
        .ToList();

    /// <summary>
    /// Used as `CanExecute` by `Delete`, `SetTeam` and `SetGender`.
    /// </summary>
    private bool HasSelection() => SelectedIds().Count > 0;
    /// <summary>
    /// Mass entry needs both a chosen event and at least one saved athlete selected.
    /// </summary>
    private bool CanEnter() => MassEvent is not null && HasSelection();

    /// <summary>
    /// Teams are rebuilt first so their rows and counts are current before the lists that filter by
    /// team. The card runs last so it sees the synced `Current` row.
    /// </summary>
    private void Refresh()
    {
        RefreshTeams();
        RefreshAthletes();
        RefreshRelays();
        RefreshEventLists();
        RefreshCard();
    }

    // Справочники фильтров зависят только от соревнования: год списка выбирают
    // из тех, что в нём есть, а событие — из всех, кроме эстафет.
    private void RefreshEventLists()
    {
        // Relay events are kept out of both the filter and the mass-entry targets, because
        // athletes enter those only through relay teams.
        var events = Data.Events.Where(e => !e.IsRelay).ToList();
        var eventChoices = new List<Option<long>>
        {
            new(0, Resources.Strings.Filter_AllEvents),
        };
        eventChoices.AddRange(events.Select(e => new Option<long>(e.Id, EventTitle(e))));
        // The list is rebuilt only when an id or a title differs, so an unchanged list keeps the
        // view's current selection untouched.
        if (!eventChoices.Select(f => f.Value).SequenceEqual(EventFilters.Select(f => f.Value))
            || !eventChoices.Select(f => f.Text).SequenceEqual(EventFilters.Select(f => f.Text)))
        {
            var keep = EventFilter;
            EventFilters.Clear();
            foreach (var option in eventChoices)
            {
                EventFilters.Add(option);
            }

            // Keeps the chosen event if it still exists, otherwise falls back to 0. For example, a
            // filter on event 7 after event 7 is deleted becomes 0, and that change re-runs
            // `RefreshAthletes`.
            EventFilter = eventChoices.Any(f => f.Value == keep) ? keep : 0;
            // Raised even when the value did not change: the generated setter raises nothing for
            // an equal value, and the cleared list may have lost the bound selection.
            OnPropertyChanged(nameof(EventFilter));
        }

        // Event targets also depend on `Data.Events`, so they are recomputed even when the
        // selection is unchanged.
        RefreshEventTargets();

        // Only athletes with a known effective birth year contribute. Years run newest first.
        var years = Data.Athletes.Select(a => a.EffectiveBirthYear).OfType<int>().Distinct()
            .OrderByDescending(y => y)
            .ToList();
        var choices = new List<Option<int?>>
        {
            new(null, Resources.Strings.Filter_AllYears),
        };
        choices.AddRange(years.Select(y => new Option<int?>(y, y.ToString(CultureInfo.InvariantCulture))));
        // Only the values are compared, because each option's text is derived from its year.
        if (!choices.Select(o => o.Value).SequenceEqual(BirthYears.Select(o => o.Value)))
        {
            var keep = BirthYearFilter;
            BirthYears.Clear();
            foreach (var option in choices)
            {
                BirthYears.Add(option);
            }

            // Keeps the chosen year only if some athlete still has it; otherwise resets to all
            // years.
            BirthYearFilter = keep is { } y && years.Contains(y) ? keep : null;
            OnPropertyChanged(nameof(BirthYearFilter));
        }
    }

    /// <summary>
    /// Mixed events are always offered. A gendered event is offered only when every selected
    /// athlete has that gender. For example, two men and one woman give two distinct genders, so
    /// only mixed events remain. An empty selection gives zero genders, which also leaves only
    /// mixed events.
    /// </summary>
    private void RefreshEventTargets()
    {
        var data = Data;
        var ids = new HashSet<long>(SelectedIds());
        var genders = data.Athletes.Where(a => ids.Contains(a.Id)).Select(a => a.Gender).Distinct().ToList();
        EventTargets = data.Events
            .Where(e => !e.IsRelay
                        && (e.Gender == Gender.Mixed || (genders.Count == 1 && genders[0] == e.Gender)))
            .Select(e => new Option<long>(e.Id, EventTitle(e)))
            .ToList();
        // A chosen mass event that is no longer offered is dropped. Its notification disables
        // `Enter` and `Unenter`.
        if (MassEvent is { } massEvent
            && EventTargets.All(o => o.Value != massEvent))
        {
            MassEvent = null;
        }

        EnterCommand.NotifyCanExecuteChanged();
        UnenterCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Builds "number. name", then the short gender text, then ", age group" when an age group is
    /// set.
    /// </summary>
    internal static string EventTitle(Event e) =>
        e.Number.ToString(CultureInfo.CurrentCulture) + ". " + e.Name
        + " " + Texts.GenderShort(e.Gender)
        + (e.AgeGroup.Length > 0 ? ", " + e.AgeGroup : "");

    private void RefreshTeams()
    {
        var data = Data;
        // Athletes with no team are counted under the `Unattached` key (-1), which is exactly that
        // pseudo-row's id.
        var counts = data.Athletes.GroupBy(a => a.TeamId ?? TeamRowVm.Unattached).ToDictionary(g => g.Key, g => g.Count());
        var items = new List<(long Id, string Name, Team? Team)>
        {
            (TeamRowVm.AllTeams, Resources.Strings.Filter_AllTeams, null),
            (TeamRowVm.Unattached, Resources.Strings.Team_Unattached, null),
        };
        // Culture-aware comparison for Russian with case ignored. The second argument `true` is
        // `ignoreCase`.
        StringComparer compare = StringComparer.Create(new CultureInfo("ru-RU"), true);
        items.AddRange(data.Teams.OrderBy(t => t.Name, compare).Select(t => (t.Id, t.Name, (Team?)t)));
        // Rows are matched to items by id. New ids get a fresh row filled by `FillRow`, and
        // existing rows are refilled in place.
        RowSync.Sync(Teams, items, i => i.Id, r => r.Id,
            i => FillRow(new TeamRowVm(this) { Id = i.Id }, i),
            (r, i) => FillRow(r, i));

        var names = data.Teams.Select(t => t.Name).OrderBy(n => n, compare).ToList();
        if (!names.SequenceEqual(TeamNames))
        {
            TeamNames.Clear();
            foreach (var name in names)
            {
                TeamNames.Add(name);
            }
        }

        TeamRowVm FillRow(TeamRowVm row, (long Id, string Name, Team? Team) i)
        {
            row.Load(() =>
            {
                row.Name = i.Name;
                row.ShortName = i.Team?.ShortName ?? "";
                row.Region = i.Team?.Region ?? "";
            });
            // The "All teams" row shows the full athlete count. Other rows look up their id in
            // `counts`, and an id with no athletes gets 0.
            row.Athletes = i.Id == TeamRowVm.AllTeams ? data.Athletes.Count : counts.TryGetValue(i.Id, out var count) ? count : 0;
            // Relays are grouped by gender in enum order, with designations sorted within each
            // group.
            row.Relays = string.Join(" · ", data.RelayTeams
                .Where(r => r.TeamId == i.Id)
                .GroupBy(r => r.Gender)
                .OrderBy(g => g.Key)
                .Select(g => Texts.GenderShort(g.Key) + ": "
                             + string.Join(", ", g.Select(r => r.Designation).OrderBy(x => x))));
            return row;
        }
    }

    /// <summary>
    /// Applies every filter in turn, then syncs the rows and updates the summary.
    /// </summary>
    private void RefreshAthletes()
    {
        var data = Data;
        var eventsById = data.Events.ToDictionary(e => e.Id);
        // A lookup returns an empty sequence for athletes with no entries, so the event filter and
        // the per-row lookups need no missing-key check.
        var entriesByAthlete = data.Entries.Where(e => e.AthleteId is not null).ToLookup(e => e.AthleteId!.Value);
        // Ids of entries that already have a performance placed in a heat. An athlete with such an
        // entry cannot change gender.
        var seeded = new HashSet<long>(data.Performances.Where(p => p.HeatId is not null).Select(p => p.EntryId));
        var search = Search.Trim();
        // With no team row selected, the list behaves as if "All teams" were chosen.
        var team = SelectedTeam?.Id ?? TeamRowVm.AllTeams;
        // For "Unattached" (-1) the second filter keeps only athletes with no team. The third
        // filter skips any id of 0 or below, so it applies only to real teams. The search matches
        // a name prefix, the exact bib ignoring case, or any part of the team name.
        var items = data.Athletes
            .Where(a => GenderFilter is not { } gender || a.Gender == gender)
            .Where(a => team != TeamRowVm.Unattached || a.TeamId is null)
            .Where(a => team <= 0 || a.TeamId == team)
            .Where(a => EventFilter == 0 || entriesByAthlete[a.Id].Any(e => e.EventId == EventFilter))
            .Where(a => BirthYearFilter is not { } year || a.EffectiveBirthYear == year)
            .Where(a => search.Length == 0
                        || a.LastName.StartsWith(search, StringComparison.CurrentCultureIgnoreCase)
                        || a.FirstName.StartsWith(search, StringComparison.CurrentCultureIgnoreCase)
                        || (Texts.Name(a)).StartsWith(search, StringComparison.CurrentCultureIgnoreCase)
                        || string.Equals(a.Bib, search, StringComparison.OrdinalIgnoreCase)
                        || (data.TeamOf(a.TeamId)?.Name.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) ?? -1) >= 0)
            .Select(a => ((long?)a.Id, a))
            .ToList();
        // Пустая строка внизу списка — заготовка для нового спортсмена: фильтр её не убирает.
        if (Athletes.FirstOrDefault(r => r.Id == 0) is not null)
        {
            // Once the blank row exists it is re-added after filtering, so it stays in the list
            // until it is saved or deleted.
            items.Add((0, null));
        }

        // The blank row is keyed by id 0. Its `FillRow` call receives a null athlete and leaves
        // the row as it is.
        RowSync.Sync(Athletes, items, i => i.Item1!.Value, r => r.Id, NewRow, (r, i) => FillRow(r, i.Item2));

        // The first count excludes the blank row. For example, "12 of 40" means 12 athletes shown
        // out of 40 in the competition.
        Summary = string.Format(CultureInfo.CurrentCulture, Resources.Strings.Athletes_Summary,
            items.Count(i => i.Item2 is not null), data.Athletes.Count);

        AthleteRowVm NewRow((long?, Athlete?) i) => FillRow(new AthleteRowVm(this), i.Item2);

        AthleteRowVm FillRow(AthleteRowVm row, Athlete? a)
        {
            if (a is null)
            {
                return row;
            }

            // Set outside `Load` because the id is not an editable cell.
            row.Id = a.Id;
            row.Load(() =>
            {
                row.Bib = a.Bib;
                row.LastName = a.LastName;
                row.FirstName = a.FirstName;
                row.MiddleName = a.MiddleName;
                row.Gender = a.Gender;
                row.Birth = Texts.BirthText(a);
                row.Team = data.TeamOf(a.TeamId)?.Name ?? "";
                row.Rank = Texts.AthleteRank(data, a.Id);
                row.License = a.License;
                row.Coach = a.Coach;
                row.City = a.City;
                row.Region = a.Region;
                row.Note = a.Note;
            });
            row.BibKey = Texts.BibKey(a.Bib);
            // Athletes with no known birth year get `int.MaxValue`, so they sort after everyone
            // else.
            row.BirthKey = a.EffectiveBirthYear ?? int.MaxValue;
            // Gender is locked once any of the athlete's entries has a performance in a heat.
            row.CanChangeGender = !entriesByAthlete[a.Id].Any(e => seeded.Contains(e.Id));
            row.Events = string.Join(", ", entriesByAthlete[a.Id]
                .Select(e => eventsById[e.EventId])
                .OrderBy(e => e.Number)
                .Select(e => e.Number.ToString(CultureInfo.CurrentCulture) + ". " + e.Name));
            return row;
        }
    }

    /// <summary>
    /// Lists the relays whose team id equals the selected team row's id, ordered by gender and then
    /// designation.
    /// </summary>
    private void RefreshRelays()
    {
        var data = Data;
        var team = SelectedTeam?.Id ?? 0;
        var items = data.RelayTeams
            .Where(r => r.TeamId == team)
            .OrderBy(r => r.Gender)
            .ThenBy(r => r.Designation)
            .ToList();
        RowSync.Sync(Relays, items, r => r.Id, r => r.Id,
            r => FillRow(new RelayRowVm(this) { Id = r.Id }, r),
            (row, r) => FillRow(row, r));

        RelayRowVm FillRow(RelayRowVm row, RelayTeam r)
        {
            row.Load(() =>
            {
                row.Designation = r.Designation;
                row.Bib = r.Bib;
                row.Gender = r.Gender;
            });
            // Names follow the order of `Data.Entries`, not event number.
            row.Events = string.Join(", ", data.Entries
                .Where(e => e.RelayTeamId == r.Id)
                .Select(e => data.Events.First(x => x.Id == e.EventId).Name));
            return row;
        }
    }

    // Карточка: одна строка — одно событие, и она есть всегда, даже если спортсмен
    // на него не зачислен.
    private void RefreshCard()
    {
        var data = Data;
        var athlete = Current?.Id is > 0 and var id
            ? data.Athletes.FirstOrDefault(a => a.Id == id)
            : null;
        if (athlete is null)
        {
            EventChoices.Clear();
            return;
        }

        // Keyed by event id, on the rule that an athlete has at most one entry per event.
        var entries = data.Entries.Where(e => e.AthleteId == athlete.Id)
            .ToDictionary(e => e.EventId);
        var seeded = new HashSet<long>(data.Performances.Where(p => p.HeatId is not null).Select(p => p.EntryId));
        // The card offers each non-relay event that is mixed or matches the athlete's gender,
        // whether or not the athlete is entered.
        var events = data.Events.Where(e => !e.IsRelay
                && (e.Gender == Gender.Mixed || e.Gender == athlete.Gender))
            .ToList();
        // A renamed event or one of another mark kind gets a new row, so its title and mask follow.
        RowSync.Sync(EventChoices, events, e => (e.Id, EventTitle(e), e.MarkKind), r => (r.EventId, r.Title, r.Kind),
            e => FillRow(new EventChoiceVm(this) { EventId = e.Id, Title = EventTitle(e), Kind = e.MarkKind }, e),
            (r, e) => FillRow(r, e));

        EventChoiceVm FillRow(EventChoiceVm row, Event e)
        {
            // With no entry, `entry` stays null, which gives an unchecked box, an empty seed mark
            // and an empty rank.
            entries.TryGetValue(e.Id, out var entry);
            row.EntryId = entry?.Id;
            row.IsSeeded = entry is not null && seeded.Contains(entry.Id);
            row.Load(() =>
            {
                row.IsEntered = entry is not null;
                row.SeedMark = Texts.Mark(entry?.SeedMark, _session.Format);
                row.Rank = entry?.SportsRank ?? "";
            });
            return row;
        }
    }


    /// <summary>
    /// Only one unsaved row is allowed. A second request just selects the existing blank row.
    /// </summary>
    [RelayCommand]
    private void AddAthlete()
    {
        var existing = Athletes.FirstOrDefault(r => r.Id == 0);
        if (existing is not null)
        {
            Current = existing;
            return;
        }

        // Запись пишется не сразу: настоящий спортсмен появляется на первом сохранении строки.
        var row = new AthleteRowVm(this);
        row.Load(() =>
        {
            row.Gender = GenderFilter ?? default;
            row.Team = (SelectedTeam is { IsRealTeam: true } t) ? t.Name : "";
        });
        Athletes.Add(row);
        Current = row;
        // Raised after the row is added and made current, so listeners can find it in `Athletes`.
        RowAdded?.Invoke(this, row);
    }

    public event EventHandler<AthleteRowVm>? RowAdded;

    /// <summary>
    /// Birth text is validated before anything else, so a bad birth value keeps its error and the
    /// save stops there. `TryParseBirth` yields both a full date and a year.
    /// </summary>
    internal void SaveRow(AthleteRowVm row)
    {
        if (!Texts.TryParseBirth(row.Birth, out var date, out var year))
        {
            row.SetError(nameof(AthleteRowVm.Birth), Resources.Strings.Error_Birth);
            return;
        }

        row.ClearError(nameof(AthleteRowVm.Birth));

        // Новая строка без фамилии и имени не сохраняется.
        if (row.Id == 0 && row.LastName.Trim().Length == 0 && row.FirstName.Trim().Length == 0)
        {
            return;
        }

        // The athlete is taken from `w.Load()` inside the write, so the values are applied to
        // current data. `FindOrCreateTeam` turns the team name into an id. `row.Id` is copied from
        // `athlete.Id` after `SaveAthlete`, so that later edits to this row take the
        // existing-athlete branch.
        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_EditAthlete, row.FullName), w =>
        {
            var athlete = row.Id == 0 ? new Athlete() : w.Load().Athletes.First(a => a.Id == row.Id);
            athlete.Bib = row.Bib.Trim();
            athlete.LastName = row.LastName.Trim();
            athlete.FirstName = row.FirstName.Trim();
            athlete.MiddleName = row.MiddleName.Trim();
            athlete.Gender = row.Gender;
            athlete.BirthDate = date;
            athlete.BirthYear = year;
            athlete.TeamId = EntryOperations.FindOrCreateTeam(w, row.Team);
            athlete.License = row.License.Trim();
            athlete.Coach = row.Coach.Trim();
            athlete.City = row.City.Trim();
            athlete.Region = row.Region.Trim();
            athlete.Note = row.Note.Trim();
            EntryOperations.SaveAthlete(w, athlete);
            row.Id = athlete.Id;
        });
    }

    /// <summary>
    /// The confirmation text mentions the number of entries that go with the athletes when there
    /// are any.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void Delete()
    {
        var ids = SelectedIds();
        var entryCount = Data.Entries.Count(e => e.AthleteId is { } id && ids.Contains(id));
        var message = entryCount == 0
            ? string.Format(CultureInfo.CurrentCulture, Resources.Strings.Confirm_DeleteAthletes, ids.Count)
            : string.Format(CultureInfo.CurrentCulture, Resources.Strings.Confirm_DeleteAthletesWithEntries, ids.Count, entryCount);
        if (!_dialogs.Confirm(message))
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_DeleteAthletes, ids.Count), w =>
            EntryOperations.DeleteAthletes(w, ids));
        // Несохранённые строки убираются сразу, не дожидаясь перечитывания.
        foreach (var row in _selected.OfType<AthleteRowVm>().Where(r => r.Id == 0).ToList())
        {
            Athletes.Remove(row);
        }
    }

    public string NumberSelectedText => string.Format(CultureInfo.CurrentCulture,
        Resources.Strings.Athletes_NumberSelected, SelectedIds().Count);

    /// <summary>
    /// Rebuilt on every read so the "selected" option always carries the current count;
    /// `SetSelection` raises its change.
    /// </summary>
    public IReadOnlyList<Option<bool>> NumberScopes => new[]
    {
        new Option<bool>(true, Resources.Strings.Athletes_NumberAll),
        new Option<bool>(false, NumberSelectedText),
    };

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void SetTeam()
    {
        var ids = SelectedIds();
        // The team is found or created inside the same batch as the athlete updates. `Describe`
        // names each athlete by id.
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_SetTeam, ids.Count), w =>
        {
            var team = EntryOperations.FindOrCreateTeam(w, MassTeam);
            return EntryOperations.UpdateAthletes(w, ids, a => a.TeamId = team);
        }, Describe);
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void SetGender()
    {
        var ids = SelectedIds();
        // The gender is read once, before the batch runs, and the lambda uses that value.
        var gender = MassGender;
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_SetGender, ids.Count), w =>
            EntryOperations.UpdateAthletes(w, ids, a => a.Gender = gender), Describe);
    }

    [RelayCommand(CanExecute = nameof(CanEnter))]
    private void Enter()
    {
        // Repeats the `CanEnter` check for the case where the command runs without a chosen event.
        if (MassEvent is not { } ev)
        {
            return;
        }

        var ids = SelectedIds();
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Enter, EventName(ev)),
            w => EntryOperations.Enter(w, ev, ids), Describe);
    }

    [RelayCommand(CanExecute = nameof(CanEnter))]
    private void Unenter()
    {
        if (MassEvent is not { } ev)
        {
            return;
        }

        var ids = SelectedIds();
        // Entry ids are gathered from current data before the batch. Selected athletes not entered
        // in the event have no entry and are simply left out.
        var entries = Data.Entries.Where(e => e.EventId == ev && e.AthleteId is { } id && ids.Contains(id))
            .Select(e => e.Id).ToList();
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Unenter, EventName(ev)),
            w => EntryOperations.Unenter(w, entries), DescribeEntry);
    }

    [RelayCommand]
    private void AssignBibs()
    {
        // `NumberStyles.None` accepts digits only, after `Trim`. For example, " 101 " parses as
        // 101, while "+5" and "1 000" fail and report an error.
        if (!int.TryParse(BibStart.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var start))
        {
            _session.ReportError(Resources.Strings.Error_BibStart);
            return;
        }

        var selected = SelectedIds();
        // A null scope means every athlete. It is also null when `NumberAll` is off but nothing is
        // selected.
        var scope = NumberAll || selected.Count == 0 ? null : selected;
        var count = scope?.Count ?? Data.Athletes.Count;
        // Confirmation is asked only when some athlete in scope already has a bib, since
        // renumbering would overwrite it.
        if (Data.Athletes.Any(a => a.Bib.Length > 0 && (scope is null || scope.Contains(a.Id)))
            && !_dialogs.Confirm(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Confirm_Renumber, count)))
        {
            return;
        }

        var order = BibOrder;
        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Bibs, count),
            w => EntryOperations.AssignBibs(w, scope, order, start));
    }

    /// <summary>
    /// Returns an empty title when the event id is not found.
    /// </summary>
    private string EventName(long id)
    {
        var e = Data.Events.FirstOrDefault(e => e.Id == id);
        return e is null ? "" : EventTitle(e);
    }

    /// <summary>
    /// Maps an athlete id to its display name for batch reports, or an empty string if the athlete
    /// is gone.
    /// </summary>
    private string Describe(long athleteId)
    {
        var athlete = Data.Athletes.FirstOrDefault(a => a.Id == athleteId);
        return athlete is null ? "" : Texts.Name(athlete);
    }

    /// <summary>
    /// Maps an entry id to its participant text, or an empty string if the entry is gone.
    /// </summary>
    private string DescribeEntry(long entryId)
    {
        var entry = Data.Entries.FirstOrDefault(e => e.Id == entryId);
        return entry is null ? "" : Texts.Participant(Data, entry);
    }

    /// <summary>Отмеченный флажок подаёт заявку, снятый — снимает её.</summary>
    internal void ToggleEntry(EventChoiceVm choice)
    {
        // Toggles on the card do nothing until the current athlete is saved.
        if (Current is not { Id: > 0 } athlete)
        {
            return;
        }

        // `First` expects the card's event to still exist in `Data`.
        var ev = Data.Events.First(e => e.Id == choice.EventId);
        if (choice.IsEntered)
        {
            _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Enter, EventTitle(ev)),
                w => EntryOperations.Enter(w, ev.Id, new[] { athlete.Id }), Describe);
        }
        else if (choice.EntryId is { } entry)
        {
            _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Unenter, EventTitle(ev)),
                w => EntryOperations.Unenter(w, new[] { entry }), DescribeEntry);
        }
    }

    internal void SaveSeedMark(EventChoiceVm choice)
    {
        // Empty or whitespace text is accepted as a null mark. Unparseable text gets the hint for
        // the event's mark kind as its error.
        if (!TryParseMark(choice.SeedMark, choice.Kind, out var mark))
        {
            choice.SetError(nameof(EventChoiceVm.SeedMark), Texts.MarkHint(choice.Kind));
            return;
        }

        choice.ClearError(nameof(EventChoiceVm.SeedMark));
        if (Current is not { Id: > 0 } athlete)
        {
            return;
        }

        var eventId = choice.EventId;
        _session.Run(Resources.Strings.Action_SeedMark, w =>
        {
            // Looks up the entry inside the write. With no entry and a null mark, nothing needs to
            // be written.
            var entry = w.Load().Entries
                .FirstOrDefault(e => e.EventId == eventId && e.AthleteId == athlete.Id);
            if (entry is null)
            {
                if (mark is null)
                {
                    return;
                }

                var enter = EntryOperations.Enter(w, eventId, new[] { athlete.Id });
                if (enter.Skipped.Count > 0)
                {
                    // If the athlete was skipped, the reason is thrown, which stops the write
                    // before a seed mark could land on a missing entry.
                    throw new Core.Rules.RuleException(enter.Skipped[0].Reason);
                }
                // The entry is re-read after `Enter` to get the newly created entry object.
                entry = w.Load().Entries.First(e => e.EventId == eventId && e.AthleteId == athlete.Id);
            }

            entry.SeedMark = mark;
            w.UpdateEntry(entry);
        });
    }

    /// <summary>Записывает разряд в заявку. Незачисленного спортсмена сначала зачисляют,
    /// как и с заявочной отметкой.</summary>
    internal void SaveEntryRank(EventChoiceVm choice)
    {
        if (Current is not { Id: > 0 } athlete)
        {
            return;
        }

        var eventId = choice.EventId;
        // Normalised before the write, so the emptiness check and the stored value use the same
        // text.
        var rank = SportsRanks.Normalize(choice.Rank);
        _session.Run(Resources.Strings.Action_EntryRank, w =>
        {
            var entry = w.Load().Entries
                .FirstOrDefault(e => e.EventId == eventId && e.AthleteId == athlete.Id);
            if (entry is null)
            {
                if (rank.Length == 0)
                {
                    return;
                }

                var enter = EntryOperations.Enter(w, eventId, new[] { athlete.Id });
                if (enter.Skipped.Count > 0)
                {
                    throw new Core.Rules.RuleException(enter.Skipped[0].Reason);
                }
                entry = w.Load().Entries.First(e => e.EventId == eventId && e.AthleteId == athlete.Id);
            }

            entry.SportsRank = rank;
            w.UpdateEntry(entry);
        });
    }

    /// <summary>
    /// Separates clearing from bad input. For example, "  " returns true with a null mark, and text
    /// that `MarkFormat` rejects returns false.
    /// </summary>
    internal static bool TryParseMark(string text, MarkKind kind, out Mark? mark)
    {
        mark = null;
        if (text.Trim().Length == 0)
        {
            return true;
        }

        if (!MarkFormat.TryParse(text, kind, out var value))
        {
            return false;
        }

        mark = value;
        return true;
    }

    internal void SaveTeam(TeamRowVm row)
    {
        // The pseudo-team rows are never written.
        if (!row.IsRealTeam)
        {
            return;
        }

        // A blank name is rejected and the cell is marked with an error. The other fields are not
        // saved either.
        if (row.Name.Trim().Length == 0)
        {
            row.SetError(nameof(TeamRowVm.Name), Resources.Strings.Error_TeamName);
            return;
        }

        row.ClearError(nameof(TeamRowVm.Name));
        // Writes a new `Team` with this id carrying the trimmed name, short name and region.
        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_EditTeam, row.Name.Trim()),
            w => w.UpdateTeam(new Team
            {
                Id = row.Id,
                Name = row.Name.Trim(),
                ShortName = row.ShortName.Trim(),
                Region = row.Region.Trim(),
            }));
    }

    [RelayCommand]
    private void AddTeam()
    {
        var name = NewTeamName.Trim();
        if (name.Length == 0)
        {
            return;
        }

        // The name is cleared and the team selected only when `Run` returns true.
        // `FindOrCreateTeam` reuses a team that already has this name.
        if (_session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_AddTeam, name),
            w => EntryOperations.FindOrCreateTeam(w, name)))
        {
            NewTeamName = "";
            // Selects the row whose `Name` equals the trimmed name exactly, or null if there is
            // none.
            SelectedTeam = Teams.FirstOrDefault(t => t.Name == name);
        }
    }

    /// <summary>
    /// Holds only real teams, because `SetTeamSelection` drops the pseudo-team rows.
    /// </summary>
    private IReadOnlyList<TeamRowVm> _selectedTeams = Array.Empty<TeamRowVm>();

    public void SetTeamSelection(IList selected)
    {
        _selectedTeams = selected.OfType<TeamRowVm>().Where(t => t.IsRealTeam).ToList();
        DeleteTeamsCommand.NotifyCanExecuteChanged();
        MergeTeamsCommand.NotifyCanExecuteChanged();
    }

    private bool CanDeleteTeams() => _selectedTeams.Count > 0;

    [RelayCommand(CanExecute = nameof(CanDeleteTeams))]
    private void DeleteTeams()
    {
        var ids = _selectedTeams.Select(t => t.Id).ToList();
        // Counts the athletes currently on the chosen teams, for the confirmation message only.
        var count = Data.Athletes.Count(a => a.TeamId is { } id && ids.Contains(id));
        if (!_dialogs.Confirm(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Confirm_DeleteTeams, ids.Count, count)))
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_DeleteTeams, ids.Count),
            w =>
            {
                foreach (var id in ids)
                {
                    w.DeleteTeam(id);
                }
            });
    }

    /// <summary>
    /// Merging needs at least two real teams.
    /// </summary>
    private bool CanMergeTeams() => _selectedTeams.Count > 1;

    [RelayCommand(CanExecute = nameof(CanMergeTeams))]
    private void MergeTeams()
    {
        // The first selected team is the target. The id list still includes the target's own id.
        var target = _selectedTeams[0];
        var ids = _selectedTeams.Select(t => t.Id).ToList();
        if (!_dialogs.Confirm(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Confirm_MergeTeams, ids.Count, target.Name)))
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_MergeTeams, target.Name),
            w => EntryOperations.MergeTeams(w, target.Id, ids));
    }

    /// <summary>Переносит спортсменов в другую команду.</summary>
    public void MoveToTeam(TeamRowVm team, IReadOnlyList<long> athleteIds)
    {
        // Dropping athletes on "All teams" does nothing. Dropping them on "Unattached" clears
        // their team.
        if (team.Id == TeamRowVm.AllTeams || athleteIds.Count == 0)
        {
            return;
        }

        long? teamId = team.IsRealTeam ? team.Id : null;
        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_SetTeam, athleteIds.Count),
            w => EntryOperations.UpdateAthletes(w, athleteIds, a => a.TeamId = teamId), Describe);
    }

    /// <summary>
    /// Relays belong to a real team, so the pseudo-team rows cannot add one.
    /// </summary>
    private bool CanAddRelay() => SelectedTeam is { IsRealTeam: true };

    [RelayCommand(CanExecute = nameof(CanAddRelay))]
    private void AddRelay(Gender gender)
    {
        // Repeats the check because the command can run with no real team selected.
        if (SelectedTeam is not { IsRealTeam: true } team)
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_AddRelay, team.Name),
            w => EntryOperations.CreateRelayTeam(w, team.Id, gender));
    }

    internal void SaveRelay(RelayRowVm row)
    {
        // The row does not carry the team id, so it is taken from the stored relay to keep the
        // relay on its team.
        var relay = Data.RelayTeams.First(r => r.Id == row.Id);
        _session.Run(Resources.Strings.Action_EditRelay, w => w.UpdateRelayTeam(new RelayTeam
        {
            Id = row.Id,
            TeamId = relay.TeamId,
            Designation = row.Designation.Trim(),
            Bib = row.Bib.Trim(),
            Gender = row.Gender,
        }));
    }

    [RelayCommand]
    private void DeleteRelay(RelayRowVm? row)
    {
        // A null command parameter means no relay row was chosen.
        if (row is null)
        {
            return;
        }

        _session.Run(Resources.Strings.Action_DeleteRelay, w => w.DeleteRelayTeam(row.Id));
    }

    /// <summary>Показывает спортсмена в списке, сбрасывая фильтры, если он ими скрыт.</summary>
    public void Focus(long athleteId)
    {
        // The filters are reset only when the athlete is hidden. Each reset runs `RefreshAthletes`
        // through its change handler, so the lookup below sees the unfiltered list.
        if (Athletes.All(r => r.Id != athleteId))
        {
            Search = "";
            GenderFilter = null;
            EventFilter = 0;
            BirthYearFilter = null;
            SelectedTeam = Teams.FirstOrDefault(t => t.Id == TeamRowVm.AllTeams);
        }

        // An id that is still not found, such as a deleted athlete, leaves `Current` unchanged.
        if (Athletes.FirstOrDefault(r => r.Id == athleteId) is { } row)
        {
            Current = row;
            RowFocusRequested?.Invoke(this, row);
        }
    }

    public event EventHandler<AthleteRowVm>? RowFocusRequested;

    /// <summary>
    /// Unlike `Enter`, the event comes from the command parameter, and the check on an empty
    /// selection is done here rather than through `CanExecute`.
    /// </summary>
    [RelayCommand]
    private void EnterTo(long eventId)
    {
        var ids = SelectedIds();
        if (ids.Count == 0)
        {
            return;
        }

        _session.RunBatch(string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Enter, EventName(eventId)),
            w => EntryOperations.Enter(w, eventId, ids), Describe);
    }
}
