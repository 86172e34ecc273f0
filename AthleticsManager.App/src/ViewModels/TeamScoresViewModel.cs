/*
 * Turns the session's team scoring into per-gender tables of display rows plus a status message.
 * The constructor subscribes to the session's Changed event and then builds once, so later changes
 * rebuild every table from the current data.
 */
using System.Collections.ObjectModel;
using System.Linq;
using AthleticsManager.App.Resources;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>Team scores. Shows the scoring by points totals.</summary>
public sealed partial class TeamScoresViewModel : ObservableObject
{
    private readonly CompetitionSession _session;
    public ObservableCollection<TeamScoreTableVm> Tables { get; } = new();
    [ObservableProperty] private string _message = "";

    public TeamScoresViewModel(CompetitionSession session)
    {
        _session = session;
        // Each Changed event reruns the whole build from the current Data.
        session.Changed += (_, _) => Refresh();
        Refresh();
    }

    private void Refresh()
    {
        CompetitionData data = _session.Data;
        TeamScores scores = ResultQueries.TeamScores(data);
        // Clearing before refilling keeps repeated refreshes from piling up duplicate tables.
        Tables.Clear();
        foreach (TeamScoreTable table in scores.Tables)
            Tables.Add(new TeamScoreTableVm
            {
                Title = Texts.Gender(table.Gender),
                Rows = table.Lines.Select(l => new TeamScoreRowVm
                {
                    Place = l.Place, Team = l.Team.Name, Points = Texts.Points(l.Points),
                    PointsValue = l.Points, Events = l.Events
                }).ToList()
            });
        // Scoring switched off wins over skipped events, which win over having no tables. For
        // example, with scoring on and skipped events A and B, the message lists "A, B".
        Message = !data.Competition.TeamScoring ? Strings.TeamScores_Off
            : scores.Skipped.Count > 0 ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.TeamScores_Skipped, string.Join(", ", scores.Skipped.Select(e => e.Name)))
            : Tables.Count == 0 ? Strings.TeamScores_Empty : "";
    }
}
