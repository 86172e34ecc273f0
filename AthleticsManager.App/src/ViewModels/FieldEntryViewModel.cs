/*
 * Drives attempt entry for one field round. Show rebuilds all screen state from the session's
 * data: FieldOrder picks the next athlete and attempt into _slot, the standing is looked up, and
 * up to three upcoming names are listed. The commands for marks, fouls, passes and height symbols
 * each build a store action for _slot and pass it to the session through Save. When no vertical
 * slot remains but an athlete is still in, the user proposes a higher bar and RaiseBar reports it
 * through HeightAdded.
 */
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Rules;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AthleticsManager.App.ViewModels;

public sealed partial class FieldEntryViewModel : ObservableObject
{
    private CompetitionSession _session;
    /// <summary>
    /// The attempt currently offered for entry. When it is null, every command returns without
    /// doing anything.
    /// </summary>
    private AttemptSlot? _slot;
    private Round? _round;
    /// <summary>
    /// Bar heights from the last Show, as raw Mark values. RaiseBar compares a new height against
    /// the largest of them.
    /// </summary>
    private IReadOnlyList<long> _heights = Array.Empty<long>();

    public FieldEntryViewModel(CompetitionSession session) => _session = session;

    public ObservableCollection<string> Upcoming { get; } = new();

    [ObservableProperty]
    private bool _isHorizontal;
    [ObservableProperty]
    private bool _isVertical;
    [ObservableProperty]
    private bool _hasWind;
    [ObservableProperty]
    private bool _hasSlot;
    [ObservableProperty]
    private string _athlete = "";
    [ObservableProperty]
    private string _team = "";
    [ObservableProperty]
    private string _bib = "";
    [ObservableProperty]
    private string _attemptTitle = "";
    [ObservableProperty]
    private string _standing = "";
    [ObservableProperty]
    private string _markText = "";
    [ObservableProperty]
    private string _windText = "";
    [ObservableProperty]
    private string _nextHeight = "";
    [ObservableProperty]
    private string _error = "";
    [ObservableProperty]
    private string _finishedText = "";
    [ObservableProperty]
    private bool _needsHeight;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RaiseBarCommand))]
    private bool _isFinished;

    /// <summary>
    /// Carries the raw value of a new bar height once it has parsed and is above every known
    /// height.
    /// </summary>
    public event EventHandler<long>? HeightAdded;

    /// <summary>
    /// Raised at the end of Show only when the slot differs from the previous one, after the mark,
    /// wind and error text have been cleared.
    /// </summary>
    public event EventHandler? SlotChanged;

    public void Show(Round? round, ResultKind kind, bool hasWind, long? heatId,
        IReadOnlyList<long> heights)
    {
        _round = round;
        _heights = heights;
        IsHorizontal = round is not null && kind == ResultKind.Horizontal;
        IsVertical = round is not null && kind == ResultKind.Vertical;
        HasWind = hasWind;
        // The old slot is kept so it can be compared with the new one at the end. Clearing _slot
        // first means every early return leaves no slot, so the commands stay inert.
        var previous = _slot;
        _slot = null;
        Upcoming.Clear();
        NeedsHeight = false;
        IsFinished = false;
        FinishedText = "";
        if (round is null || kind == ResultKind.Track)
        {
            HasSlot = false;
            return;
        }
        var data = _session.Data;
        // Maps heat ids to heat numbers so the ordering below can sort by heat number.
        // Performances without a heat are dropped before the lookup runs.
        var heatNumbers = data.HeatsOf(round).ToDictionary(h => h.Id, h => h.Number);
        // Keeps only the given heat when heatId is set. Sorts by heat number, then by lane, with
        // laneless performances last: lanes 3, null, 1 become 1, 3, null.
        var performances = data.PerformancesOf(round)
            .Where(r => r.HeatId is { } hid
               && (heatId is null || hid == heatId))
            .OrderBy(p => heatNumbers[p.HeatId!.Value])
            .ThenBy(p => p.Lane ?? int.MaxValue)
            .ToList();
        if (performances.Count == 0)
        {
            HasSlot = false;
            return;
        }
        _slot = IsHorizontal ? FieldOrder.NextHorizontal(round, performances)
            : FieldOrder.NextVertical(heights, performances);
        HasSlot = _slot is not null;
        if (_slot is null)
        {
            // In a vertical event, having no slot while an OK athlete is not yet out means the bar
            // must go up, not that the event is over.
            if (IsVertical
                && performances.Any(p => p.Status == ResultStatus.OK && !IsOut(p)))
            {
                NeedsHeight = true;
                // Suggests 50 above the highest bar: a top of 200 proposes 250, formatted for the
                // session. With no heights yet, the text stays empty for the user to type.
                var top = heights.DefaultIfEmpty(0L).Max();
                NextHeight = top == 0 ? ""
                    : Texts.Mark(new Mark(MarkKind.Height, top + 50), _session.Format);
                FinishedText = Strings.Field_RaiseBar;
            }
            else
            {
                IsFinished = true;
                FinishedText = IsVertical ? Strings.Field_VerticalFinished : Strings.Field_Finished;
            }
            return;
        }
        var next = _slot.Performance;
        var entry = data.Entries.First(e => e.Id == next.EntryId);
        Athlete = Texts.Participant(data, entry);
        Team = Texts.TeamOf(data, entry);
        Bib = Texts.Bib(data, entry);
        // Attempt numbers are shown 1-based. Horizontal events show "attempt n of round.Attempts";
        // vertical events show the height and the attempt number at that height.
        AttemptTitle = IsHorizontal
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Field_AttemptOf,
                _slot.Attempt + 1, round.Attempts)
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Field_HeightAttempt,
                Texts.Mark(new Mark(MarkKind.Height, _slot.Height!.Value), _session.Format),
                _slot.Attempt + 1);
        // Computing standings can throw RuleException. If it does, the standing is left blank and
        // the rest of the screen still fills.
        try
        {
            var line = RoundQueries.Standings(data, round).Lines
                .FirstOrDefault(l => l.Performance.Id == next.Id);
            // An athlete with no place yet gets the no-mark text.
            Standing = line?.Place is { } place
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Field_Standing,
                    place, Texts.Mark(line.Mark, _session.Format))
                : Strings.Field_NoMarkYet;
        }
        catch (RuleException)
        {
            Standing = "";
        }
        var names = UpcomingNames(data, round, performances, next);
        foreach (var name in names)
        {
            Upcoming.Add(name);
        }
        // If the slot is the same performance, attempt and height as before, typed input is kept
        // and SlotChanged is not raised.
        if (previous is not null && previous.Performance.Id == next.Id
            && previous.Attempt == _slot.Attempt && previous.Height == _slot.Height)
        {
            return;
        }
        MarkText = "";
        WindText = "";
        Error = "";
        SlotChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// An athlete counts as out after three or more consecutive failures, counted before a height
    /// one unit above their highest attempted height. An athlete with no attempts yet is still in.
    /// </summary>
    private static bool IsOut(Performance p)
    {
        if (p.VerticalAttempts.Count == 0)
        {
            return false;
        }
        var top = p.VerticalAttempts.Max(v => v.Mark.Value);
        return FieldOrder.ConsecutiveFailuresBefore(p, top + 1) >= 3;
    }

    /// <summary>
    /// Wraps round the order starting after the current performance, so the list continues from the
    /// top of the next pass. Only OK and DNS entries are shown, at most three.
    /// </summary>
    private IEnumerable<string> UpcomingNames(CompetitionData d, Round round,
        IReadOnlyList<Performance> ordered, Performance current)
    {
        // Worked example: for order A,B,C,D,E with current C at index 2, this yields D,E,A,B, then
        // filters by status and keeps three. An index of -1 yields the whole list.
        var index = ordered.ToList().FindIndex(p => p.Id == current.Id);
        return ordered.Skip(index + 1).Concat(ordered.Take(index))
            .Where(p => p.Status is ResultStatus.OK or ResultStatus.DNS)
            .Take(3)
            .Select(p => Texts.Participant(d, d.Entries.First(e => e.Id == p.EntryId)));
    }

    [RelayCommand]
    private void Record()
    {
        if (_slot is not { } slot || !IsHorizontal)
        {
            return;
        }
        // A blank entry prompts for a mark instead of being parsed.
        var text = MarkText.Trim();
        if (text.Length == 0)
        {
            Error = Strings.Field_TypeMark;
            return;
        }
        // Parsing may yield a foul or a pass outcome as well as a distance. A null result is
        // treated as a parse failure.
        if (!Texts.TryParseAttempt(text, MarkKind.Distance, out var attempt) || attempt is null)
        {
            Error = Strings.Hint_Metres;
            return;
        }
        decimal? wind = null;
        // Wind is parsed only for valid marks in wind-measured events, so fouls and passes are
        // saved without wind.
        if (HasWind && attempt.Value.Outcome == AttemptOutcome.Valid
            && !Texts.TryParseWind(WindText, out wind))
        {
            Error = Strings.Error_Wind;
            return;
        }
        // A valid mark is rebuilt with the parsed wind. Other outcomes are saved exactly as they
        // were parsed.
        var recorded = attempt.Value.Outcome == AttemptOutcome.Valid
            ? HorizontalAttempt.Valid(attempt.Value.Mark!.Value, wind)
            : attempt.Value;
        Save(slot, w => ResultOperations.SetAttempt(w, slot.Performance.Id, slot.Attempt, recorded));
    }

    [RelayCommand]
    private void Foul()
    {
        if (_slot is { } slot && IsHorizontal)
        {
            Save(slot, w => ResultOperations.SetAttempt(w, slot.Performance.Id, slot.Attempt,
                HorizontalAttempt.Foul));
        }
    }

    [RelayCommand]
    private void Pass()
    {
        if (_slot is not { } slot)
        {
            return;
        }
        if (IsHorizontal)
        {
            Save(slot, w => ResultOperations.SetAttempt(w, slot.Performance.Id, slot.Attempt,
                HorizontalAttempt.Pass));
            return;
        }
        // In a vertical event, a pass is recorded as '-' at the current height.
        Height(slot, '-');
    }

    [RelayCommand]
    private void Cleared()
    {
        if (_slot is { } slot && IsVertical)
        {
            Height(slot, 'O');
        }
    }

    [RelayCommand]
    private void Failed()
    {
        if (_slot is { } slot && IsVertical)
        {
            Height(slot, 'X');
        }
    }

    private void Height(AttemptSlot slot, char symbol)
    {
        var height = new Mark(MarkKind.Height, slot.Height!.Value);
        // Appends the symbol to the existing attempt string at this height, so "X" plus 'O'
        // becomes "XO", and the whole string is written back.
        var attempts = FieldOrder.AttemptsAt(slot.Performance, slot.Height.Value) + symbol;
        Save(slot, w => ResultOperations.SetHeightAttempts(w, slot.Performance.Id, height, attempts));
    }

    /// <summary>
    /// Clears any old error, then runs the action through the session under a label built from the
    /// 1-based attempt number and the athlete's name.
    /// </summary>
    private void Save(AttemptSlot slot, Action<AthleticsManager.Data.StoreWriter> action)
    {
        Error = "";
        _session.Run(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Action_Attempt, slot.Attempt + 1, Athlete), action);
    }

    /// <summary>
    /// RaiseBar is disabled once the event is finished. IsFinished notifies the command whenever it
    /// changes.
    /// </summary>
    private bool CanRaiseBar() => !IsFinished;

    [RelayCommand(CanExecute = nameof(CanRaiseBar))]
    private void RaiseBar()
    {
        if (!MarkFormat.TryParse(NextHeight, MarkKind.Height, out var mark))
        {
            Error = Strings.Hint_Metres;
            return;
        }
        // A new height must be strictly above every known height: with heights 200 and 210, 210 is
        // rejected and 215 is accepted.
        if (_heights.Count > 0 && mark.Value <= _heights.Max())
        {
            Error = Strings.Field_HeightTooLow;
            return;
        }
        Error = "";
        HeightAdded?.Invoke(this, mark.Value);
    }
}
