/*
 * Tests for field-event series. HorizontalSeries gives best marks and compares series, and
 * VerticalSeries refuses impossible height series and normalizes and sorts the rest. Parse turns a
 * "cm:symbols|…" string into millimetre marks paired with their symbols.
 */
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Tests.Core;

public class FieldTests
{
    /// <summary>
    /// Builds a valid distance attempt in millimetres with an optional wind.
    /// </summary>
    private static HorizontalAttempt V(long mm, decimal? wind = null) => HorizontalAttempt.Valid(new Mark(MarkKind.Distance, mm), wind);

    [Fact]
    public void HorizontalTieIsBrokenByTheSecondBestMark()
    {
        var x = new HorizontalSeries([V(7500, 1.2m), HorizontalAttempt.Foul, V(7200)]);
        var y = new HorizontalSeries([V(7300), V(7500, -0.4m), HorizontalAttempt.Pass]);
        Assert.Equal(7500, x.Best!.Value.Value);
        Assert.Equal(-0.4m, y.BestAttempt!.Value.Wind);
        // Both series have a best of 7500. y's second best is 7300 against x's 7200, so y ranks
        // ahead, and a positive Compare(x, y) means x ranks lower.
        Assert.True(HorizontalSeries.Compare(x, y) > 0);
        Assert.True(HorizontalSeries.Compare(y, x) < 0);
        // The same marks in a different order compare equal.
        Assert.Equal(0, HorizontalSeries.Compare(x, new HorizontalSeries([V(7200), V(7500)])));
        // A series with only a foul ranks after any series with a valid mark.
        Assert.True(HorizontalSeries.Compare(new HorizontalSeries([HorizontalAttempt.Foul]), x) > 0);
    }

    // Heights "cm:symbols" separated by '|', in any order.
    [Theory]
    [InlineData("200:OX")]                  // an attempt after a clearance
    [InlineData("200:-O")]                  // an attempt after a pass
    [InlineData("200:XX-|205:XO")]          // three failures in a row across heights, a pass between
    [InlineData("205:O|200:XXX")]           // sorted first: out at 2.00
    [InlineData("200:O|200:XO")]            // a height twice
    [InlineData("200:A")]
    public void ImpossibleVerticalSeriesIsRefused(string series) =>
        Assert.Throws<FormatException>(() => new VerticalSeries(Parse(series)));

    [Fact]
    public void VerticalSeriesIsNormalizedAndSorted()
    {
        // Cyrillic "х" and the dash are normalized, a height with blank symbols is dropped, and
        // the rest are sorted by height.
        var s = new VerticalSeries(Parse("210:х х –|200:o|205: "));
        Assert.Equal(["O", "XX-"], s.Heights.Select(h => h.Symbols));
        // 210 cm becomes 2100 mm.
        Assert.Equal(2100, s.Heights[1].Height.Value);
        Assert.Equal("XO-", VerticalSeries.Normalize(" Х0—"));
    }

    /// <summary>
    /// Heights are written in centimetres and multiplied by 10 into millimetre marks.
    /// </summary>
    private static IEnumerable<(Mark, string)> Parse(string series) => series.Split('|')
        .Select(h => h.Split(':')).Select(p => (new Mark(MarkKind.Height, long.Parse(p[0]) * 10), p[1]));
}
