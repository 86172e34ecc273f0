using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Events;

/// <summary>How sure a match is.</summary>
public enum MatchConfidence
{
    /// <summary>No event fits.</summary>
    None,

    /// <summary>The name (or a remembered alias) names one event.</summary>
    Exact,

    /// <summary>One event fits by discipline and distance.</summary>
    Number,

    /// <summary>Several events fit.</summary>
    Ambiguous,
}

/// <summary>Result of matching an event text: the chosen event (if one) and the events that fit.</summary>
public sealed class EventMatch(Event? best, IReadOnlyList<Event> candidates, MatchConfidence confidence)
{
    public Event? Best { get; } = best;
    public IReadOnlyList<Event> Candidates { get; } = candidates;
    public MatchConfidence Confidence { get; } = confidence;

    public static EventMatch NoMatch { get; } = new(null, Array.Empty<Event>(), MatchConfidence.None);
}
