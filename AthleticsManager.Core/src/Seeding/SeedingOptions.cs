using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Seeding;

/// <summary>How a round is seeded into heats and lanes.</summary>
public sealed record SeedingOptions
{
    /// <summary>Lanes or places in a heat: 8 on the track, 12 in a field event, 16 or 500 for group starts.</summary>
    public int Lanes { get; init; } = 8;

    /// <summary>Null: as many heats as the lanes require.</summary>
    public int? HeatCount { get; init; }
    public HeatAssignment HeatAssignment { get; init; }
    public HeatOrder HeatOrder { get; init; }
    public LaneAssignment LaneAssignment { get; init; }
    public LaneDraw LaneDraw { get; init; }

    /// <summary>Lanes from the most to the least preferred, for <see cref="LaneAssignment.Standard"/>; null = <see cref="LanePreferences.Default"/>.</summary>
    public IReadOnlyList<int>? LanePreference { get; init; }
}

/// <summary>How the ranked athletes are shared among the heats.</summary>
public enum HeatAssignment { ByRank, Random, Serpentine }

/// <summary>Which heat runs first.</summary>
public enum HeatOrder { BestToWorst, Random, WorstToBest }

/// <summary>
/// Which seeds draw lots among which preferred lanes in <see cref="LaneAssignment.Standard"/>:
/// all together, the better and the worse half apart, the World Athletics groups (the middle
/// lanes, then two by two), or none (each seed takes its preferred lane).
/// </summary>
public enum LaneDraw { All, HalfAndHalf, None, WorldAthletics }

/// <summary>A seeded heat: the keys with their lanes (or order positions), by lane.</summary>
public sealed class SeededHeat<T>(int number, IReadOnlyList<(T Key, int? Lane)> places)
{
    public int Number { get; } = number;
    public IReadOnlyList<(T Key, int? Lane)> Places { get; } = places;
}

/// <summary>Seeding is impossible with the options given.</summary>
public class SeedingException(string message) : Exception(message);
