/*
 * Turns one round's standings into display rows. Show stores the round and calls Refresh, which
 * rebuilds the detail, combined and cross-country team collections from the session's current
 * data. Refresh finds the round again by id, sets the combined, cross-country and final flags, and
 * fills detail rows from the computed standings. For combined events it first calls FillCombined;
 * for the final round of a cross-country event it then calls FillCross with the finishers in
 * standings order. A RuleException raised along the way becomes the message text instead of
 * escaping.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Scoring;
using System.Collections.Generic;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// The standings of a single Round: who advances, in what order, and why.
/// </summary>
public sealed partial class StandingsViewModel : ObservableObject
{
    private CompetitionSession _session;
    /// <summary>
    /// The round last passed to Show; Refresh uses only its Id and looks the round up again in the
    /// session data.
    /// </summary>
    private Round? _round;
    private readonly INavigator _navigator;

    public StandingsViewModel(CompetitionSession session, INavigator? navigator = null)
    {
        _session = session;
        // A caller that passes no navigator gets NoNavigation.Instance, so ShowAthlete never needs
        // a null check.
        _navigator = navigator ?? NoNavigation.Instance;
        Rows = new ObservableCollection<StandingRowVm>();
        CombinedRows = new ObservableCollection<CombinedRowVm>();
        CrossTeams = new ObservableCollection<CrossTeamRowVm>();
        DisciplineNames = new ObservableCollection<string>();
        _message = "";
    }

    /// <summary>A row of a detail standing: open the athlete's receipt.</summary>
    [RelayCommand]
    private void ShowAthlete(object? row)
    {
        // The same command serves both grids, so either row type yields an athlete id; any other
        // argument, null included, navigates nowhere.
        var athleteId = row is StandingRowVm detail ? detail.AthleteId
            : row is CombinedRowVm combined ? combined.AthleteId
            : null;
        if (athleteId is { } id) _navigator.ShowAthlete(id);
    }

    // Column setup is decided per open (combined vs. detail, final vs. progression); the
    // rows themselves come from typed view models, bound directly.
    public ObservableCollection<StandingRowVm> Rows { get; }

    public ObservableCollection<CombinedRowVm> CombinedRows { get; }
    public ObservableCollection<CrossTeamRowVm> CrossTeams { get; }
    /// <summary>The combined standing's discipline columns, in discipline order — the
    /// GridView builds one column per entry as data arrives.</summary>
    public ObservableCollection<string> DisciplineNames { get; }

    /// <summary>Raised when the combined standing's discipline columns change.</summary>
    public event EventHandler? ColumnsChanged;

    [ObservableProperty] private bool _isCombined;
    [ObservableProperty] private bool _isCross;
    /// <summary>
    /// True when the round has no next round; it gates team points and cross-country team scoring
    /// below.
    /// </summary>
    [ObservableProperty] private bool _isFinal;
    [ObservableProperty] private string _message;

    public void Show(Round round)
    {
        _round = round;
        Refresh();
    }

    private void Refresh()
    {
        // The collections and message are cleared before the lookup, so a round missing from the
        // data leaves empty tables and no message.
        Rows.Clear();
        CombinedRows.Clear();
        CrossTeams.Clear();
        Message = "";
        var d = _session.Data;
        // Matching by Id means the round's state comes from the current data, not from the object
        // handed to Show.
        var round = _round is null ? null : d.Rounds.FirstOrDefault(r => r.Id == _round.Id);
        if (round is null) return;
        var ev = d.EventOf(round);
        var format = _session.Format;
        IsCombined = ev.IsCombined();
        IsCross = ev.Discipline == Discipline.CrossCountry;
        IsFinal = d.NextRound(round) is null;
        try
        {
            // For combined events the combined table is filled first, and the detail rows are
            // still built afterwards from the same round.
            if (IsCombined)
                FillCombined(d, ev);
            var standings = d.Standings(round);
            // Team points appear only in the final round of a scored, non-combined event when the
            // competition uses team scoring; otherwise the empty dictionary makes every TeamPoints
            // cell blank.
            var teamPoints = IsFinal && !IsCombined && d.Competition.TeamScoring && ev.IsScored
                ? d.EventPoints(ev)
                : new Dictionary<long, decimal>();
            // Heats are keyed by id for the wind fallback below.
            var heats = d.HeatsOf(round).ToDictionary(h => h.Id);
            var entries = d.EntriesOf(ev).ToDictionary(e => e.Id);
            // Lines whose entry is not among this event's entries are skipped.
            foreach (var line in standings.Lines.Where(l => entries.ContainsKey(l.Performance.EntryId)))
            {
                var e = entries[line.Performance.EntryId];
                var p = line.Performance;
                // Wind is taken from the best horizontal attempt first, then from the performance,
                // then from the performance's heat.
                var wind = line.Horizontal?.BestAttempt?.Wind ?? p.Wind
                    ?? (p.HeatId is { } hid ? heats[hid].Wind : null);
                Rows.Add(new StandingRowVm
                {
                    AthleteId = e.AthleteId,
                    // Out-of-competition entries stand after every placed entry; abandoned or
                    // invalidated entries have no place at all, not "the last place".
                    PlaceKey = e.OutOfCompetition ? int.MaxValue : line.Place ?? int.MaxValue,
                    BibKey = Texts.BibKey(Texts.Bib(d, e)),
                    // Statused performances stand after every would-be mark.
                    MarkKey = line.Status == ResultStatus.OK ? Texts.MarkKey(line.Mark) : long.MaxValue,
                    HeatKey = line.HeatNumber ?? int.MaxValue,
                    Place = e.OutOfCompetition
                        ? AthleticsManager.App.Resources.Strings.Standings_OutOfCompetition
                        : line.Place?.ToString(CultureInfo.CurrentCulture) ?? "",
                    Bib = Texts.Bib(d, e),
                    Name = Texts.Participant(d, e),
                    Team = Texts.TeamOf(d, e),
                    Result = line.Status == ResultStatus.OK
                        ? Texts.Mark(line.Mark, format)
                          + (line.CombinedPoints is { } cp ? $" ({cp.ToString(CultureInfo.CurrentCulture)})" : "")
                        : Texts.Status(line.Status),
                    Wind = line.Mark is null ? "" : Texts.Wind(wind, format),
                    Heat = line.HeatNumber?.ToString(CultureInfo.CurrentCulture) ?? "",
                    Qualification = Texts.Qualification(line.Qualification),
                    TeamPoints = teamPoints.TryGetValue(e.Id, out var pts) ? Texts.Points(pts) : "",
                    Series = line.Horizontal is { } hs
                        ? string.Join("  ", hs.Attempts.Select(a => Texts.Attempt(a, format)))
                        : line.Vertical is { } vs
                            ? string.Join("  ", vs.Heights.Select(h => Texts.Mark(h.Height, format) + " " + h.Symbols))
                            : "",
                    Note = p.StatusRule,
                    Tie = line.TieUnresolved,
                    OutOfCompetition = e.OutOfCompetition,
                });
            }
            // The finish order passed on is the standings order of the runners who finished, so
            // cross-country scoring depends on the lines arriving already ranked.
            if (IsCross && IsFinal)
                FillCross(d, standings.Lines.Where(l => l.Status == ResultStatus.OK && entries.ContainsKey(l.Performance.EntryId))
                                  .Select(l => entries[l.Performance.EntryId]).ToList());
            // The tie message is set only after all rows are built; a rule violation instead
            // replaces it in the catch.
            if (standings.HasUnresolvedTies) Message = AthleticsManager.App.Resources.Strings.Standings_Ties;
        }
        catch (RuleException ex) { Message = Texts.Rule(ex.Violation); }
    }

    /// <summary>
    /// Fills one row per athlete of the combined event, with one cell per discipline round, and
    /// keeps the column names in step.
    /// </summary>
    private void FillCombined(CompetitionData d, Event ev)
    {
        // Columns in discipline order.
        var names = d.RoundsOf(ev).ToList().Select(r => r.Name).ToList();
        // Columns are rebuilt and ColumnsChanged raised only when the round names differ, so
        // refreshing the same event leaves the grid's columns alone.
        if (!names.SequenceEqual(DisciplineNames))
        {
            DisciplineNames.Clear();
            foreach (var name in names) DisciplineNames.Add(name);
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }
        var format = _session.Format;
        // TotalKey is the negated total, so an ascending sort puts higher totals first: 6500 gives
        // -6500, which sorts before 6200's -6200. A null discipline line gives an empty cell, and
        // an OK line shows the mark followed by its points in parentheses.
        foreach (var s in d.Combined(ev))
            CombinedRows.Add(new CombinedRowVm
            {
                AthleteId = s.Entry.AthleteId,
                PlaceKey = s.Place ?? int.MaxValue,
                // total desc; ranking over the totals already decided the order
                TotalKey = -s.Total,
                Place = s.Entry.OutOfCompetition
                    ? AthleticsManager.App.Resources.Strings.Standings_OutOfCompetition
                    : s.Abandoned ? AthleticsManager.App.Resources.Strings.Standings_Abandoned
                    : s.Place?.ToString(CultureInfo.CurrentCulture) ?? "",
                Name = Texts.Participant(d, s.Entry),
                Team = Texts.TeamOf(d, s.Entry),
                Total = s.Total.ToString(CultureInfo.CurrentCulture),
                Disciplines = s.Disciplines.Select(l => l is null ? "" :
                    l.Status == ResultStatus.OK
                        ? Texts.Mark(l.Mark, format) + " (" + l.CombinedPoints.GetValueOrDefault().ToString(CultureInfo.CurrentCulture) + ")"
                        : Texts.Status(l.Status)).ToList(),
            });
    }

    /// <summary>
    /// Scores cross-country teams from the finish order, which must already be ranked, and adds one
    /// row per team the scorer returns.
    /// </summary>
    private void FillCross(CompetitionData d, IReadOnlyList<Entry> finishOrder)
    {
        // A runner whose team id is missing or not found here is passed with a null team, together
        // with its out-of-competition flag.
        var teams = d.Teams.ToDictionary(t => t.Id);
        var result = CrossCountryScorer.Score(
            finishOrder.Select(e => new CrossCountryRunner<Team>(
                e.Id,
                d.TeamOf(e) is { } t && teams.TryGetValue(t, out var team) ? team : null,
                e.OutOfCompetition)),
            d.Competition.Settings.CrossCountry);
        // Runners lists each scoring runner's points joined by commas, e.g. "1, 4, 7".
        foreach (var t in result.Teams)
            CrossTeams.Add(new CrossTeamRowVm
            {
                Place = t.Place,
                Team = t.Team.Name,
                Points = t.Points,
                Runners = string.Join(", ", t.RunnerPoints.Select(p => p.ToString(CultureInfo.CurrentCulture)))
            });
    }
}

/// <summary>A team-score table: either field + track, or age group.</summary>
public sealed class TeamScoreTableVm
{
    /// <summary>
    /// Heading shown above the table.
    /// </summary>
    public string Title { get; init; } = "";
    public IReadOnlyList<TeamScoreRowVm> Rows { get; init; } = Array.Empty<TeamScoreRowVm>();
}

/// <summary>One row of the team-score table: the place, the team, the total points, and how
/// many points-scoring events stand behind the total.</summary>
public sealed class TeamScoreRowVm
{
    public int Place { get; init; }
    public string Team { get; init; } = "";
    public string Points { get; init; } = "";
    /// <summary>
    /// The total as a number, kept alongside the formatted Points string.
    /// </summary>
    public decimal PointsValue { get; init; }
    /// <summary>
    /// The number of points-scoring events behind the total.
    /// </summary>
    public int Events { get; init; }
}
