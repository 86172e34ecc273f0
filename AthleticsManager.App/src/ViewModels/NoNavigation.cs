namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Un navigateur qui ne fait rien.
/// </summary>
public sealed class NoNavigation : INavigator
{
    /// <summary>Le navigateur neutre partagé; sans état, donc partageable sans risque.</summary>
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
