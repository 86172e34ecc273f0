using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Field;

/// <summary>Stored as V, F or P.</summary>
public enum AttemptOutcome { Valid, Foul, Pass }

/// <summary>One attempt of a horizontal jump or throw.</summary>
public readonly struct HorizontalAttempt(AttemptOutcome outcome, Mark? mark, decimal? wind)
{
    public AttemptOutcome Outcome { get; } = outcome;

    /// <summary>Set for a valid attempt.</summary>
    public Mark? Mark { get; } = mark;

    /// <summary>m/s; null where wind is not measured.</summary>
    public decimal? Wind { get; } = wind;

    public static HorizontalAttempt Pass => new(AttemptOutcome.Pass, null, null);
    public static HorizontalAttempt Foul => new(AttemptOutcome.Foul, null, null);
    public static HorizontalAttempt Valid(Mark mark, decimal? wind) => new(AttemptOutcome.Valid, mark, wind);
}
