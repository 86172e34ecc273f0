namespace AthleticsManager.Core.Scoring;

/// <summary>Team points by place (kept as JSON in the competition settings).</summary>
public class TeamScoringOptions
{
    /// <summary>Points for places 1..n of an individual event.</summary>
    public List<decimal> IndividualPoints { get; set; } = new();

    /// <summary>Points for places 1..n of a relay.</summary>
    public List<decimal> RelayPoints { get; set; } = new();
    public UnattachedScoring Unattached { get; set; }

    /// <summary>0 = unlimited.</summary>
    public int MaxIndividualScorersPerTeam { get; set; }

    /// <summary>0 = unlimited.</summary>
    public int MaxRelayScorersPerTeam { get; set; }
}

/// <summary>
/// Athletes without a team: with <see cref="Score"/> the team athletes score the places among
/// themselves, passing over them; with <see cref="Displace"/> they keep their places, and the
/// points of those places go to no one.
/// </summary>
public enum UnattachedScoring { Score, Displace }

/// <summary>Cross-country team scoring.</summary>
public class CrossCountryOptions
{
    /// <summary>Runners whose places make the team score.</summary>
    public int Scorers { get; set; } = 5;

    /// <summary>Further runners who take places without scoring.</summary>
    public int Displacers { get; set; } = 2;
}
