using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Model;

namespace AthleticsManager.App.ViewModels;

/// <summary>Who's next in a field event: the competitor, the attempt index, and for a vertical event the height being worked.</summary>
public sealed record AttemptSlot(Performance Performance, int Attempt, long? Height);

public static class FieldOrder
{
    /// <summary>
    /// Only athletes still competing (status OK) take part in ordering; anyone else is skipped.
    /// </summary>
    private static bool Active(Performance p) => p.Status is ResultStatus.OK;

    /// <summary>The first attempts run in the given order; when the series is split, the remaining attempts run among the finalists in reverse ranking order.</summary>
    public static AttemptSlot? NextHorizontal(Round round, IReadOnlyList<Performance> ordered)
    {
        var active = ordered.Where(Active).ToList();
        // Reordering only applies when there are more than three attempts and a finalists count.
        // With 6 attempts and 8 finalists, cycles 0–2 use the given order and cycles 3–5 use the
        // final order. Otherwise every cycle keeps the given order.
        int total = round.Attempts, cut = total > 3 && round.Finalists > 0 ? 3 : total;
        for (int cycle = 0; cycle < total; cycle++)
        {
            // This is recomputed for each cycle, but only from the first cut attempts and over
            // everyone, so results or statuses in the final rounds never reshuffle the order or
            // let a ninth athlete in.
            var sequence = cycle < cut ? active : FinalOrder(ordered, cut, round.Finalists).Where(Active).ToList();
            foreach (var p in sequence)
                if (p.HorizontalAttempts.Count <= cycle) return new AttemptSlot(p, cycle, null);
        }
        return null;                                                        // the series is over
    }

    /// <summary>The final cut, in reverse ranking order — ties at the last qualifying place all go through.</summary>
    public static IReadOnlyList<Performance> FinalOrder(IReadOnlyList<Performance> active, int cut, int finalists)
    {
        // The ranking counts only the first cut attempts.
        var scored = active.Select(p => (p, series: new HorizontalSeries(p.HorizontalAttempts.Take(cut))))
                           .OrderBy(x => x.series, Comparer<HorizontalSeries>.Create((x, y) => HorizontalSeries.Compare(x, y)))
                           .ToList();
        int len = Math.Min(finalists, scored.Count);
        while (len > 0 && len < scored.Count && HorizontalSeries.Compare(scored[len - 1].series, scored[len].series) == 0) len++;
        // Reversed so the best-ranked finalist goes last.
        return [.. scored.Take(len).Select(x => x.p).Reverse()];
    }

    /// <summary>
    /// Goes through the heights from the lowest: at each, the competitors with a live attempt there (not cleared, not passed, fewer than three attempts and fewer than three consecutive misses) are taken by attempts so far, then by their order. The first height with anyone pending decides; none means the series is over.
    /// </summary>
    public static AttemptSlot? NextVertical(IReadOnlyList<long> heights, IReadOnlyList<Performance> ordered)
    {
        foreach (var height in heights)
        {
            var pending = new List<(Performance P, int Attempt, int Order)>();
            for (int i = 0; i < ordered.Count; i++)
            {
                var p = ordered[i];
                if (!Active(p) || FieldOrder.ConsecutiveFailuresBefore(p, height) >= 3) continue;   // out after three consecutive misses
                string at = AttemptsAt(p, height);                          // normalized; "" if no attempts at this height yet
                // A clearance or a pass ends this height for the competitor, and three entries
                // mean all attempts here are used.
                if (at.Contains('O') || at.Contains('-') || at.Length >= 3) continue;                // passed, or done at this height
                if (FieldOrder.ConsecutiveFailuresBefore(p, height) + TrailingX(at) >= 3) continue;  // the X's so far at this height carry into it
                pending.Add((p, at.Length, i));                             // Length = failures so far here; 0 = is up at this height
            }
            if (pending.Count > 0)
            {
                // Fewest attempts at this height first, so everyone takes their first try before
                // anyone takes a second; ties keep the given order.
                var n = pending.OrderBy(x => x.Attempt).ThenBy(x => x.Order).First();
                return new AttemptSlot(n.P, n.Attempt, height);
            }
        }
        return null;                                                        // no live attempts anywhere — the heights are exhausted
    }

    public static string AttemptsAt(Performance p, long height) =>
        p.VerticalAttempts.FirstOrDefault(v => v.Mark.Value == height).Text is { } s ? VerticalSeries.Normalize(s) : "";

    private static int TrailingX(string s) => s.Length - s.TrimEnd('X').Length;

    // Misses at the heights below count together until a clearance; a pass does not end the streak.
    public static int ConsecutiveFailuresBefore(Performance p, long height)
    {
        int run = 0;
        foreach (var v in p.VerticalAttempts.OrderBy(v => v.Mark.Value))
        {
            // Heights are visited in ascending order, so everything from this height up is
            // skipped.
            if (v.Mark.Value >= height) break;
            string s = VerticalSeries.Normalize(v.Text);
            for (int i = 0; i < s.Length; i++)
                if (s[i] == 'X') run++;
                else if (s[i] == 'O') run = 0;
        }
        return run;                                                         // misses carried into this height
    }
}
