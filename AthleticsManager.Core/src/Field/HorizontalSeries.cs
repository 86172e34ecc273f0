using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Field;

/// <summary>A competitor's attempts in a horizontal jump or throw.</summary>
public class HorizontalSeries
{
    private readonly List<Mark> _ranked;

    public HorizontalSeries(IEnumerable<HorizontalAttempt> attempts)
    {
        Attempts = attempts.ToList();
        // Valid marks best first; the first attempt reaching the best mark gives its wind.
        _ranked = Attempts.Where(a => a.Outcome == AttemptOutcome.Valid && a.Mark is not null)
                          .Select(a => a.Mark!.Value)
                          .OrderBy(m => m.LowerIsBetter ? m.Value : -m.Value).ToList();
        if (_ranked.Count > 0)
            BestAttempt = Attempts.First(a => a.Outcome == AttemptOutcome.Valid && a.Mark == _ranked[0]);
    }

    public IReadOnlyList<HorizontalAttempt> Attempts { get; }

    /// <summary>The best valid mark; null without one.</summary>
    public Mark? Best => _ranked.Count > 0 ? _ranked[0] : null;

    /// <summary>The attempt that gave <see cref="Best"/> (its wind is the one shown).</summary>
    public HorizontalAttempt? BestAttempt { get; }

    /// <summary>
    /// Negative when <paramref name="x"/> ranks higher: best marks first, then the second best
    /// and so on; a further mark beats none. 0 is a tie.
    /// </summary>
    public static int Compare(HorizontalSeries x, HorizontalSeries y)
    {
        for (int i = 0; i < Math.Max(x._ranked.Count, y._ranked.Count); i++)
        {
            if (i >= x._ranked.Count) return 1;
            if (i >= y._ranked.Count) return -1;
            if (x._ranked[i].IsBetterThan(y._ranked[i])) return -1;
            if (y._ranked[i].IsBetterThan(x._ranked[i])) return 1;
        }
        return 0;
    }
}
