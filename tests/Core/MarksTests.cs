/*
 * Tests Mark formatting and parsing. Each formatted value must parse back to an equal Mark, other
 * notations for time and distance must be read, malformed or impossible text must be refused, time
 * must round up to the requested decimals, and marks must compare by their kind. Time values are
 * milliseconds: 10520 formats as "10,52". The Russian default puts a comma before decimals and
 * dots between hours, minutes and seconds.
 */
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Tests.Core;

public class MarksTests
{
    /// <summary>
    /// Swaps both separators, so 144480 ms formats as "2:24.48" instead of "2.24,48".
    /// </summary>
    private static readonly MarkFormatOptions International = new() { DecimalSeparator = '.', MinuteSeparator = ':' };

    [Theory]
    [InlineData(MarkKind.Time, 10520, false, "10,52")]
    [InlineData(MarkKind.Time, 144480, false, "2.24,48")]
    [InlineData(MarkKind.Time, 3723000, false, "1.02.03,00")]
    [InlineData(MarkKind.Points, 8123, false, "8123")]
    [InlineData(MarkKind.Time, 144480, true, "2:24.48")]
    [InlineData(MarkKind.Time, 3723000, true, "1:02:03.00")]
    public void FormatsAndParsesBack(MarkKind kind, long value, bool international, string text)
    {
        var mark = new Mark(kind, value);
        Assert.Equal(text, mark.Format(international ? International : MarkFormatOptions.Russian));
        // TryParse gets no format options, so it has to accept both separator styles to pass these
        // round trips.
        Assert.True(MarkFormat.TryParse(text, kind, out var parsed));
        Assert.Equal(mark, parsed);
    }

    [Theory]
    [InlineData("1:02:03", MarkKind.Time, 3723000)]
    [InlineData("10.5", MarkKind.Time, 10500)]
    [InlineData(" 10,521 ", MarkKind.Time, 10521)]
    [InlineData("2.24.48", MarkKind.Time, 144480)]
    [InlineData("7", MarkKind.Distance, 7000)]
    public void ReadsOtherNotations(string text, MarkKind kind, long value)
    {
        Assert.True(MarkFormat.TryParse(text, kind, out var mark));
        Assert.Equal(new Mark(kind, value), mark);
    }

    [Theory]
    [InlineData("", MarkKind.Time)]
    [InlineData("abc", MarkKind.Time)]
    [InlineData("1:75,00", MarkKind.Time)]
    [InlineData("10,5234", MarkKind.Time)]
    [InlineData("10,", MarkKind.Time)]
    [InlineData("1:2:3:4", MarkKind.Time)]
    [InlineData("6,02,1", MarkKind.Distance)]
    [InlineData("-5", MarkKind.Distance)]
    [InlineData("12.5", MarkKind.Points)]
    public void RefusesMalformed(string text, MarkKind kind) =>
        Assert.False(MarkFormat.TryParse(text, kind, out _));

    [Theory]
    [InlineData(2, "10,53")]
    [InlineData(3, "10,521")]
    public void TimeDecimalsRoundUp(int decimals, string text) =>
        Assert.Equal(text, MarkFormat.Format(Mark.Seconds(10.521), new MarkFormatOptions { TimeDecimals = decimals }));

    [Theory]
    [InlineData(MarkKind.Time, 10500, 10510, true)]
    [InlineData(MarkKind.Distance, 6020, 6010, true)]
    [InlineData(MarkKind.Height, 2000, 2000, false)]
    public void IsBetterThan(MarkKind kind, long a, long b, bool better) =>
        Assert.Equal(better, new Mark(kind, a).IsBetterThan(new Mark(kind, b)));
}
