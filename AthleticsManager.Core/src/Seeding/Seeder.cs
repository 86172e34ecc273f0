using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Seeding;

/// <summary>Ranking by seed marks and seeding into heats and lanes.</summary>
public static class Seeder
{
    /// <summary>Best seed mark first, entries without one last; ties and the unmarked in the order the random gives.</summary>
    public static IReadOnlyList<long> RankBySeedMark(IEnumerable<(long Id, Mark? SeedMark)> entries, Random random) =>
        entries.Select(e => (e.Id, e.SeedMark, Lot: random.Next()))
               .OrderBy(e => e.SeedMark is null)
               .ThenBy(e => e.SeedMark is { } m ? (m.LowerIsBetter ? m.Value : -m.Value) : 0)
               .ThenBy(e => e.Lot)
               .Select(e => e.Id).ToList();

    /// <summary>
    /// Splits <paramref name="ranked"/> (best first) into <see cref="SeedingOptions.HeatCount"/> heats, or as
    /// many as <see cref="SeedingOptions.Lanes"/> requires, numbers them by <see cref="SeedingOptions.HeatOrder"/>
    /// and gives lanes by <see cref="SeedingOptions.LaneAssignment"/>.
    /// </summary>
    /// <exception cref="SeedingException">No lanes, fewer athletes than heats, or a heat too big for the preferred lanes.</exception>
    public static IReadOnlyList<SeededHeat<T>> Seed<T>(IReadOnlyList<T> ranked, SeedingOptions options, Random random)
    {
        int n = ranked.Count;
        if (n == 0) return [];
        if (options.Lanes < 1)
            throw new SeedingException("Число дорожек должно быть больше нуля.");
        int count = options.HeatCount ?? (n + options.Lanes - 1) / options.Lanes;
        if (count < 1 || count > n)
            throw new SeedingException($"Нельзя разбить {n} участн. на {count} забег(а/ов).");

        // Groups of rank indices, the group holding the best seeds first.
        var groups = Enumerable.Range(0, count).Select(_ => new List<int>()).ToList();
        var order = Enumerable.Range(0, n).ToList();
        if (options.HeatAssignment == HeatAssignment.Random) Shuffle(order, random);
        if (options.HeatAssignment == HeatAssignment.Serpentine)
            for (int i = 0; i < n; i++)
            {
                int row = i / count, col = i % count;
                groups[row % 2 == 0 ? col : count - 1 - col].Add(i);
            }
        else
            for (int k = 0, start = 0; k < count; k++)
            {
                int size = n / count + (k < n % count ? 1 : 0);
                groups[k].AddRange(order.Skip(start).Take(size).Order());
                start += size;
            }

        var numbers = Enumerable.Range(1, count).ToList();
        if (options.HeatOrder == HeatOrder.WorstToBest) numbers.Reverse();
        else if (options.HeatOrder == HeatOrder.Random) Shuffle(numbers, random);

        return groups.Select((g, k) => new SeededHeat<T>(numbers[k],
                         Lanes(g.Count, options, random).Select((lane, i) => (ranked[g[i]], (int?)lane))
                                                         .OrderBy(p => p.Item2).ToList()))
                     .OrderBy(h => h.Number).ToList();
    }

    /// <summary>Lanes (or order positions) for a heat's athletes, best seed first.</summary>
    private static int[] Lanes(int m, SeedingOptions options, Random random)
    {
        switch (options.LaneAssignment)
        {
            case LaneAssignment.WorstFirst:
                return Enumerable.Range(1, m).Reverse().ToArray();
            case LaneAssignment.Random:
                var drawn = Enumerable.Range(1, m).ToList();
                Shuffle(drawn, random);
                return [.. drawn];
            case LaneAssignment.Standard:
                var preference = options.LanePreference ?? LanePreferences.Default(options.Lanes);
                if (!LanePreferences.IsValid(preference, options.Lanes))
                    throw new SeedingException($"Неверный порядок дорожек: {string.Join(",", preference)}.");
                if (m > preference.Count)
                    throw new SeedingException($"В забеге {m} участн., а дорожек {preference.Count}.");
                // The seeds of each draw group take the group's preferred lanes in random order.
                var lanes = preference.Take(m).ToArray();
                int from = 0;
                foreach (int size in DrawGroups(m, options))
                {
                    var part = lanes.Skip(from).Take(size).ToList();
                    Shuffle(part, random);
                    part.CopyTo(lanes, from);
                    from += size;
                }
                return lanes;
            default:                                                    // BestFirst, Waterfall: from the inside
                return Enumerable.Range(1, m).ToArray();
        }
    }

    private static IEnumerable<int> DrawGroups(int m, SeedingOptions options)
    {
        switch (options.LaneDraw)
        {
            case LaneDraw.All: yield return m; break;
            case LaneDraw.HalfAndHalf: yield return (m + 1) / 2; yield return m / 2; break;
            case LaneDraw.WorldAthletics:
                // 8 lanes: seeds 1–4 draw lanes 3–6, 5–6 lanes 7–8, 7–8 lanes 1–2.
                int first = Math.Min(m, options.Lanes >= 5 ? options.Lanes - 4 : m);
                yield return first;
                for (int left = m - first; left > 0; left -= 2) yield return Math.Min(2, left);
                break;
            default: for (int i = 0; i < m; i++) yield return 1; break;
        }
    }

    private static void Shuffle<T>(IList<T> list, Random random)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
