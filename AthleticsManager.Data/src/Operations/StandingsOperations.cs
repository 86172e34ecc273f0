using System.Collections.Generic;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;

namespace AthleticsManager.Data.Operations;

/// <summary>One competitor's line on a combined-event board.</summary>
public sealed class CombinedLine
{
    /// <summary>
    /// Holds the values as given; nothing is computed or checked here.
    /// </summary>
    public CombinedLine(
        Entry entry, IReadOnlyList<StandingLine> disciplines, int total,
        int? place, bool abandoned)
    {
        Entry = entry;
        Disciplines = disciplines;
        Total = total;
        // Null when the board gives no place to this line.
        Place = place;
        Abandoned = abandoned;
    }

    public Entry Entry { get; }

    /// <summary>One line per event.</summary>
    public IReadOnlyList<StandingLine> Disciplines { get; }

    /// <summary>The points summed over those events.</summary>
    public int Total { get; }

    /// <summary>The board's place, if any.</summary>
    public int? Place { get; }

    /// <summary>
    /// Read together with Place; this type does not tie the two together.
    /// </summary>
    public bool Abandoned { get; }
}

/// <summary>One team's total and the place that total earns.</summary>
public sealed class TeamScoreLine
{
    /// <summary>
    /// Stores the values as given, so points, place and event count are whatever the caller worked
    /// out.
    /// </summary>
    public TeamScoreLine(Team team, decimal points, int place, int events)
    {
        Team = team;
        Points = points;
        Place = place;
        Events = events;
    }

    public Team Team { get; }
    /// <summary>
    /// Decimal, so shared points such as half points for a tie can be held.
    /// </summary>
    public decimal Points { get; }
    public int Place { get; }
    public int Events { get; }
}

/// <summary>The team scores of one gender.</summary>
public sealed class TeamScoreTable
{
    public TeamScoreTable(Gender gender, IReadOnlyList<TeamScoreLine> lines)
    {
        Gender = gender;
        Lines = lines;
    }

    public Gender Gender { get; }
    public IReadOnlyList<TeamScoreLine> Lines { get; }
}

/// <summary>The team boards, and the events that were skipped.</summary>
public sealed class TeamScores
{
    /// <summary>
    /// Skipped events are listed separately from the tables and are not part of any table's totals.
    /// </summary>
    public TeamScores(IReadOnlyList<TeamScoreTable> tables, IReadOnlyList<Event> skipped)
    {
        Tables = tables;
        Skipped = skipped;
    }

    public IReadOnlyList<TeamScoreTable> Tables { get; }
    public IReadOnlyList<Event> Skipped { get; }
}
