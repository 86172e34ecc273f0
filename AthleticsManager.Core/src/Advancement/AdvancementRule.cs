namespace AthleticsManager.Core.Advancement;

/// <summary>Who goes through to the next round: the first <see cref="ByPlace"/> of each heat (Q) and the <see cref="ByMark"/> best of the rest (q). 0/0 = none.</summary>
public sealed record AdvancementRule
{
    public int ByPlace { get; init; }
    public int ByMark { get; init; }

    public int Total(int heats) => ByPlace * heats + ByMark;
}

/// <summary>How a round's qualifiers are ranked for seeding the next round.</summary>
public enum NextRoundRanking { Mark, PlaceThenMark }

public static class AdvancementFormulas
{
    /// <summary>
    /// The combinations "first N of each heat + M best" that fill <paramref name="into"/> places
    /// from <paramref name="heats"/> heats, most by place first, down to all by mark
    /// (3 heats into 8: 2+2, 1+5, 0+8).
    /// </summary>
    public static IEnumerable<AdvancementRule> Options(int heats, int into)
    {
        if (heats < 1 || into < 1) yield break;
        for (int byPlace = into / heats; byPlace >= 0; byPlace--)
            yield return new AdvancementRule { ByPlace = byPlace, ByMark = into - byPlace * heats };
    }
}
