/*
 * Ties one athlete or relay team to an event, with seed and best marks, rank text and an
 * out-of-competition flag.
 */
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Model;

/// <summary>An athlete or relay team entered in an event.</summary>
public class Entry
{
    public long Id { get; set; }
    public long EventId { get; set; }
    public long? AthleteId { get; set; }
    public long? RelayTeamId { get; set; }
    public Mark? SeedMark { get; set; }
    public Mark? SeasonBest { get; set; }
    public Mark? PersonalBest { get; set; }
    public bool OutOfCompetition { get; set; }
    public string SportsRank { get; set; } = "";

    /// <summary>
    /// Decided by AthleteId alone: an entry without an athlete counts as Relay.
    /// </summary>
    public Participation Participation => AthleteId is not null ? Participation.Individual : Participation.Relay;
}
