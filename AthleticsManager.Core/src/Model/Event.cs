/*
 * Describes an event by its identity, discipline, gender, relay and combined-event data, and rank
 * norms; MarkKind derives the unit of its marks, and EventRecord holds one record line for an
 * event.
 */
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Model;

public class Event
{
    public long Id { get; set; }

    /// <summary>Programme number; 0 = assign the next one.</summary>
    public int Number { get; set; }
    public string Name { get; set; } = "";
    public string AgeGroup { get; set; } = "";
    public string Details { get; set; } = "";
    public Gender Gender { get; set; }
    /// <summary>
    /// With CombinedType, fixes MarkKind: Combined gives Points, HighJump and PoleVault Height,
    /// other jumps and throws Distance, the rest Time; e.g. ShotPut gives Distance in mm.
    /// </summary>
    public Discipline Discipline { get; set; }

    /// <summary>Distance in metres.</summary>
    public int? Distance { get; set; }
    public bool IsRelay { get; set; }
    public int RelayLegs { get; set; }
    public Timing Timing { get; set; }
    public bool IsScored { get; set; }
    /// <summary>
    /// Any non-null value makes MarkKind Points, whatever the Discipline.
    /// </summary>
    public CombinedEventType? CombinedType { get; set; }
    public List<RankNorm> RankNorms { get; set; } = new();

    /// <summary>What the event's marks measure.</summary>
    public MarkKind MarkKind =>
        Discipline == Discipline.Combined || CombinedType is not null ? MarkKind.Points
        : Disciplines.IsVertical(Discipline) ? MarkKind.Height
        : Disciplines.IsField(Discipline) ? MarkKind.Distance
        : MarkKind.Time;
}

/// <summary>Mark needed for a sports rank.</summary>
public class RankNorm
{
    public string Rank { get; set; } = "";
    /// <summary>
    /// A new norm holds the default Mark: Kind Time, Value 0.
    /// </summary>
    public Mark Mark { get; set; }
}

public class EventRecord
{
    public long Id { get; set; }
    public long EventId { get; set; }
    public int Sort { get; set; }
    public string Code { get; set; } = "";
    public string Holder { get; set; } = "";
    public Mark? Mark { get; set; }
}
