/*
 * Tests for combined events: points from the discipline definitions for known marks, and overall
 * standings built with CombinedStandings.Calculate.
 */
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Tests.Core;

public class CombinedTests
{
    // World Athletics reference marks.
    [Theory]
    [InlineData(CombinedEventType.DecathlonMen, "100", 10395, 1000)]
    [InlineData(CombinedEventType.DecathlonMen, "100", 18500, 0)]
    [InlineData(CombinedEventType.DecathlonMen, "LJ", 7760, 1000)]
    [InlineData(CombinedEventType.DecathlonMen, "SP", 18400, 1000)]
    public void PointsForKnownMarks(CombinedEventType type, string code, long value, int points)
    {
        // The discipline is found by its code within the chosen combined-event type, and its
        // Points function is given a mark of that discipline's kind.
        var d = CombinedEventDefinitions.Disciplines(type).Single(x => x.Code == code);
        Assert.Equal(points, d.Points(new Mark(d.Kind, value)));
    }

    [Fact]
    public void StandingsShareEqualTotalsAndLeaveAbandonedUnplaced()
    {
        // Builds a competitor from (status, points) pairs, one per discipline.
        static CombinedCompetitor<string> C(string key, params (ResultStatus, int)[] r) =>
            new(key, r.Select(x => new CombinedDisciplineResult(x.Item1, x.Item2)).ToList());
        var s = CombinedStandings.Calculate([
            C("d", (ResultStatus.OK, 900), (ResultStatus.DNF, 0)),
            C("c", (ResultStatus.OK, 700), (ResultStatus.NM, 0)),
            C("a", (ResultStatus.OK, 800), (ResultStatus.OK, 700)),
            C("b", (ResultStatus.OK, 900), (ResultStatus.OK, 600)),
        ]);
        // "a" (800+700) and "b" (900+600) both total 1500 and share place 1, so "c" is placed 3.
        // "c" has NM but is not abandoned. "d" has a DNF and is abandoned and unplaced, though its
        // total of 900 is higher than c's.
        Assert.Equal([("a", 1500, (int?)1, false), ("b", 1500, 1, false), ("c", 700, 3, false), ("d", 900, null, true)],
            s.Select(x => (x.Key, x.Total, x.Place, x.Abandoned)).OrderBy(x => x.Key));
        // The abandoned competitor comes last in the returned list.
        Assert.Equal("d", s[^1].Key);
    }
}
