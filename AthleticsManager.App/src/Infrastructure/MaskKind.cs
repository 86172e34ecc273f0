/*
 * Enumerates the kinds of input mask a value field can use; None is the zero default.
 */
namespace AthleticsManager.App.Infrastructure;

/// <summary>Вид маски ввода значения.</summary>
public enum MaskKind
{
    None,
    Integer,
    Time,
    Metres,
    Points,
    Wind,
    Reaction,
    ClockTime,
    DayMonth,
    Date,
    Birth,
    Name,
    PointsTable,
    LaneTable,
    HeightAttempts,
}
