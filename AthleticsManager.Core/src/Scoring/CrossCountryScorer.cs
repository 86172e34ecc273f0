namespace AthleticsManager.Core.Scoring;

/// <summary>A runner in finishing order.</summary>
public sealed class CrossCountryRunner<T>(long entryId, T? team, bool outOfCompetition)
{
    public long EntryId { get; } = entryId;
    public T? Team { get; } = team;
    public bool OutOfCompetition { get; } = outOfCompetition;
}

/// <summary>A ranked team: its points and the places of its scoring runners.</summary>
public sealed record CrossCountryTeam<T>(int Place, T Team, int Points, IReadOnlyList<int> RunnerPoints);

public sealed record CrossCountryResult<T>(IReadOnlyList<CrossCountryTeam<T>> Teams);

public static class CrossCountryScorer
{
    /// <summary>
    /// Only teams with at least <see cref="CrossCountryOptions.Scorers"/> runners are scored; their
    /// first scorers and displacers take places 1, 2, … in finishing order (out-of-competition,
    /// unattached and other runners take none). A team's points are its scorers' places; the lowest
    /// sum wins, a tie going to the team whose last scorer finished first.
    /// </summary>
    public static CrossCountryResult<T> Score<T>(IEnumerable<CrossCountryRunner<T>> finishOrder, CrossCountryOptions options)
        where T : notnull
    {
        var runners = finishOrder.Where(r => r.Team is not null && !r.OutOfCompetition).ToList();
        var complete = runners.GroupBy(r => r.Team!).Where(g => g.Count() >= options.Scorers)
                              .Select(g => g.Key).ToHashSet();
        var places = new Dictionary<T, List<int>>();
        int place = 0;
        foreach (var r in runners.Where(r => complete.Contains(r.Team!)))
        {
            var teamPlaces = places.TryGetValue(r.Team!, out var list) ? list : places[r.Team!] = new List<int>();
            if (teamPlaces.Count >= options.Scorers + options.Displacers) continue;
            teamPlaces.Add(++place);
        }
        var teams = places.Select(kv => (Team: kv.Key, Scoring: kv.Value.Take(options.Scorers).ToList()))
                          .OrderBy(t => t.Scoring.Sum()).ThenBy(t => t.Scoring.LastOrDefault()).ToList();
        return new CrossCountryResult<T>(teams.Select((t, i) =>
            new CrossCountryTeam<T>(i + 1, t.Team, t.Scoring.Sum(), t.Scoring)).ToList());
    }
}
