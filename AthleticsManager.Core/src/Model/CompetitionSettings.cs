using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Scoring;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Core.Model;

/// <summary>Competition-wide settings, kept as JSON.</summary>
public class CompetitionSettings
{
    public TeamScoringOptions Scoring { get; set; } = new();
    public CrossCountryOptions CrossCountry { get; set; } = new();
    public MarkFormatOptions Format { get; set; } = new();
    public LaneDraw DefaultLaneDraw { get; set; }

    /// <summary>Lane count → lanes from the most to the least preferred.</summary>
    public Dictionary<int, int[]> LanePreferences { get; set; } = new();
}
