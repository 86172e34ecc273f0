namespace AthleticsManager.Core.Marks;

/// <summary>
/// How marks are written. Russian: "2.24,48" (the default); international: "2:24.48".
/// </summary>
public sealed class MarkFormatOptions
{
    public char DecimalSeparator { get; init; } = ',';

    /// <summary>Between hours, minutes and seconds.</summary>
    public char MinuteSeparator { get; init; } = '.';

    /// <summary>Decimals of a time, 1–3.</summary>
    public int TimeDecimals { get; init; } = 2;

    public static MarkFormatOptions Russian { get; } = new();
}
