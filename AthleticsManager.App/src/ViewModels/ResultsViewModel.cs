/*
 * Edits the results of one round at a time. Show picks the round and Refresh rebuilds the whole
 * view from the session's data: the result kind, mark kind, wind flag, heat filter, standings,
 * attempt or height columns, rows, advancement choices and the inline entry surface. Each Save
 * method parses a cell's text, leaves an error on the row or cell when it does not parse, and
 * otherwise sends one named, undoable step through the session. Heights added before anyone has
 * attempted them live only in a per-round dictionary here until the store holds attempts at them.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// The working editor for one round's results. Everything edits the one open
/// store through <see cref="CompetitionSession.Run"/>, so every change — a mark, a
/// place, a status, a height, a wind reading — is one undoable step. Nothing is
/// committed until it is valid: an invalid entry stays in its cell with an error
/// until it parses.
/// </summary>
public sealed partial class ResultsViewModel : ObservableObject
{
    private readonly CompetitionSession _session;
    private readonly ProgramViewModel _program;

    /// <summary>
    /// Only a key into the data: Refresh looks the round up again by its id and replaces this
    /// reference with the current object.
    /// </summary>
    private Round? _round;
    [ObservableProperty] private bool _hasRound;
    [ObservableProperty] private ResultKind _kind;
    [ObservableProperty] private MarkKind _markKind;
    [ObservableProperty] private int _attemptCount;
    [ObservableProperty] private bool _isCombined;
    [ObservableProperty] private bool _hasWind;
    [ObservableProperty] private long? _selectedHeat;
    [ObservableProperty] private string _heatWind = "";
    [ObservableProperty] private string _heatWindError = "";
    [ObservableProperty] private bool _hasNextRound;
    [ObservableProperty] private bool _canEditAdvancement;
    [ObservableProperty] private string _advancementInfo = "";
    [ObservableProperty] private string _tieInfo = "";
    [ObservableProperty] private Option<AdvancementRule>? _selectedFormula;
    /// <summary>
    /// True while RefreshAdvancement rebuilds the formula list, so that clearing and reselecting it
    /// does not write an advancement change to the store.
    /// </summary>
    private bool _suppressFormula;
    /// <summary>
    /// The grid's current selection, read by SetStatus; it starts empty, so SetStatus does nothing
    /// until the view supplies a selection.
    /// </summary>
    private IList _selected = Array.Empty<object>();
    /// <summary>
    /// Heights per round id that have a column but no attempts yet; Refresh drops each one once the
    /// store itself reports that height.
    /// </summary>
    private readonly Dictionary<long, SortedSet<long>> _extraHeights = new();

    public ResultsViewModel(CompetitionSession session, ProgramViewModel program)
    {
        _session = session;
        _program = program;
        Entry = new FieldEntryViewModel(session);
        // Heights added from the entry surface become empty columns here, not store changes.
        Entry.HeightAdded += (_, h) => AddHeightValue(h);
    }

    private CompetitionData Data => _session.Data;
    private MarkFormatOptions Format => _session.Format;

    /// <summary>Everything the inline result-entry surface needs, for the open round.</summary>
    public FieldEntryViewModel Entry { get; }

    public ObservableCollection<ResultRowVm> Rows { get; } = new();
    public ObservableCollection<Option<long?>> HeatOptions { get; } = new();
    public ObservableCollection<long> Heights { get; } = new();
    public ObservableCollection<Option<AdvancementRule>> Formulas { get; } = new();

    /// <summary>Which input the mark and attempt cells show on.</summary>
    public MaskKind MarkMask => MarkKind switch
    {
        MarkKind.Time => MaskKind.Time,
        MarkKind.Points => MaskKind.Points,
        _ => MaskKind.Metres,
    };

    /// <summary>Raised when the attempt columns changed shape and the grid needs them rebuilt.</summary>
    public event EventHandler? ColumnsChanged;

    /// <summary>
    /// MarkMask is derived from MarkKind, so bindings to it are told about the change as well.
    /// </summary>
    partial void OnMarkKindChanged(MarkKind value) => OnPropertyChanged(nameof(MarkMask));

    /// <summary>
    /// Changing the heat filter reloads the rows, the wind box and the entry surface.
    /// </summary>
    partial void OnSelectedHeatChanged(long? value) => Refresh();

    partial void OnSelectedFormulaChanged(Option<AdvancementRule>? value)
    {
        // Ignores a cleared selection, a view with no round, and the programmatic selection made
        // inside RefreshAdvancement.
        if (value is null || _round is not { } round || _suppressFormula)
        {
            return;
        }

        var rule = value.Value;
        // Reselecting the rule the round already has would otherwise record an empty undo step.
        if (round.Advancement == rule)
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Advancement, rule.ByPlace, rule.ByMark),
            w => EventOperations.UpdateRounds(w, new[] { round.Id }, r => r.Advancement = rule));
    }

    public void Show(Round? round)
    {
        // Heat ids belong to one round, so a different round starts on all heats; the reset can
        // itself trigger a Refresh before the new round is assigned.
        if (_round?.Id != round?.Id)
        {
            SelectedHeat = null;
        }

        _round = round;
        HasRound = round is not null;
        Refresh();
    }

    private void Refresh()
    {
        var stale = _round;
        var d = Data;
        // The round may have gone from the data, for example after an undo; then the rows, heat
        // list and entry surface are emptied.
        var round = stale is null ? null : d.Rounds.FirstOrDefault(r => r.Id == stale.Id);
        if (round is null)
        {
            Rows.Clear();
            HeatOptions.Clear();
            Entry.Show(null, ResultKind.Track, false, null, Array.Empty<long>());
            return;
        }

        _round = round;
        var ev = d.EventOf(round);
        // In a combined event the round's own combined discipline decides the definition;
        // otherwise the event's discipline does.
        var definition = ev.Discipline == Discipline.Combined && round.CombinedDiscipline is { } code
            ? Disciplines.FromCombinedCode(code)
            : ev.Discipline;
        var kind = Disciplines.IsVertical(definition) ? ResultKind.Vertical
            : Disciplines.IsHorizontal(definition) ? ResultKind.Horizontal
            : ResultKind.Track;
        MarkKind = CompetitionStore.RoundMarkKind(ev, round);
        IsCombined = RoundQueries.IsCombined(ev);

        // Wind is recorded for individual sprints up to 200 m and for the
        // long jump and triple jump.
        var name = round.CombinedDiscipline;
        // For a combined round the distance is read from the leading digits of its code, so a code
        // beginning with the digits 200 gives 200, and a code with no leading digits gives 0,
        // which turns wind off.
        var distance = name is null ? ev.Distance ?? 0 : int.TryParse(new string(name.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : 0;
        // Relays never show wind, and a track distance of 0 counts as unknown.
        HasWind = (kind == ResultKind.Track && definition == Discipline.Track && !ev.IsRelay && distance is > 0 and <= 200)
                  || definition is Discipline.LongJump or Discipline.TripleJump;

        var heats = d.HeatsOf(round).ToList();
        // The first option, with a null value, stands for all heats.
        var heatItems = new List<Option<long?>> { new(null, Strings.Results_AllHeats) };
        heatItems.AddRange(heats.Select(h => new Option<long?>(h.Id, string.Format(CultureInfo.CurrentCulture, Strings.Results_Heat, h.Number))));
        // The all-heats option has the null value and is keyed as 0.
        RowSync.Sync(HeatOptions, heatItems, o => o.Value ?? 0, o => o.Value ?? 0, o => o,
            (_, _) => { });

        // A filtered heat that no longer exists falls back to all heats; this re-enters Refresh
        // through OnSelectedHeatChanged before this pass goes on.
        if (SelectedHeat is { } selectedHeat && heats.All(h => h.Id != selectedHeat))
        {
            SelectedHeat = null;
        }

        var windHeat = WindHeat(heats);
        var heat = heats.FirstOrDefault(h => h.Id == windHeat);
        // With several heats and all heats chosen there is no wind heat, so the box shows the text
        // for no wind.
        HeatWind = Texts.Wind(heat?.Wind, Format);
        HeatWindError = "";
        RoundStandings? standings = null;
        TieInfo = "";
        // Standings can fail on a rule violation; the rows are still shown, but with no places,
        // best marks or qualification, and TieInfo explains why.
        try
        {
            standings = RoundQueries.Standings(d, round);
        }
        catch (Core.Rules.RuleException violation)
        {
            TieInfo = Texts.Rule(violation.Violation);
        }

        var lines = standings?.Lines.ToDictionary(l => l.Performance.Id) ?? new Dictionary<long, StandingLine>();

        // The attempt and height columns follow whatever this round already holds,
        // even when that is more than the round's configured count.
        var attemptCount = Math.Max(round.Attempts,
            d.PerformancesOf(round).Select(p => p.HorizontalAttempts.Count).DefaultIfEmpty(0).Max());
        var heights = RoundQueries.Heights(d, round).ToList();
        if (_extraHeights.TryGetValue(round.Id, out var extra))
        {
            // ExceptWith changes the stored set itself, so the dictionary keeps only heights that
            // are still unattempted.
            extra.ExceptWith(heights);
            heights = heights.Concat(extra).OrderBy(h => h).ToList();
        }

        // Compared before Kind, AttemptCount and Heights are updated below; doing it afterwards
        // would never report a change.
        var columnsChanged = Kind != kind || AttemptCount != attemptCount
                             || !Heights.SequenceEqual(heights);
        Kind = kind;
        AttemptCount = attemptCount;
        // Heights is only replaced when it differs, so observers of the collection see no needless
        // reset.
        if (!Heights.SequenceEqual(heights))
        {
            Heights.Clear();
            foreach (var h in heights)
            {
                Heights.Add(h);
            }
        }

        var heatNumbers = heats.ToDictionary(h => h.Id, h => h.Number);
        var entries = d.EntriesOf(ev).ToDictionary(e => e.Id);
        // Performances whose entry is not in the event are left out, since FillRow looks every
        // entry up; rows sort by heat number, then lane, then id, with no heat or no lane last.
        var performances = d.PerformancesOf(round)
            .Where(p => SelectedHeat is null || p.HeatId == SelectedHeat)
            .Where(p => entries.ContainsKey(p.EntryId))
            .OrderBy(p => p.HeatId is { } hid ? heatNumbers[hid] : int.MaxValue)
            .ThenBy(p => p.Lane ?? int.MaxValue)
            .ThenBy(p => p.Id)
            .ToList();

        // Rows are filled inside their load bracket, so the editable setters do not save what was read.
        RowSync.Sync(Rows, performances, p => p.Id, r => r.PerformanceId,
            p => { var row = new ResultRowVm(this) { PerformanceId = p.Id }; row.Load(() => FillRow(row, p)); return row; },
            (r, p) => r.Load(() => FillRow(r, p)));

        // Runs after Kind has been set above, because RefreshAdvancement decides on the new kind.
        RefreshAdvancement(round, ev, heats.Count, standings);
        // The entry surface receives the merged heights, including the unattempted extras.
        Entry.Show(round, kind, HasWind, SelectedHeat, heights);
        if (columnsChanged)
        {
            // Raised last, so the grid rebuilds its columns against rows and heights that are
            // already up to date.
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        ResultRowVm FillRow(ResultRowVm row, Performance p)
        {
            // A row has no standing line when standings failed or left the performance out; its
            // place, heat place and mark keys then fall back to the highest value and sort last.
            var line = lines.TryGetValue(p.Id, out var found) ? found : null;
            var e = entries[p.EntryId];
            row.AthleteId = e.AthleteId;
            row.Heat = p.HeatId is { } hid ? heatNumbers[hid].ToString(CultureInfo.CurrentCulture) : "";
            row.HeatKey = p.HeatId is { } hk ? heatNumbers[hk] : int.MaxValue;
            row.Lane = p.Lane?.ToString(CultureInfo.CurrentCulture) ?? "";
            row.LaneKey = p.Lane ?? int.MaxValue;
            row.Bib = Texts.Bib(d, e);
            row.BibKey = Texts.BibKey(row.Bib);
            row.Name = Texts.Participant(d, e);
            row.Team = Texts.TeamOf(d, e);
            row.HeatPlace = line?.HeatPlace?.ToString(CultureInfo.CurrentCulture) ?? "";
            row.HeatPlaceKey = line?.HeatPlace ?? int.MaxValue;
            row.PlaceKey = line?.Place ?? int.MaxValue;
            row.Best = Texts.Mark(line?.Mark, Format);
            row.MarkKey = Texts.MarkKey(line?.Mark);
            row.Qualification = Texts.Qualification(line?.Qualification);
            row.Points = line?.CombinedPoints?.ToString(CultureInfo.CurrentCulture) ?? "";
            // Wind appears only beside a mark: the best horizontal attempt's wind, else the
            // performance's own.
            row.Wind = line?.Mark is null ? "" : Texts.Wind(line.Horizontal?.BestAttempt?.Wind ?? p.Wind, Format);
            row.TieFrom = line?.TieFrom;
            row.TieTo = line?.TieTo;
            row.Tie = line?.TieUnresolved == true;
            row.PlaceOverridden = p.PlaceOverride is not null || p.HeatPlaceOverride is not null;
            // One cell per attempt column, or per height column.
            var cells = kind == ResultKind.Horizontal
                ? Enumerable.Range(0, attemptCount).Select(i => i < p.HorizontalAttempts.Count ? Texts.Attempt(p.HorizontalAttempts[i], Format) : "").ToList()
                : kind == ResultKind.Vertical ? heights.Select(h => FieldOrder.AttemptsAt(p, h)).ToList() : new List<string>();
            // A new cell's index is the count before it is added, so each cell's index matches its
            // column position.
            RowSync.Fill(row.Attempts, cells, () => new AttemptCellVm(this, row) { Index = row.Attempts.Count },
                (c, t) => c.Load(() => c.Text = t), _ => false, false);
            // A status other than OK is shown in place of the mark.
            row.Mark = p.Status != ResultStatus.OK ? Texts.Status(p.Status) : Texts.Mark(p.Mark, Format);
            // Entries out of competition never show a place, even when the standings give one.
            row.Place = line?.Place is { } place && !e.OutOfCompetition ? place.ToString(CultureInfo.CurrentCulture) : "";
            row.Reaction = Texts.Reaction(p.ReactionTimeMs);
            row.StatusRule = p.StatusRule;
            return row;
        }
    }

    private void RefreshAdvancement(Round round, Event ev, int heats, RoundStandings? standings)
    {
        // The formula chosen here decides how many go through to the next round.
        var next = RoundQueries.IsCombined(ev) ? null : RoundQueries.NextRound(Data, round);
        HasNextRound = next is not null;
        // The formula can only be changed while nobody has been placed into the next round.
        CanEditAdvancement = next is not null
                             && !Data.PerformancesOf(next).Any();

        _suppressFormula = true;
        try
        {
            // The list is cleared under suppression, so a formula change is never written back to
            // the store.
            Formulas.Clear();
            SelectedFormula = null;
            if (next is null)
            {
                // For the last round only unresolved ties are worth reporting.
                AdvancementInfo = standings?.HasUnresolvedTies == true ? Strings.Results_TiesInFinal : "";
                return;
            }

            // Formula choices exist only for track rounds with heats; otherwise the list stays
            // empty but the qualified count is still shown.
            if (Kind == ResultKind.Track && heats > 0)
            {
                // With standard lane assignment the number going through is the next round's lanes
                // times its heats, with at least one heat; for example 8 lanes and 2 heats give
                // 16. Otherwise the current rule's total across this round's heats is used.
                var into = next.Seeding.LaneAssignment == LaneAssignment.Standard
                    ? next.Seeding.Lanes * Math.Max(1, next.Seeding.HeatCount ?? 1)
                    : round.Advancement.Total(heats);
                // The current rule is appended and duplicates are removed, so the current rule is
                // always listed exactly once and can be selected.
                foreach (var formula in AdvancementFormulas.Options(heats, into).Append(round.Advancement).Distinct())
                {
                    Formulas.Add(new Option<AdvancementRule>(formula,
                        string.Format(CultureInfo.CurrentCulture, Strings.Results_Formula,
                            formula.ByPlace, formula.ByMark, formula.Total(heats))));
                }

                SelectedFormula = Formulas.FirstOrDefault(f => f.Value == round.Advancement);
            }

            var qualified = standings?.QualifiedEntryIds.Count ?? 0;
            // A tie at the cutoff is reported in place of the qualified count.
            AdvancementInfo = standings?.TiedAtCutoffEntryIds.Count > 0
                ? string.Format(CultureInfo.CurrentCulture, Strings.Results_TieAtCutoff, standings.TiedAtCutoffEntryIds.Count)
                : string.Format(CultureInfo.CurrentCulture, Strings.Results_Qualified, qualified, next.Name);
        }
        finally
        {
            _suppressFormula = false;
            // Also after the early return for a round with no next round.
            SeedNextRoundCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// The name shown in undo step labels.
    /// </summary>
    private static string Who(ResultRowVm row) => row.Name;

    /// <summary>Reads a typed mark — a result, or a status word — and validates it.</summary>
    internal void SaveMark(ResultRowVm row)
    {
        var text = row.Mark.Trim();
        var id = row.PerformanceId;
        // A status word is checked before parsing a mark, so typing a status sets the status and
        // keeps the row's existing rule text.
        if (Texts.ParseStatus(text) is { } status)
        {
            row.ClearError("Mark");
            _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Status, Who(row), Texts.Status(status)),
                w => ResultOperations.SetStatus(w, new[] { id }, status, row.StatusRule));
            return;
        }

        Mark? mark = null;
        // Empty text leaves the mark null, which clears both the mark and any status.
        if (text.Length > 0)
        {
            if (!MarkFormat.TryParse(text, MarkKind, out var parsed))
            {
                // The text stays in the cell with the error, and nothing is written.
                row.SetError("Mark", Texts.MarkHint(MarkKind));
                return;
            }

            mark = parsed;
        }

        row.ClearError("Mark");
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Result, Who(row)), w =>
        {
            ResultOperations.SetMark(w, id, mark);
            // Clearing the cell also clears any status the row carried.
            if (mark is null)
            {
                ResultOperations.SetStatus(w, new[] { id }, ResultStatus.OK, "");
            }
        });
    }

    /// <summary>Reads one attempt cell — a horizontal attempt, or the attempts at one height.</summary>
    internal void SaveAttempt(ResultRowVm row, AttemptCellVm cell)
    {
        var id = row.PerformanceId;
        var text = cell.Text.Trim();
        if (Kind == ResultKind.Horizontal)
        {
            if (!Texts.TryParseAttempt(text, MarkKind, out var attempt))
            {
                cell.SetError("Text", Strings.Hint_Attempts);
                return;
            }

            cell.ClearError("Text");
            // The attempt already stored at this column, or the default when the column is beyond
            // the recorded attempts.
            var existing = Data.Performances.First(p => p.Id == id).HorizontalAttempts.ElementAtOrDefault(cell.Index);
            // A valid attempt retyped without wind keeps the wind already stored at that position,
            // so correcting a distance does not erase its wind.
            if (attempt is { Outcome: AttemptOutcome.Valid } made
                && made.Wind is null && cell.Index < Data.Performances.First(p => p.Id == id).HorizontalAttempts.Count
                && existing.Wind is { } carried)
            {
                attempt = HorizontalAttempt.Valid(made.Mark!.Value, carried);
            }

            _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Attempt, cell.Index + 1, Who(row)),
                w => ResultOperations.SetAttempt(w, id, cell.Index, attempt));
            return;
        }

        // A height column, whose heading is the cleared height itself.
        var height = new Mark(MarkKind.Height, Heights[cell.Index]);
        cell.ClearError("Text");
        if (!_session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_HeightAttempts, Texts.Mark(height, Format), Who(row)),
                w => ResultOperations.SetHeightAttempts(w, id, height, text)))
        {
            cell.SetError("Text", Strings.Hint_Heights);
        }
    }

    /// <summary>
    /// Reads a finishing position typed over the computed one. Only a place
    /// within a tie may be set, and only within that tie's range.
    /// </summary>
    internal void SavePlace(ResultRowVm row)
    {
        var text = row.Place.Trim();
        // A place may only be typed on a row that allows it, whatever the text.
        if (!row.CanEditPlace)
        {
            row.SetError("Place", Strings.Error_PlaceNotTie);
            return;
        }

        int? place = null;
        if (text.Length > 0)
        {
            // NumberStyles.None takes plain digits only, with no sign, spaces or separators, and 0
            // is rejected.
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var number) || number < 1)
            {
                row.SetError("Place", Strings.Error_Place);
                return;
            }

            // For a tie spanning places 3 to 5, only 3, 4 or 5 is accepted; an empty cell gives
            // null, which removes the override.
            if (row.TieFrom is not { } from || row.TieTo is not { } to || number < from || number > to)
            {
                row.SetError("Place", row.TieFrom is null || row.TieTo is null
                    ? Strings.Error_PlaceNotTie
                    : string.Format(CultureInfo.CurrentCulture, Strings.Error_PlaceRange, row.TieFrom, row.TieTo));
                return;
            }

            place = number;
        }

        row.ClearError("Place");
        var id = row.PerformanceId;
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Place, Who(row)), w =>
            ResultOperations.SetPlaceOverride(w, id, place, false));
    }

    internal void SaveReaction(ResultRowVm row)
    {
        // An invalid reaction time keeps its text with an error and writes nothing.
        if (!Texts.TryParseReaction(row.Reaction, out var ms))
        {
            row.SetError("Reaction", Strings.Error_Reaction);
            return;
        }

        row.ClearError("Reaction");
        var id = row.PerformanceId;
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Reaction, Who(row)), w =>
            ResultOperations.SetReaction(w, id, ms));
    }

    internal void SaveRule(ResultRowVm row)
    {
        var id = row.PerformanceId;
        var rule = row.StatusRule.Trim();
        // A non-empty rule disqualifies with that rule and an empty rule returns the row to OK,
        // but the undo label always names the disqualification status.
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Status, Who(row), Texts.Status(ResultStatus.DQ)),
            w => ResultOperations.SetStatus(w, new[] { id }, rule.Length > 0 ? ResultStatus.DQ : ResultStatus.OK, rule));
    }

    // The heat the wind box belongs to: the chosen one, or with a single heat that one, also while
    // "all heats" is chosen.
    private long? WindHeat(IReadOnlyList<Heat> heats) => SelectedHeat ?? (heats.Count == 1 ? heats[0].Id : null);

    [RelayCommand]
    private void SaveHeatWind()
    {
        // Nothing is saved when no single heat owns the wind box.
        if (_round is not { } round || WindHeat(Data.HeatsOf(round).ToList()) is not { } heatId)
        {
            return;
        }

        if (!Texts.TryParseWind(HeatWind, out var wind))
        {
            HeatWindError = Strings.Error_Wind;
            return;
        }

        HeatWindError = "";
        var heat = Data.Heats.FirstOrDefault(h => h.Id == heatId);
        // An unchanged wind adds no undo step.
        if (heat is null || heat.Wind == wind)
        {
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Wind, heat.Number),
            w => ResultOperations.SetHeatWind(w, heatId, wind));
    }

    [RelayCommand]
    private void RemoveHeight(long height)
    {
        if (_round is not { } round)
        {
            return;
        }

        var mark = new Mark(MarkKind.Height, height);
        // Counts performances across every heat of the round, whatever the filter, that have
        // attempts at this height; confirmation is only asked for when there are some.
        var attempted = Data.PerformancesOf(round).Count(p => p.VerticalAttempts.Any(h => h.Mark.Value == height));
        if (attempted > 0 && !_program.Dialogs.Confirm(
                string.Format(CultureInfo.CurrentCulture, Strings.Confirm_RemoveHeight, Texts.Mark(mark, Format), attempted)))
        {
            return;
        }

        if (_extraHeights.TryGetValue(round.Id, out var extra))
        {
            extra.Remove(height);
        }

        // An unattempted height only existed in the extras, so redrawing is enough and nothing is
        // written to the store.
        if (attempted == 0)
        {
            Refresh();
            return;
        }

        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_RemoveHeight, Texts.Mark(mark, Format)),
            w => ResultOperations.RemoveHeight(w, round.Id, mark));
    }

    /// <summary>
    /// Adds a height column to the open round before anyone has attempted it.
    /// </summary>
    internal void AddHeightValue(long height)
    {
        if (_round is not { } round)
        {
            return;
        }

        if (!_extraHeights.TryGetValue(round.Id, out var extra))
        {
            // SortedSet keeps the heights ordered and ignores a height added twice.
            _extraHeights[round.Id] = extra = new();
        }

        extra.Add(height);
        Refresh();
    }

    public void SetSelection(IList selected) => _selected = selected;

    /// <summary>
    /// Lets the view hand its selection in as a delegate.
    /// </summary>
    public Action<IList> SelectionHandler => SetSelection;

    [RelayCommand]
    private void SetStatus(ResultStatus status)
    {
        // Only result rows in the selection count; an empty selection writes nothing.
        var ids = _selected.OfType<ResultRowVm>().Select(r => r.PerformanceId).ToList();
        if (ids.Count == 0)
        {
            return;
        }

        // The label falls back to the OK text when the status has no text of its own, and the rule
        // is cleared.
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_StatusMany,
                Texts.Status(status).Length > 0 ? Texts.Status(status) : Strings.Status_OK, ids.Count),
            w => ResultOperations.SetStatus(w, ids, status, ""));
    }

    [RelayCommand]
    private void ShowAthlete(ResultRowVm? row)
    {
        // Rows with no athlete do nothing.
        if (row?.AthleteId is { } id)
        {
            _program.Navigator.ShowAthlete(id);
        }
    }

    /// <summary>
    /// Hands a displayed position back to the computed one — clears the override
    /// rather than writing the computed value back as if it had been typed.
    /// </summary>
    [RelayCommand]
    private void ClearPlace(ResultRowVm? row)
    {
        if (row is null || !row.PlaceOverridden)
        {
            return;
        }

        var id = row.PerformanceId;
        // Both calls, with the flag false and then true, run inside one step, so a single undo
        // brings back both overrides.
        _session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Place, Who(row)), w =>
        {
            ResultOperations.SetPlaceOverride(w, id, null, false);
            ResultOperations.SetPlaceOverride(w, id, null, true);
        });
    }

    private bool CanSeedNext() => HasNextRound;

    [RelayCommand(CanExecute = nameof(CanSeedNext))]
    private void SeedNextRound()
    {
        // The next round is looked up again at run time, not taken from the last refresh.
        var next = _round is null ? null : RoundQueries.NextRound(Data, _round);
        if (next is null)
        {
            return;
        }

        // A new random source from the session is handed to the seeding.
        var random = _session.RandomFactory();
        if (_session.Run(string.Format(CultureInfo.CurrentCulture, Strings.Action_Seed,
                Data.EventOf(next).Name + " — " + next.Name),
                w => SeedingOperations.Seed(w, next.Id, random)))
        {
            // Only a seeding that succeeded moves the view to the next round's seeding tab.
            _program.Select(next.Id, ProgramTab.Seeding);
        }
    }
}
