namespace AthleticsManager.Core.Scoring;

/// <summary>An entry's final place in a scored event, with its team (null: unattached).</summary>
public sealed class ScoringLine<T>(object key, T? team, int? place, bool outOfCompetition)
{
    public object Key { get; } = key;
    public T? Team { get; } = team;
    public int? Place { get; } = place;
    public bool OutOfCompetition { get; } = outOfCompetition;
}

public sealed class ScoredLine<T>(ScoringLine<T> line, decimal points)
{
    public ScoringLine<T> Line { get; } = line;
    public decimal Points { get; } = points;
}

public static class TeamScorer
{
    /// <summary>
    /// The team points of one event. Lines with a place go by place from the individual or relay
    /// table; lines tied on a place share the points of the places they take. Out-of-competition
    /// lines and team lines over the team's scorer limit take no place; unattached lines take one
    /// only with <see cref="UnattachedScoring.Displace"/>. Returns the team lines that score.
    /// </summary>
    public static IReadOnlyList<ScoredLine<T>> ScoreEvent<T>(IEnumerable<ScoringLine<T>> lines, bool relay, TeamScoringOptions options)
        where T : notnull
    {
        var table = relay ? options.RelayPoints : options.IndividualPoints;
        int limit = relay ? options.MaxRelayScorersPerTeam : options.MaxIndividualScorersPerTeam;
        var scorers = new Dictionary<T, int>();
        var result = new List<ScoredLine<T>>();
        int next = 0;                                                   // index of the next place's points
        foreach (var group in lines.Where(l => l.Place is not null && !l.OutOfCompetition)
                                   .GroupBy(l => l.Place!.Value).OrderBy(g => g.Key))
        {
            var taking = new List<ScoringLine<T>>();
            int displacing = 0;
            foreach (var line in group)
            {
                if (line.Team is null)
                {
                    if (options.Unattached == UnattachedScoring.Displace) displacing++;
                    continue;
                }
                int count = scorers.GetValueOrDefault(line.Team);
                if (limit > 0 && count >= limit) continue;
                scorers[line.Team] = count + 1;
                taking.Add(line);
            }
            int places = taking.Count + displacing;
            if (places == 0) continue;
            decimal share = Enumerable.Range(next, places).Sum(i => i < table.Count ? table[i] : 0m) / places;
            next += places;
            if (share > 0)
                result.AddRange(taking.Select(l => new ScoredLine<T>(l, share)));
        }
        return result;
    }

    /// <summary>Points summed per team, highest first; equal totals share a place.</summary>
    public static IEnumerable<(T Team, decimal Points, int Place)> Standings<T>(IEnumerable<(T Team, decimal Points)> points)
        where T : notnull
    {
        var totals = points.GroupBy(p => p.Team).Select(g => (Team: g.Key, Points: g.Sum(p => p.Points)))
                           .OrderByDescending(t => t.Points).ToList();
        int place = 0;
        for (int i = 0; i < totals.Count; i++)
        {
            if (i == 0 || totals[i].Points != totals[i - 1].Points) place = i + 1;
            yield return (totals[i].Team, totals[i].Points, place);
        }
    }
}
