namespace AthleticsManager.Core.Marks;

/// <summary>What a mark measures: Time in ms, Distance and Height in mm, Points whole.</summary>
public enum MarkKind
{
    Time,
    Distance,
    Height,
    Points,
}
