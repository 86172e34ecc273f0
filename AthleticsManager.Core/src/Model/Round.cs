using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Core.Model;

public class Round
{
    public long Id { get; set; }
    public long EventId { get; set; }

    /// <summary>From 1.</summary>
    public int Number { get; set; }
    public string Name { get; set; } = "";
    public DateTime? StartTime { get; set; }
    public SeedingOptions Seeding { get; set; } = new();
    public AdvancementRule Advancement { get; set; } = new();
    public NextRoundRanking NextRoundRanking { get; set; }

    /// <summary>Code of the discipline within a combined event.</summary>
    public string? CombinedDiscipline { get; set; }

    /// <summary>Attempts of a field event (3 or 6).</summary>
    public int Attempts { get; set; } = 3;

    /// <summary>Athletes given the further attempts.</summary>
    public int Finalists { get; set; } = 8;
    public Mark? QualifyingStandard { get; set; }
    public string Weather { get; set; } = "";
}

public class Heat
{
    public long Id { get; set; }
    public long RoundId { get; set; }
    public int Number { get; set; }
    public decimal? Wind { get; set; }
}
