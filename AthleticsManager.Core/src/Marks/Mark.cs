namespace AthleticsManager.Core.Marks;

/// <summary>A result: time in milliseconds, distance or height in millimetres, or points.</summary>
public readonly record struct Mark(MarkKind Kind, long Value)
{
    /// <summary>Times are better when lower; everything else when higher.</summary>
    public bool LowerIsBetter => Kind == MarkKind.Time;

    /// <summary>True when this mark is strictly better than <paramref name="other"/>.</summary>
    public bool IsBetterThan(Mark other) => LowerIsBetter ? Value < other.Value : Value > other.Value;

    public string Format(MarkFormatOptions options) => MarkFormat.Format(this, options);

    /// <summary>10.521 s → 10521 ms.</summary>
    public static Mark Seconds(double seconds) => new(MarkKind.Time, (long)Math.Round(seconds * 1000));

    /// <summary>6.02 m → 6020 mm.</summary>
    public static Mark Metres(double metres, MarkKind kind) => new(kind, (long)Math.Round(metres * 1000));

    public static Mark Points(long points) => new(MarkKind.Points, points);
}
