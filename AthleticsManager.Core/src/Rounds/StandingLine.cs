using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Rounds;

/// <summary>One performance's line in a round's standings.</summary>
public sealed class StandingLine
{
    internal StandingLine(Performance performance) => Performance = performance;

    public Performance Performance { get; }

    /// <summary>Place in the round; null without a mark or with a status.</summary>
    public int? Place { get; internal set; }
    public int? HeatPlace { get; internal set; }
    public int? HeatNumber { get; internal set; }

    /// <summary>The places a tie spans, both inclusive; null when not tied.</summary>
    public int? TieFrom { get; internal set; }
    public int? TieTo { get; internal set; }
    public int? HeatTieFrom { get; internal set; }
    public int? HeatTieTo { get; internal set; }

    public ResultStatus Status => Performance.Status;

    /// <summary>The mark that ranks the line; null for a status or while there is none.</summary>
    public Mark? Mark { get; internal set; }

    /// <summary>Points of a combined-event discipline.</summary>
    public int? CombinedPoints { get; internal set; }
    public Qualification? Qualification { get; internal set; }
    public HorizontalSeries? Horizontal { get; internal set; }
    public VerticalSeries? Vertical { get; internal set; }

    /// <summary>Shares its place in the round or heat with no override deciding it.</summary>
    public bool TieUnresolved { get; internal set; }
}
