using System.Collections.Generic;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// A result or placing row, so that a DataGrid row can be traced back to its athlete
/// (a double click opens the athlete).
/// </summary>
public sealed class StandingRowVm
{
    /// <summary>The row's athlete — <c>null</c> for a relay, which opens no
    /// single athlete.</summary>
    public long? AthleteId { get; init; }

    /// <summary>The place already computed (<c>0</c> = eliminated).</summary>
    public int PlaceKey { get; init; }

    /// <summary>The bib as a number.</summary>
    public int BibKey { get; init; }

    /// <summary>The mark as a number.</summary>
    public long MarkKey { get; init; }

    /// <summary>The heat number as a number.</summary>
    public int HeatKey { get; init; }

    /// <summary>
    /// Formatted column texts. Each defaults to an empty string, so an unset column reads as blank
    /// rather than null. The numeric values (PlaceKey, BibKey, MarkKey, HeatKey) are held
    /// separately in the properties above.
    /// </summary>
    public string Place { get; init; } = "";
    public string Bib { get; init; } = "";
    public string Name { get; init; } = "";
    public string Team { get; init; } = "";
    public string Result { get; init; } = "";
    public string Wind { get; init; } = "";
    public string Heat { get; init; } = "";
    public string Qualification { get; init; } = "";
    public string TeamPoints { get; init; } = "";
    public string Series { get; init; } = "";
    public string Note { get; init; } = "";
    /// <summary>Whether several results share this place.</summary>
    public bool Tie { get; init; }
    /// <summary>Whether the result row is out of competition.</summary>
    public bool OutOfCompetition { get; init; }
}

/// <summary>
/// A row of a combined-event standing — the total and the values per discipline.
/// </summary>
public sealed class CombinedRowVm
{
    /// <summary>The athlete — the row opens on them.</summary>
    public long? AthleteId { get; init; }

    /// <summary>The place already computed (<c>0</c> = eliminated).</summary>
    public int PlaceKey { get; init; }

    /// <summary>The total as a number.</summary>
    public int TotalKey { get; init; }

    /// <summary>
    /// Formatted texts alongside PlaceKey and TotalKey, empty by default. Disciplines below
    /// likewise starts as an empty array rather than null.
    /// </summary>
    public string Place { get; init; } = "";
    public string Name { get; init; } = "";
    public string Team { get; init; } = "";
    public string Total { get; init; } = "";

    /// <summary>The shown values per discipline.</summary>
    public System.Collections.Generic.IReadOnlyList<string> Disciplines
    { get; init; } = System.Array.Empty<string>();
}

/// <summary>
/// A row of a team score — a team with its place, points and
/// runners.
/// </summary>
public sealed class CrossTeamRowVm
{
    /// <summary>
    /// Unlike the other rows, place and points are held only as numbers, with no separate display
    /// text. Runners is a single string.
    /// </summary>
    public int Place { get; init; }
    public string Team { get; init; } = "";
    public int Points { get; init; }
    public string Runners { get; init; } = "";
}
