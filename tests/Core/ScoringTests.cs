/*
 * Tests team scoring for individual events, team standings and cross-country. Points go by place,
 * and tied places share the values of the places they cover. Each team has a cap on scorers, and
 * unattached finishers are handled by an option. Equal team totals share a place. In
 * cross-country, place points come from runners of scoring teams, with each team's extra runners
 * displacing others.
 */
using AthleticsManager.Core.Scoring;

namespace AthleticsManager.Tests.Core;

public class ScoringTests
{
    [Theory]
    [InlineData(UnattachedScoring.Displace, 0)]
    [InlineData(UnattachedScoring.Score, 5)]
    public void TeamPointsShareTiedPlaces(UnattachedScoring unattached, int fifth)
    {
        // Only the first four places earn points: 10, 8, 6, 5. Each team counts at most two
        // scorers.
        var options = new TeamScoringOptions { IndividualPoints = [10, 8, 6, 5], Unattached = unattached, MaxIndividualScorersPerTeam = 2 };
        var scored = TeamScorer.ScoreEvent<string>([
            new(1L, "X", 1, false), new(2L, "Y", 2, false), new(3L, "X", 2, false), new(9L, "X", 3, true),
            new(4L, null, 4, false), new(5L, "X", 5, false), new(6L, "Y", 6, false)], false, options);
        var points = scored.ToDictionary(s => (long)s.Line.Key, s => s.Points);
        Assert.Equal(10m, points[1]);
        // Tied second place shares the 8 and 6: (8 + 6) / 2 = 7 each.
        Assert.Equal(7m, points[2]);
        Assert.Equal(7m, points[3]);
        Assert.False(points.ContainsKey(5));            // X already has two scorers
        // Y's finisher at 6 gets the last value, 5, under Score and nothing under Displace, so the
        // unattached finisher ahead of it decides whether that value reaches it.
        Assert.Equal(fifth, points.GetValueOrDefault(6));
    }

    [Fact]
    public void TeamStandingsShareEqualTotals() =>
        Assert.Equal([("X", 7m, 1), ("Y", 7m, 1), ("Z", 3m, 3)],
            TeamScorer.Standings([("Y", 5m), ("X", 7m), ("Z", 3m), ("Y", 2m)]).OrderBy(t => t.Place).ThenBy(t => t.Team));

    [Fact]
    public void CrossCountryScoresWithDisplacers()
    {
        CrossCountryRunner<string> R(long id, string? team, bool ooc = false) => new(id, team, ooc);
        // A1 A2 B1 C(o/c) A3 B2 A4 B3 -(no team) E1 B4
        var result = CrossCountryScorer.Score([R(1, "A"), R(2, "A"), R(3, "B"), R(4, "C", true), R(5, "A"), R(6, "B"),
            R(7, "A"), R(8, "B"), R(9, null), R(10, "E"), R(11, "B")], new CrossCountryOptions { Scorers = 2, Displacers = 1 });
        Assert.Equal([(1, "A", 3, "1,2"), (2, "B", 8, "3,5")],
            result.Teams.Select(t => (t.Place, t.Team, t.Points, string.Join(",", t.RunnerPoints))));
    }
}
