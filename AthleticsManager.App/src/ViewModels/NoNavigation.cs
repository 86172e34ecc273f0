namespace AthleticsManager.App.ViewModels;

/// <summary>
/// A navigator that does nothing.
/// </summary>
public sealed class NoNavigation : INavigator
{
    /// <summary>The shared neutral navigator; it holds no state, so it is safe to share.</summary>
    public static NoNavigation Instance { get; } = new();

    /// <inheritdoc />
    public void ShowAthlete(long athleteId)
    {
    }

    /// <inheritdoc />
    public void ShowRound(long roundId, ProgramTab tab)
    {
    }
}
