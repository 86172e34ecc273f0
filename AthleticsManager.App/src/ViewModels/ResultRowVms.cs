using System.Collections.Generic;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Ergebnis-/Platzierungszeile, um eine DataGrid-Zeile auf den Athleten
/// zurückführen zu können (Doppelklick öffnet den Athleten).
/// </summary>
public sealed class StandingRowVm
{
    /// <summary>Der Athlet der Zeile — <c>null</c> für eine Staffel, die keine
    /// Öffnung einzelner Athleten trägt.</summary>
    public long? AthleteId { get; init; }

    /// <summary>Der bereits berechnete Platz (<c>0</c> = ausgeschieden).</summary>
    public int PlaceKey { get; init; }

    /// <summary>Die numerische Startnummer.</summary>
    public int BibKey { get; init; }

    /// <summary>Die numerische Leistung.</summary>
    public long MarkKey { get; init; }

    /// <summary>Die numerische Laufnummer.</summary>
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
    /// <summary>Ob mehrere Ergebnisse denselben Platz teilen.</summary>
    public bool Tie { get; init; }
    /// <summary>Ob die Ergebniszeile außer Konkurrenz steht.</summary>
    public bool OutOfCompetition { get; init; }
}

/// <summary>
/// Zeile einer Mehrkampfwertung — Gesamtsumme und Werte je Disziplin.
/// </summary>
public sealed class CombinedRowVm
{
    /// <summary>Der Athlet — die Zeile öffnet sich auf ihn.</summary>
    public long? AthleteId { get; init; }

    /// <summary>Der bereits berechnete Platz (<c>0</c> = ausgeschieden).</summary>
    public int PlaceKey { get; init; }

    /// <summary>Die numerische Gesamtsumme.</summary>
    public int TotalKey { get; init; }

    /// <summary>
    /// Formatted texts alongside PlaceKey and TotalKey, empty by default. Disciplines below
    /// likewise starts as an empty array rather than null.
    /// </summary>
    public string Place { get; init; } = "";
    public string Name { get; init; } = "";
    public string Team { get; init; } = "";
    public string Total { get; init; } = "";

    /// <summary>Die angezeigten Werte je Disziplin.</summary>
    public System.Collections.Generic.IReadOnlyList<string> Disciplines
    { get; init; } = System.Array.Empty<string>();
}

/// <summary>
/// Zeile einer Mannschaftswertung — ein Team mit Platz, Punkten und
/// seinen Läufern.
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
