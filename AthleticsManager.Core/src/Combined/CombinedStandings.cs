using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Combined;

/// <summary>A competitor's result in one discipline: its status and points.</summary>
public sealed record CombinedDisciplineResult(ResultStatus Status, int Points)
{
    /// <summary>A discipline the competitor has no line in (not yet held).</summary>
    public static CombinedDisciplineResult NotHeld { get; } = new(ResultStatus.OK, 0);
}

public sealed class CombinedCompetitor<T>(T key, IReadOnlyList<CombinedDisciplineResult> results)
{
    public T Key { get; } = key;
    public IReadOnlyList<CombinedDisciplineResult> Results { get; } = results;
}

public sealed class CombinedStanding<T>(T key, int total, int? place, bool abandoned)
{
    public T Key { get; } = key;
    public int Total { get; } = total;

    /// <summary>Null for an athlete who abandoned.</summary>
    public int? Place { get; } = place;
    public bool Abandoned { get; } = abandoned;
}

public static class CombinedStandings
{
    /// <summary>
    /// Totals, highest first; equal totals share a place. A DNS or DNF in any discipline means the
    /// athlete abandoned: listed after the others, without a place.
    /// </summary>
    public static IReadOnlyList<CombinedStanding<T>> Calculate<T>(IEnumerable<CombinedCompetitor<T>> competitors)
    {
        var all = competitors.Select(c => (c.Key, Total: c.Results.Sum(r => r.Points),
                Abandoned: c.Results.Any(r => r.Status is ResultStatus.DNS or ResultStatus.DNF)))
            .OrderBy(c => c.Abandoned).ThenByDescending(c => c.Total).ToList();
        var result = new List<CombinedStanding<T>>(all.Count);
        for (int i = 0; i < all.Count; i++)
        {
            var c = all[i];
            int? place = c.Abandoned ? null
                : i > 0 && !all[i - 1].Abandoned && all[i - 1].Total == c.Total ? result[i - 1].Place : i + 1;
            result.Add(new CombinedStanding<T>(c.Key, c.Total, place, c.Abandoned));
        }
        return result;
    }
}
