using System.Collections.Generic;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// What a batch operation reports back.
/// </summary>
public sealed class BatchResult
{
    /// <summary>How many items were acted on successfully.</summary>
    public int Done { get; internal set; }

    /// <summary>
    /// Things that were skipped and why.
    /// </summary>
    public List<(long Id, Core.Rules.RuleViolation Reason)> Skipped { get; } = new();
}
