namespace AthleticsManager.Core.Rounds;

/// <summary>A round ranked: its lines and who goes through.</summary>
public sealed class RoundStandings
{
    internal RoundStandings(IReadOnlyList<StandingLine> lines, IReadOnlyList<long> qualified, IReadOnlyList<long> tied)
    {
        Lines = lines;
        QualifiedEntryIds = qualified;
        TiedAtCutoffEntryIds = tied;
    }

    /// <summary>In ranking order: placed lines, then those without a mark, then statuses.</summary>
    public IReadOnlyList<StandingLine> Lines { get; }

    /// <summary>Qualifiers, in the order the next round is seeded from.</summary>
    public IReadOnlyList<long> QualifiedEntryIds { get; }

    /// <summary>Entries tied for the last qualifying spot; none of them is counted as qualified.</summary>
    public IReadOnlyList<long> TiedAtCutoffEntryIds { get; }

    public bool HasUnresolvedTies => Lines.Any(l => l.TieUnresolved);
}
