namespace AthleticsManager.Core.Rounds;

/// <summary>How a line goes through to the next round.</summary>
public enum Qualification
{
    /// <summary>By place in its heat ("Q").</summary>
    ByPlace,
    /// <summary>By mark among the rest ("q").</summary>
    ByMark,
}
