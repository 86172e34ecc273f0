/*
 * Mirrors one round's seeding from the session data and sends every change back through the
 * session. Show picks the round, and Refresh rebuilds the unseeded list and the heat cards from
 * the data. RowSync.Sync matches rows by id so existing row objects are kept and updated in place.
 * The commands and the public Place, Unseed, PlaceInFreeLanes and Shift methods never edit rows
 * directly; each passes a described action to _session.Run. CanEdit, taken from
 * CompetitionRules.CanSeed during Refresh, gates all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

// The seeding of one round: the unseeded entries and one card per heat with its lanes.
// The heat count is the only input; "Seed" fills the heats from it.
public sealed partial class SeedingViewModel : ObservableObject
{
    private readonly CompetitionSession _session;
    private readonly INavigator _navigator;
    /// <summary>
    /// The round being shown; Refresh replaces it with the instance that has the same id in the
    /// current data.
    /// </summary>
    private Round? _round;

    public SeedingViewModel(CompetitionSession session, INavigator? navigator = null)
    {
        _session = session;
        // Falling back to NoNavigation.Instance keeps _navigator non-null, so ShowAthlete can call
        // it without a check.
        _navigator = navigator ?? NoNavigation.Instance;
    }

    private CompetitionData Data => _session.Data;

    public ObservableCollection<SeedPersonVm> Unseeded { get; } = [];

    public ObservableCollection<HeatVm> Heats { get; } = [];

    [ObservableProperty]
    private bool _hasRound;

    [ObservableProperty]
    private bool _canEdit;

    [ObservableProperty]
    private string _summary = "";

    [ObservableProperty]
    private string _heatCount = "";

    [ObservableProperty]
    private string _hint = "";

    public void Show(Round round)
    {
        // The previous id is kept so the heat-count box is reset only when a different round is
        // shown; showing the same round again keeps what the user typed.
        var previous = _round?.Id;
        _round = round;
        HasRound = round is not null;
        if (previous != round?.Id)
        {
            HeatCount = round?.Seeding.HeatCount?.ToString(CultureInfo.CurrentCulture) ?? "";
        }

        Refresh();
    }

    private void Refresh()
    {
        // A round that has vanished from Data.Rounds empties both lists and the summary, as if no
        // round were shown.
        if (_round is null || Data.Rounds.All(r => r.Id != _round.Id))
        {
            Unseeded.Clear();
            Heats.Clear();
            Summary = "";
            return;
        }

        // The round is fetched again by id so the lane assignment and lane count below come from
        // the current data, not from the instance passed to Show.
        _round = Data.Rounds.First(r => r.Id == _round.Id);
        var performances = Data.PerformancesOf(_round).ToList();
        // A null result from CanSeed means seeding may change; any other result locks the view and
        // sets the Seeding_Locked hint.
        CanEdit = CompetitionRules.CanSeed(performances) is null;
        // Keyed by entry id; ToDictionary needs every entry id to be unique.
        var entries = Data.Entries.ToDictionary(e => e.Id);
        var format = _session.Format;
        // Holds the person rows built during this refresh, so each entry's row is built at most
        // once.
        var people = new Dictionary<long, SeedPersonVm>();
        var seeded = performances.Where(p => p.Lane is not null).Select(p => p.EntryId).ToHashSet();
        // A participant is unseeded when no performance gives it a lane; ids without an entry are
        // dropped, so entries[entryId] in Person cannot miss.
        var unseeded = RoundQueries.Participants(Data, _round).Where(id => !seeded.Contains(id) && entries.ContainsKey(id)).ToList();
        // Rows are matched by entry id: new ids get the freshly built row, and rows that remain
        // get the new values copied into them.
        RowSync.Sync(
            Unseeded,
            unseeded.Select(Person).ToList(),
            p => p.EntryId,
            p => p.EntryId,
            p => p,
            Copy);

        var standard = _round.Seeding.LaneAssignment == LaneAssignment.Standard;
        var heats = Data.HeatsOf(_round).ToList();
        RowSync.Sync(
            Heats,
            heats,
            h => h.Id,
            h => h.HeatId,
            h => Render(new HeatVm { HeatId = h.Id }, h),
            (vm, h) => Render(vm, h));
        // The seeded count covers every entry holding a lane in any heat of the round.
        Summary = string.Format(
            CultureInfo.CurrentCulture,
            Resources.Strings.Seeding_Summary,
            seeded.Count,
            unseeded.Count,
            heats.Count);
        Hint = CanEdit ? "" : Resources.Strings.Seeding_Locked;
        // Editable reads _round and CanEdit, which have just changed, so the commands must
        // re-query it.
        foreach (var command in new IRelayCommand[] { SeedCommand, ClearCommand, AddHeatCommand })
        {
            command.NotifyCanExecuteChanged();
        }

        return;

        // Only display fields and sort keys are copied; EntryId is the match key and stays, and
        // AthleteId is not copied.
        static void Copy(SeedPersonVm target, SeedPersonVm source)
        {
            target.BibKey = source.BibKey;
            target.SeedKey = source.SeedKey;
            target.Bib = source.Bib;
            target.Name = source.Name;
            target.Team = source.Team;
            target.SeedMark = source.SeedMark;
        }

        SeedPersonVm Person(long entryId)
        {
            if (people.TryGetValue(entryId, out var known))
            {
                return known;
            }

            var entry = entries[entryId];
            return people[entryId] = new SeedPersonVm
            {
                EntryId = entryId,
                AthleteId = entry.AthleteId,
                Bib = Texts.Bib(Data, entry),
                BibKey = Texts.BibKey(Texts.Bib(Data, entry)),
                Name = Texts.Participant(Data, entry),
                Team = Texts.TeamOf(Data, entry),
                SeedMark = Texts.Mark(entry.SeedMark, format),
                SeedKey = Texts.MarkKey(entry.SeedMark)
            };
        }

        HeatVm Render(HeatVm vm, Heat heat)
        {
            vm.Number = heat.Number;
            // Keyed by lane, so each lane may hold at most one performance in a heat, or
            // ToDictionary throws.
            var laned = performances.Where(p => p.Lane is { } lane && p.HeatId == heat.Id)
                .ToDictionary(p => p.Lane!.Value, p => p.EntryId);
            // Standard assignment shows at least the round's lane count; otherwise one empty lane
            // follows the highest occupied one. Example: lanes 1, 2 and 4 taken with 8 configured
            // lanes gives 8 slots standard and 5 otherwise; an empty heat gives 1 slot otherwise.
            var lanes = standard ? Math.Max(_round.Seeding.Lanes, laned.Keys.DefaultIfEmpty(0).Max()) : laned.Keys.DefaultIfEmpty(0).Max() + 1;
            vm.Title = string.Format(CultureInfo.CurrentCulture, Resources.Strings.Seeding_HeatTitle, heat.Number, laned.Count);
            // Slots are matched by lane number alone and need no update; their occupants are set
            // in the loop below.
            RowSync.Sync(
                vm.Slots,
                Enumerable.Range(1, lanes).ToList(),
                l => l,
                s => s.Lane,
                lane => new LaneSlotVm { HeatId = heat.Id, Lane = lane },
                (_, _) => { });
            foreach (var slot in vm.Slots)
            {
                SeedPersonVm? person = laned.TryGetValue(slot.Lane, out var entryId) ? Person(entryId) : null;
                // The same entry staying in a lane keeps its row object and only takes new values;
                // otherwise the slot gets the new row, or null when the lane is empty.
                if (person is not null && slot.Person?.EntryId == person.EntryId)
                {
                    Copy(slot.Person, person);
                }
                else
                {
                    slot.Person = person;
                }
            }

            return vm;
        }
    }

    // — commands —

    private bool Editable() => _round is not null && CanEdit;

    [RelayCommand(CanExecute = nameof(Editable))]
    private void Seed()
    {
        if (_round is not { } round)
        {
            return;
        }

        // An empty box leaves the heat count unset (null); any text must be a positive integer.
        int? heats = null;
        if (HeatCount.Trim().Length > 0)
        {
            // NumberStyles.None with invariant culture accepts digits only, after trimming: " 3 "
            // gives 3, while "+3", "0" or "1,000" report Error_HeatCount.
            if (!int.TryParse(HeatCount.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var value) || value < 1)
            {
                _session.ReportError(Resources.Strings.Error_HeatCount);
                return;
            }

            heats = value;
        }

        var random = _session.RandomFactory();
        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Seed, Title(round)),
            w =>
            {
                var current = w.Load().Rounds.First(r => r.Id == round.Id);
                // The heat count is written only when it differs from the stored value, so an
                // unchanged count adds no round update.
                if (current is not null && current.Seeding.HeatCount != heats)
                {
                    EventOperations.UpdateRounds(
                        w,
                        [round.Id],
                        r => r.Seeding = r.Seeding with { HeatCount = heats });
                }

                // Seeding runs after the heat-count update, inside the same Run callback.
                SeedingOperations.Seed(w, round.Id, random);
            });
    }

    [RelayCommand(CanExecute = nameof(Editable))]
    private void Clear()
    {
        if (_round is not { } round)
        {
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_ClearSeeding, Title(round)),
            w => SeedingOperations.ClearSeeding(w, round.Id));
    }

    [RelayCommand(CanExecute = nameof(Editable))]
    private void AddHeat()
    {
        if (_round is not { } round)
        {
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_AddHeat, Title(round)),
            w => SeedingOperations.AddHeat(w, round.Id));
    }

    [RelayCommand]
    private void DeleteHeat(HeatVm? heat)
    {
        // This command has no CanExecute, so the lock is checked here; a null heat is ignored.
        if (heat is null || !CanEdit)
        {
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_DeleteHeat, heat.Number),
            w => SeedingOperations.DeleteHeat(w, heat.HeatId));
    }

    [RelayCommand]
    private void UnseedSlot(LaneSlotVm? slot)
    {
        // An empty slot does nothing; Unseed applies the lock and round checks.
        if (slot?.Person is { } person)
        {
            Unseed([person.EntryId]);
        }
    }

    [RelayCommand]
    private void ShowAthlete(object? item)
    {
        // The athlete behind a row of the unseeded column or a lane of a heat.
        if (((item as LaneSlotVm)?.Person ?? item as SeedPersonVm)?.AthleteId is { } id)
        {
            _navigator.ShowAthlete(id);
        }
    }

    /// <summary>
    /// Event and round names joined by a dash, used in every action description.
    /// </summary>
    private string Title(Round round) => Data.EventOf(round).Name + " — " + round.Name;

    public void Place(IReadOnlyList<long> entryIds, long heatId, int lane)
    {
        // No round, an empty list or locked seeding ends the call without reporting an error.
        if (_round is not { } round || entryIds.Count == 0 || !CanEdit)
        {
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_MoveInSeeding, Title(round)),
            w => SeedingOperations.Place(w, round.Id, entryIds, heatId, lane));
    }

    public void Unseed(IReadOnlyList<long> entryIds)
    {
        if (_round is not { } round || entryIds.Count == 0 || !CanEdit)
        {
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_Unseed, Title(round)),
            w => SeedingOperations.Unseed(w, round.Id, entryIds));
    }

    // The athletes go into the heats' free lanes, one by one, in heat order.
    public void PlaceInFreeLanes(IReadOnlyList<long> entryIds)
    {
        if (_round is not { } round || !CanEdit || entryIds.Count == 0)
        {
            return;
        }

        // Free slots are taken as the last Refresh built them, heat by heat and lane by lane
        // within each heat.
        var free = Heats.SelectMany(h => h.Slots.Where(s => s.IsEmpty)).ToList();
        if (free.Count == 0)
        {
            _session.ReportError(Resources.Strings.Seeding_NoFreeLanes);
            return;
        }

        _session.Run(
            string.Format(CultureInfo.CurrentCulture, Resources.Strings.Action_MoveInSeeding, Title(round)),
            w =>
            {
                // Only as many athletes as there are free slots are placed: 5 ids and 3 free slots
                // place the first 3 and leave the other 2 unseeded.
                for (var i = 0; i < entryIds.Count && i < free.Count; i++)
                {
                    SeedingOperations.Place(w, round.Id, [entryIds[i]], free[i].HeatId, free[i].Lane);
                }
            });
    }

    // Moves a lane's athlete by the given number of lanes and heats; returns the slot
    // now showing the athlete, if any.
    public LaneSlotVm? Shift(LaneSlotVm slot, int laneDelta, int heatDelta)
    {
        if (slot.Person is not { } person || !CanEdit)
        {
            return null;
        }

        // The slot's heat must still be in Heats, or First throws; heatDelta moves by position in
        // the displayed order.
        var heatIndex = Heats.IndexOf(Heats.First(h => h.HeatId == slot.HeatId)) + heatDelta;
        if (heatIndex < 0 || heatIndex >= Heats.Count)
        {
            return null;
        }

        var heat = Heats[heatIndex];
        var lane = slot.Lane + laneDelta;
        // Only standard assignment caps the lane at the target heat's slot count: with 8 slots,
        // lane 9 is refused, while other assignments accept it.
        if (lane < 1 || (lane > heat.Slots.Count && _round?.Seeding.LaneAssignment == LaneAssignment.Standard))
        {
            return null;
        }

        Place([person.EntryId], heat.HeatId, lane);
        // Heats is searched again by heat id, and the slot showing the target lane is returned, or
        // null when no such heat or slot is shown.
        var placed = Heats.FirstOrDefault(h => h.HeatId == heat.HeatId);
        return placed?.Slots.FirstOrDefault(s => s.Lane == lane);
    }
}
