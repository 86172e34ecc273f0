using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Core.Rules;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Mark entry and result corrections. These edit what the performances hold and
/// write each changed performance or heat back through the store writer.
/// </summary>
public static class ResultOperations
{
    /// <summary>One performance of the store. It exists, because the caller named it.</summary>
    private static Performance Get(CompetitionData d, long performanceId) =>
        d.Performances.First(p => p.Id == performanceId);

    /// <summary>
    /// A track, road or walk mark. Giving a mark to a performance that holds a status
    /// other than a disqualification puts it back to valid; a disqualification stays.
    /// </summary>
    public static void SetMark(
        StoreWriter w, long performanceId, Mark? mark)
    {
        // The performance is expected to exist; an unknown id throws.
        Performance p = Get(w.Load(), performanceId);

        p.Mark = mark;

        // The "or" patterns bind inside the "is", so this reads as a mark given and a status among
        // these three; clearing the mark never changes the status.
        if (mark is not null && p.Status is ResultStatus.DNS or ResultStatus.DNF
            or ResultStatus.NM)
        {
            p.Status = ResultStatus.OK;
            p.StatusRule = "";
        }

        w.UpdatePerformance(p);
    }

    /// <summary>
    /// DNS, DNF, a disqualification or no mark, for every performance named.
    /// Only a disqualification keeps its ruling; any other status blanks it.
    /// </summary>
    public static void SetStatus(
        StoreWriter w, IEnumerable<long> performanceIds, ResultStatus status,
        string rule = "")
    {
        // Duplicate ids are collapsed, and ids with no performance are passed over without error.
        var ids = new HashSet<long>(performanceIds);

        foreach (Performance p in w.Load().Performances.Where(p => ids.Contains(p.Id)))
        {
            p.Status = status;
            // The ruling is trimmed and kept only for a disqualification; other statuses store an
            // empty ruling.
            p.StatusRule = status == ResultStatus.DQ ? rule.Trim() : "";
            w.UpdatePerformance(p);
        }
    }

    /// <summary>The reaction time of a performance, in milliseconds.</summary>
    public static void SetReaction(
        StoreWriter w, long performanceId, long? milliseconds)
    {
        Performance p = Get(w.Load(), performanceId);
        p.ReactionTimeMs = milliseconds;
        w.UpdatePerformance(p);
    }

    /// <summary>
    /// The wind of a track mark or a jump, in metres per second; <c>null</c> when
    /// there was no reading.
    /// </summary>
    public static void SetWind(StoreWriter w, long performanceId, decimal? wind)
    {
        Performance p = Get(w.Load(), performanceId);
        p.Wind = wind;
        w.UpdatePerformance(p);
    }

    /// <summary>
    /// The wind of a heat's race, kept on the heat; <c>null</c> when there was no reading.
    /// </summary>
    public static void SetHeatWind(StoreWriter w, long heatId, decimal? wind)
    {
        // The heat is expected to exist; an unknown id throws.
        Heat h = w.Load().Heats.First(h => h.Id == heatId);
        h.Wind = wind;
        w.UpdateHeat(h);
    }

    /// <summary>
    /// One attempt in a field event's list, set in place at its index. Gaps before it are
    /// filled with passes; empty trailing attempts are dropped, and when an attempt is
    /// cleared, trailing no-mark attempts go with it. Any attempt left clears the mark and
    /// puts a DNS or NM status back to OK.
    /// </summary>
    public static void SetAttempt(
        StoreWriter w, long performanceId, int index, HorizontalAttempt? attempt)
    {
        Performance p = Get(w.Load(), performanceId);

        var attempts = p.HorizontalAttempts
            .Select(a => (HorizontalAttempt?)a).ToList();

        while (attempts.Count <= index) attempts.Add(null);
        attempts[index] = attempt;

        // Trailing empty slots are always trimmed; when the call clears an attempt, trailing
        // no-mark attempts are trimmed too, so clearing index 2 of [mark, pass, X, X] leaves
        // [mark, pass].
        while (attempts.Count > 0 &&
               (attempts[attempts.Count - 1] is null ||
                (attempt is null && attempts[attempts.Count - 1]!.Value.Outcome == AttemptOutcome.Foul)))
            attempts.RemoveAt(attempts.Count - 1);

        // Nulls left inside the list become passes, so an attempt set at index 3 on an empty list
        // gives three passes and then that attempt.
        p.HorizontalAttempts = attempts
            .Select(a => a ?? HorizontalAttempt.Pass)
            .ToList();

        // A field mark comes from the attempts, so any stored mark is dropped while attempts
        // remain; an emptied list leaves the mark as it was.
        if (p.HorizontalAttempts.Count > 0)
            p.Mark = null;

        // DNF and a disqualification are left alone; only statuses that attempts contradict go
        // back to valid.
        if (p.HorizontalAttempts.Count > 0
            && p.Status is ResultStatus.DNS or ResultStatus.NM)
            p.Status = ResultStatus.OK;

        w.UpdatePerformance(p);
    }

    /// <summary>
    /// The set of results at one height. The attempts at that height replace any held
    /// before; <c>null</c> or empty removes the height from the performance. The series
    /// is checked as a whole and kept lowest first. Any height left clears the mark and
    /// puts a DNS or NM status back to OK.
    /// </summary>
    public static void SetHeightAttempts(
        StoreWriter w, long performanceId, Mark height, string? attempts)
    {
        Performance p = Get(w.Load(), performanceId);
        // A null ruling is read as an empty one, which removes the height below.
        string normalized = RoundQueries.NormalizeHeightAttempts(attempts ?? "");

        // Heights are matched by value, so an entry at the same height is replaced, never
        // duplicated.
        var heights = p.VerticalAttempts
            .Where(h => h.Mark.Value != height.Value)
            .ToList();

        if (normalized.Length > 0)
            heights.Add((height, normalized));

        // The whole series judged together, and reported as a rule violation.
        try { _ = new VerticalSeries(heights); }
        catch (FormatException e) { throw new RuleException(RuleCode.InvalidHeightAttempts, e.Message); }

        // And lowest first.
        p.VerticalAttempts = heights.OrderBy(h => h.Mark.Value).ToList();

        if (p.VerticalAttempts.Count > 0)
        {
            p.Mark = null;

            if (p.Status is ResultStatus.DNS or ResultStatus.NM)
                p.Status = ResultStatus.OK;
        }

        w.UpdatePerformance(p);
    }

    /// <summary>
    /// Removes one height from every performance of the round that has attempts at it;
    /// returns how many it touched.
    /// </summary>
    public static int RemoveHeight(StoreWriter w, long roundId, Mark height)
    {
        // Ids are gathered first because each call below loads and writes the store again.
        var performanceIds = w.Load().Performances
            .Where(p => p.RoundId == roundId &&
                        p.VerticalAttempts.Any(h => h.Mark.Value == height.Value))
            .Select(p => p.Id)
            .ToList();

        // Each call can refuse the series left after the removal, which stops the loop with
        // earlier performances already written.
        foreach (long id in performanceIds)
            SetHeightAttempts(w, id, height, null);

        return performanceIds.Count;
    }

    /// <summary>
    /// A place within a tie. A place outside the line's tie span, or on a line with no
    /// tie span, is refused, not clamped; <c>null</c> clears the override.
    ///
    /// <c>inHeat</c> sets the heat's place override instead of the round's.
    /// </summary>
    public static void SetPlaceOverride(
        StoreWriter w, long performanceId, int? place, bool inHeat = false)
    {
        CompetitionData d = w.Load();
        Performance p = Get(d, performanceId);

        // Range checks are made only when a place is given; clearing with null is always allowed.
        if (place is int value)
        {
            Round round = d.Rounds.First(r => r.Id == p.RoundId);
            // The tie span comes from the standings as computed now, with current overrides
            // included.
            StandingLine line = RoundQueries.Standings(d, round)
                .Lines.First(l => l.Performance.Id == p.Id);

            (int? from, int? to) = inHeat
                ? (line.HeatTieFrom, line.HeatTieTo)
                : (line.TieFrom, line.TieTo);

            // A line with no tie span has no place that can be set, and the dash is the message
            // shown.
            if (from is null || to is null)
                throw new RuleException(RuleCode.InvalidPlace, "—");

            // Both ends are inclusive, so a tie from 3 to 5 accepts 3, 4 or 5.
            if (value < from.Value || value > to.Value)
                throw new RuleException(RuleCode.InvalidPlace,
                    $"{from}–{to}");

            // Two competitors never share an overridden place: whoever held this one
            // gives it up. In a heat, only the lines of the same heat are considered.
            foreach (var other in d.PerformancesOf(round).Where(o =>
                         o.Id != p.Id
                         && (inHeat
                             ? o.HeatId == p.HeatId
                               && o.HeatPlaceOverride == value
                             : o.PlaceOverride == value)))
            {
                if (inHeat) other.HeatPlaceOverride = null;
                else other.PlaceOverride = null;
                // Each performance that gives up the place is written before the new holder, one
                // update each.
                w.UpdatePerformance(other);
            }
        }

        if (inHeat) p.HeatPlaceOverride = place;
        else p.PlaceOverride = place;

        w.UpdatePerformance(p);
    }
}
