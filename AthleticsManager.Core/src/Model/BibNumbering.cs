namespace AthleticsManager.Core.Model;

/// <summary>Gives bibs in a row from a start number.</summary>
public static class BibNumbering
{
    /// <summary>
    /// Bibs from <paramref name="start"/> upwards: by team name then name (<see cref="BibOrder.ByTeam"/>),
    /// or by name.
    /// </summary>
    public static IEnumerable<(Athlete Athlete, string Bib)> Assign(IEnumerable<Athlete> athletes, BibOrder order,
        int start, Func<long?, string> teamName)
    {
        var cmp = StringComparer.CurrentCultureIgnoreCase;
        var byTeam = order == BibOrder.ByTeam;
        // Team-less athletes come after the teams.
        var sorted = athletes.OrderBy(a => byTeam && a.TeamId is null).ThenBy(a => byTeam ? teamName(a.TeamId) : "", cmp)
            .ThenBy(a => a.LastName, cmp).ThenBy(a => a.FirstName, cmp)
            .ThenBy(a => a.MiddleName, cmp).ThenBy(a => a.Id).ToList();
        return sorted.Select((a, i) => (a, (start + i).ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }
}
