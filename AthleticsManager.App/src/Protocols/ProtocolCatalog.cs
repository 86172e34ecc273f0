/*
 * Holds the column keys and the default column layout for each printable protocol kind, and builds
 * the built-in templates from them. Columns turns the private per-kind definitions into fresh
 * ProtocolColumn objects. Make wraps those columns in a template marked BuiltIn and applies an
 * optional tweak, and BuiltIns lists the fixed set. Load and Save turn user templates from and
 * into JSON, and All puts the normalized stored templates after the built-ins.
 */
using System.Text.Json;
using S = AthleticsManager.App.Resources.Strings;
using System.Text.Json.Serialization;

namespace AthleticsManager.App.Protocols;

/// <summary>The printable forms: what columns can go on each page, and the built-in templates.</summary>
public static class ProtocolCatalog
{
    /// <summary>
    /// Keys are what template JSON stores and what ProtocolTemplate.Column and Normalize match on.
    /// If a key changes, saved columns with the old key are dropped on Normalize and the new key is
    /// added back hidden.
    /// </summary>
    public const string Place = "place", Bib = "bib", Name = "name", Birth = "birth",
        Rank = "rank", Team = "team", Region = "region", Coach = "coach", Result = "result",
        Reaction = "reaction", Wind = "wind", Series = "series", After3 = "after3", Best = "best",
        Qualification = "q", AchievedRank = "achieved", Points = "points", Note = "note",
        Lane = "lane", Seed = "seed", SeasonBest = "sb", PersonalBest = "pb",
        Number = "number", Gender = "gender", City = "city", Events = "events", Time = "time",
        EventNumber = "eventNumber", Event = "event", Round = "round", Count = "count";

    /// <summary>
    /// Width is in proportional parts. Visible is only the default for a fresh template, because
    /// Normalize adds catalog columns missing from a stored template as hidden.
    /// </summary>
    private sealed record Def(string Key, string Header, double Width, bool Visible = true);

    /// <summary>
    /// List order is the default column order. Kinds with no entry here, such as Judges and
    /// Regions, fall to the empty default, so their templates start with no columns.
    /// </summary>
    private static IReadOnlyList<Def> Defs(ProtocolKind kind) => kind switch
    {
        ProtocolKind.Results =>
        [
            new(Place, S.Protocol_Place, 1.1), new(Name, S.Protocol_Name, 4.6),
            new(Birth, S.Protocol_Birth, 1.9), new(Rank, S.Protocol_Rank, 1.1),
            new(Team, S.Protocol_Team, 3.8), new(Region, S.Protocol_Region, 3.2, false),
            new(Coach, S.Protocol_Coach, 3, false), new(Bib, S.Protocol_Bib, 1.1),
            new(Result, S.Protocol_Result, 1.7), new(Reaction, S.Protocol_Reaction, 1.1),
            new(Wind, S.Protocol_Wind, 1.1), new(Series, S.Protocol_Series, 1.4),
            new(After3, S.Protocol_After3, 1.5, false), new(Best, S.Protocol_Best, 1.5),
            new(AchievedRank, S.Protocol_AchievedRank, 1.4),
            new(Points, S.Protocol_Points, 1.2), new(Note, S.Protocol_Note, 2, false),
        ],
        ProtocolKind.StartList =>
        [
            new(Lane, S.Protocol_Lane, 1.4), new(Bib, S.Protocol_Bib, 1.2),
            new(Name, S.Protocol_Name, 5), new(Birth, S.Protocol_Birth, 2),
            new(Rank, S.Protocol_Rank, 1.2), new(Team, S.Protocol_Team, 4.2),
            new(Region, S.Protocol_Region, 3.2, false), new(Coach, S.Protocol_Coach, 3, false),
            new(Seed, S.Protocol_Seed, 1.9), new(SeasonBest, S.Protocol_SeasonBest, 1.6, false),
            new(PersonalBest, S.Protocol_PersonalBest, 1.6, false),
            new(Result, S.Protocol_ResultBlank, 2.2, false),
        ],
        ProtocolKind.RoundResults =>
        [
            new(Place, S.Protocol_HeatPlace, 1.1), new(Lane, S.Protocol_Lane, 1.4),
            new(Bib, S.Protocol_Bib, 1.2), new(Name, S.Protocol_Name, 4.8),
            new(Birth, S.Protocol_Birth, 2), new(Rank, S.Protocol_Rank, 1.2),
            new(Team, S.Protocol_Team, 4), new(Region, S.Protocol_Region, 3.2, false),
            new(Result, S.Protocol_Result, 1.8), new(Reaction, S.Protocol_Reaction, 1.2),
            new(Series, S.Protocol_Series, 1.4), new(Best, S.Protocol_Best, 1.5),
            new(Qualification, "Q", 0.8),
        ],
        ProtocolKind.Participants =>
        [
            new(Number, S.Protocol_Number, 1), new(Bib, S.Protocol_Bib, 1.2),
            new(Name, S.Protocol_Name, 5), new(Birth, S.Protocol_Birth, 2),
            new(Gender, S.Protocol_Gender, 0.9, false), new(Rank, S.Protocol_Rank, 1.2, false),
            new(Region, S.Protocol_Region, 3.4), new(Team, S.Protocol_Organization, 4.4),
            new(City, S.Protocol_City, 2.5, false), new(Coach, S.Protocol_Coaches, 3.4),
            new(Events, S.Protocol_Events, 4, false),
        ],
        ProtocolKind.TeamScores =>
        [
            new(Place, S.Protocol_Place, 1.3), new(Team, S.Protocol_TeamName, 8),
            new(Points, S.Protocol_Points, 2), new(Events, S.Protocol_ScoredEvents, 2),
        ],
        ProtocolKind.Schedule =>
        [
            new(Time, S.Protocol_Time, 1.6), new(EventNumber, "№", 1),
            new(Event, S.Protocol_Event, 6), new(Gender, S.Protocol_Gender, 2.2),
            new(Round, S.Protocol_RoundName, 3.4), new(Count, S.Protocol_Count, 1.6),
        ],
        _ => [],
    };

    /// <summary>
    /// Builds new column objects on each call, so callers can edit the result without touching the
    /// catalog. For example, TeamScores gives four visible columns: place, team, points, events.
    /// </summary>
    public static IReadOnlyList<ProtocolColumn> Columns(ProtocolKind kind)
        => Defs(kind).Select(d => new ProtocolColumn
        { Key = d.Key, Header = d.Header, Width = d.Width, Visible = d.Visible }).ToList();

    /// <summary>Built-in templates, read-only; the user edits a copy of one.</summary>
    public static IReadOnlyList<ProtocolTemplate> BuiltIns() =>
    [
        Make("results-all", ProtocolKind.Results, S.Template_ResultsAll, S.Protocol_TitleResults),
        Make("results-final", ProtocolKind.Results, S.Template_ResultsFinal, S.Protocol_TitleResults,
            t => { t.Rounds = RoundsLayout.FinalOnly; t.Column(Bib)!.Visible = true; }),
        Make("start", ProtocolKind.StartList, S.Template_StartList, S.Protocol_TitleStart,
            t => t.ShowRecords = true),
        Make("round", ProtocolKind.RoundResults, S.Template_RoundResults, S.Protocol_TitleRound),
        Make("participants", ProtocolKind.Participants, S.Template_Participants,
            S.Protocol_TitleParticipants,
            t => { t.NameStyle = NameStyle.Full;
                   // The chained assignment sets all five flags to false, turning off rule notes,
                   // weather, records, stages and timing for the participants list.
                   t.ShowRuleNotes = t.ShowWeather = t.ShowRecords = t.ShowStages = t.ShowTiming = false; }),
        Make("judges", ProtocolKind.Judges, S.Template_Judges, S.Protocol_TitleJudges,
            t => { t.ShowRuleNotes = t.ShowParticipantCount = t.ShowTiming = false;
                   // The judges, regions and teams templates switch off the same seven flags,
                   // including the participant count.
                   t.ShowWeather = t.ShowRecords = t.ShowStages = false; }),
        Make("regions", ProtocolKind.Regions, S.Template_Regions, S.Protocol_TitleRegions,
            t => { t.ShowRuleNotes = t.ShowParticipantCount = t.ShowTiming = false;
                   t.ShowWeather = t.ShowRecords = t.ShowStages = false; }),
        Make("teams", ProtocolKind.TeamScores, S.Template_TeamScores, S.Protocol_TitleTeams,
            t => { t.ShowRuleNotes = t.ShowParticipantCount = t.ShowTiming = false;
                   t.ShowWeather = t.ShowRecords = t.ShowStages = false; }),
        Make("schedule", ProtocolKind.Schedule, S.Template_Schedule, S.Protocol_TitleSchedule,
            t => { t.ShowSignatures = t.ShowParticipantCount = t.ShowRuleNotes =
                       t.ShowTiming = t.ShowWeather = t.ShowRecords = t.ShowStages = false; }),
    ];

    /// <summary>
    /// Returns a new list with the built-ins first, then each stored template after Normalize has
    /// fitted its columns to the current catalog for its kind. Stored templates have BuiltIn false
    /// because that property is not serialized.
    /// </summary>
    public static IReadOnlyList<ProtocolTemplate> All(string? storedJson)
    {
        var all = ProtocolCatalog.BuiltIns().ToList();
        foreach (var t in Load(storedJson))
        {
            t.Normalize();
            all.Add(t);
        }
        return all;
    }

    public static IReadOnlyList<ProtocolTemplate> Load(string? json)
    {
        // Null, empty or whitespace text, a JSON null and malformed JSON all give an empty list
        // instead of throwing.
        if (string.IsNullOrWhiteSpace(json)) return [];
        try { return JsonSerializer.Deserialize<List<ProtocolTemplate>>(json) ?? []; }
        catch (JsonException) { return []; }
    }

    /// <summary>
    /// Built-ins are filtered out, so only user templates are persisted; the built-ins are rebuilt
    /// from code on each call to BuiltIns.
    /// </summary>
    public static string Save(IEnumerable<ProtocolTemplate> userTemplates)
        => JsonSerializer.Serialize(userTemplates.Where(t => !t.BuiltIn).ToList());

    internal static ProtocolTemplate Make(string id, ProtocolKind kind, string name, string title,
        Action<ProtocolTemplate>? tune = null)
    {
        // Each built-in gets its own freshly built column list, so a tune action that edits a
        // column, such as showing bib in results-final, changes only that template.
        var t = new ProtocolTemplate { Id = id, Kind = kind, Name = name, Title = title,
            Columns = Columns(kind).ToList(), BuiltIn = true };
        // Runs after Columns is set, so tune can look columns up with Column(key); results-final
        // depends on Bib being in the Results catalog.
        tune?.Invoke(t);
        return t;
    }
}
