using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Rounds;

/// <summary>Ranks a round and its heats and hands out the qualifying spots.</summary>
public static class RoundCalculator
{
    /// <summary>
    /// Standings of <paramref name="round"/>. Lines with a status come after all marks, without
    /// a place; equal marks share a place, which place overrides may split. When
    /// <paramref name="advancing"/>, the first <c>ByPlace</c> of each heat and all who meet the
    /// qualifying standard go through (Q), then the next best up to <c>ByMark</c> (q);
    /// <paramref name="ineligible"/> entries keep their rank but take no spot.
    /// </summary>
    /// <exception cref="FormatException">A height series cannot be read.</exception>
    public static RoundStandings Calculate(Event ev, Round round, IReadOnlyList<Heat> heats,
        IReadOnlyList<Performance> performances, Func<long, bool> ineligible, bool advancing)
    {
        var discipline = ev.Discipline == Discipline.Combined && round.CombinedDiscipline is { } code
            ? Disciplines.FromCombinedCode(code) : ev.Discipline;
        bool vertical = Disciplines.IsVertical(discipline);
        bool horizontal = !vertical && Disciplines.IsHorizontal(discipline);
        var combinedDiscipline = ev.Discipline == Discipline.Combined && ev.CombinedType is { } type
                     && round.CombinedDiscipline is { } c
            ? CombinedEventDefinitions.Disciplines(type).FirstOrDefault(x => x.Code == c) : null;
        var heatNumbers = heats.ToDictionary(h => h.Id, h => h.Number);

        var all = performances
            .Select(p => Read(p, horizontal, vertical, p.HeatId is { } h && heatNumbers.TryGetValue(h, out var n) ? n : null))
            .OrderBy(w => w.Line.HeatNumber ?? int.MaxValue).ThenBy(w => w.Line.Performance.Lane ?? int.MaxValue)
            .ThenBy(w => w.Line.Performance.Id).ToList();
        var cmp = Comparer<Work>.Create((x, y) => Compare(x, y, horizontal, vertical));

        var ranked = all.Where(w => w.Line.Mark is not null).OrderBy(w => w, cmp).ToList();
        Rank(ranked, cmp, w => w.Line.Performance.PlaceOverride, _ => 0, (w, place, from, to, open) =>
        {
            w.Line.Place = place;
            (w.Line.TieFrom, w.Line.TieTo) = (from, to);
            w.Line.TieUnresolved = open;
        });
        ranked = ranked.OrderBy(w => w.Line.Place).ToList();
        var byHeat = ranked.Where(w => w.Line.Performance.HeatId is not null)
            .GroupBy(w => w.Line.Performance.HeatId)
            .Select(g => g.OrderBy(w => w, cmp).ToList()).ToList();
        foreach (var heat in byHeat)
            Rank(heat, cmp, w => w.Line.Performance.HeatPlaceOverride, w => w.Line.Place!.Value, (w, place, from, to, open) =>
            {
                w.Line.HeatPlace = place;
                (w.Line.HeatTieFrom, w.Line.HeatTieTo) = (from, to);
                w.Line.TieUnresolved |= open;
            });

        if (combinedDiscipline is not null)
            foreach (var w in ranked)
                w.Line.CombinedPoints = combinedDiscipline.Points(w.Line.Mark!.Value);

        var byPlace = new List<Work>();
        var byMark = new List<Work>();
        var tied = new List<Work>();
        if (advancing)
        {
            foreach (var heat in byHeat)
                Cut(heat.Where(w => !ineligible(w.Line.Performance.EntryId)).OrderBy(w => w.Line.HeatPlace).ToList(),
                    round.Advancement.ByPlace, w => w.Line.HeatPlace!.Value, byPlace, tied);
            // Everyone who meets the qualifying standard goes through too (Q); the by-mark spots
            // then fill up to ByMark.
            var open = ranked.Where(w => !ineligible(w.Line.Performance.EntryId) && !byPlace.Contains(w) && !tied.Contains(w)).ToList();
            var met = round.QualifyingStandard is { } standard
                ? open.Where(w => !standard.IsBetterThan(w.Line.Mark!.Value)).ToList()
                : new List<Work>();
            byPlace.AddRange(met);
            Cut(open.Except(met).ToList(), Math.Max(0, round.Advancement.ByMark - met.Count), w => w.Line.Place!.Value, byMark, tied);
            foreach (var w in byPlace) w.Line.Qualification = Qualification.ByPlace;
            foreach (var w in byMark) w.Line.Qualification = Qualification.ByMark;
        }
        // By place: each heat's first qualifiers, then its second ones…, each by mark; then the q.
        var qualified = round.NextRoundRanking == NextRoundRanking.PlaceThenMark
            ? byPlace.GroupBy(w => w.Line.Performance.HeatId).SelectMany(g => g.Select((w, i) => (w, i)))
                .OrderBy(x => x.i).ThenBy(x => ranked.IndexOf(x.w)).Select(x => x.w).Concat(byMark.OrderBy(ranked.IndexOf))
            : byPlace.Concat(byMark).OrderBy(ranked.IndexOf);

        var lines = ranked.Concat(all.Where(w => w.Line.Mark is null).OrderBy(w => w.Line.Status))
            .Select(w => w.Line).ToList();
        return new RoundStandings(lines,
            qualified.Select(w => w.Line.Performance.EntryId).ToList(),
            tied.OrderBy(ranked.IndexOf).Select(w => w.Line.Performance.EntryId).ToList());
    }

    /// <summary>A line and what ranks it.</summary>
    private sealed class Work(StandingLine line)
    {
        public StandingLine Line { get; } = line;
        public HorizontalSeries? Series { get; init; }
        public (long Best, int AtBest, int Total) Heights { get; init; }
    }

    private static Work Read(Performance p, bool horizontal, bool vertical, int? heatNumber)
    {
        var line = new StandingLine(p) { HeatNumber = heatNumber };
        Mark? mark = p.Mark;
        HorizontalSeries? compared = null;
        (long, int, int) heights = default;
        if (horizontal)
        {
            line.Horizontal = new HorizontalSeries(p.HorizontalAttempts);
            if (p.HorizontalAttempts.Count > 0) mark = line.Horizontal.Best;
            // A mark entered without attempts ranks as a series of that one attempt.
            compared = p.HorizontalAttempts.Count > 0 || mark is not { } m ? line.Horizontal
                : new HorizontalSeries([HorizontalAttempt.Valid(m, p.Wind)]);
        }
        else if (vertical)
        {
            line.Vertical = new VerticalSeries(p.VerticalAttempts);
            if (p.VerticalAttempts.Count > 0)
            {
                var cleared = line.Vertical.Heights.Where(h => h.Symbols.Contains('O'))
                    .Select(h => (Mark?)h.Height).LastOrDefault();
                mark = cleared;
                if (cleared is { } best)
                {
                    var upTo = line.Vertical.Heights.Where(h => h.Height.Value <= best.Value)
                        .Select(h => (h.Height.Value, X: h.Symbols.Count(ch => ch == 'X'))).ToList();
                    heights = (best.Value, upTo.Last().X, upTo.Sum(h => h.X));
                }
            }
            else if (mark is { } m) heights = (m.Value, 0, 0);
        }
        line.Mark = p.Status == ResultStatus.OK ? mark : null;
        return new Work(line) { Series = compared, Heights = heights };
    }

    /// <summary>Negative when <paramref name="x"/> ranks higher; 0 for a tie.</summary>
    private static int Compare(Work x, Work y, bool horizontal, bool vertical)
    {
        if (horizontal) return HorizontalSeries.Compare(x.Series!, y.Series!);
        if (vertical)
        {
            // Best height, then failures at it, then failures up to it.
            int r = y.Heights.Best.CompareTo(x.Heights.Best);
            if (r == 0) r = x.Heights.AtBest.CompareTo(y.Heights.AtBest);
            return r != 0 ? r : x.Heights.Total.CompareTo(y.Heights.Total);
        }
        Mark a = x.Line.Mark!.Value, b = y.Line.Mark!.Value;
        return a.IsBetterThan(b) ? -1 : b.IsBetterThan(a) ? 1 : 0;
    }

    /// <summary>
    /// Places for <paramref name="sorted"/>: a tie spans its places; overrides inside the span
    /// take theirs, the rest follow <paramref name="order"/> and share a place where it is equal.
    /// </summary>
    private static void Rank(List<Work> sorted, IComparer<Work> cmp, Func<Work, int?> chosen,
        Func<Work, int> order, Action<Work, int, int?, int?, bool> set)
    {
        for (int i = 0, j; i < sorted.Count; i = j)
        {
            for (j = i + 1; j < sorted.Count && cmp.Compare(sorted[i], sorted[j]) == 0; j++) { }
            int from = i + 1, to = j;
            if (to == from)
            {
                set(sorted[i], from, null, null, false);
                continue;
            }
            var taken = new HashSet<int>();
            var rest = new List<Work>();
            foreach (var w in sorted.Skip(i).Take(j - i))
                if (chosen(w) is int c && c >= from && c <= to && taken.Add(c)) set(w, c, from, to, false);
                else rest.Add(w);
            var free = Enumerable.Range(from, to - from + 1).Where(x => !taken.Contains(x)).ToList();
            rest = rest.OrderBy(order).ToList();
            for (int k = 0, m; k < rest.Count; k = m)
            {
                for (m = k + 1; m < rest.Count && order(rest[m]) == order(rest[k]); m++) { }
                for (int n = k; n < m; n++) set(rest[n], free[k], from, to, m - k > 1);
            }
        }
    }

    /// <summary>
    /// The first <paramref name="spots"/> of <paramref name="ordered"/> into <paramref name="taken"/>;
    /// those sharing the last spot's place with one beyond it into <paramref name="tied"/>.
    /// </summary>
    private static void Cut(List<Work> ordered, int spots, Func<Work, int> place, List<Work> taken, List<Work> tied)
    {
        if (spots <= 0) return;
        if (ordered.Count <= spots || place(ordered[spots]) != place(ordered[spots - 1]))
        {
            taken.AddRange(ordered.Take(spots));
            return;
        }
        int last = place(ordered[spots - 1]);
        taken.AddRange(ordered.TakeWhile(w => place(w) != last));
        tied.AddRange(ordered.Where(w => place(w) == last));
    }
}
