/*
 * Builds result views from round standings: combined-event totals, final places, per-entry event
 * points and per-gender team score tables. FinalPlaces uses either the combined standing or the
 * last round's standing. EventPoints passes those places to TeamScorer with the scoring rules from
 * the competition settings. TeamScores runs EventPoints over every scored event of each gender and
 * collects any event that raises a RuleException. Everything is read from CompetitionData and
 * nothing is written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Scoring;

namespace AthleticsManager.Data.Operations
{
    public static class ResultQueries
    {
        // Combined event: the overall list of a points standing (computed in Core.Combined).
        public static IReadOnlyList<CombinedLine> Combined(this CompetitionData d, Event ev)
        {
            var rounds = d.RoundsOf(ev).ToList();
            // One lookup per round, in round order, keyed by entry id; ToDictionary throws if a
            // round standing lists the same entry twice.
            var byRound = rounds.Select(r => RoundQueries.Standings(d, r).Lines.ToDictionary(l => l.Performance.EntryId)).ToList();
            var entries = d.EntriesOf(ev).ToList();
            // Each entry gets one discipline result per round in the same order; an entry absent
            // from a round counts as NotHeld, and missing points count as 0.
            var all = entries.Select(e => new CombinedCompetitor<Entry>(e,
                byRound.Select(lines => lines.TryGetValue(e.Id, out var l)
                    ? new CombinedDisciplineResult(l.Status, l.CombinedPoints ?? 0)
                    : CombinedDisciplineResult.NotHeld).ToList())).ToList();
            var ooc = new HashSet<long>(entries.Where(e => e.OutOfCompetition).Select(e => e.Id));
            // Out-of-competition entries are ranked in their own pass, so they never shift the
            // places of regular entries. Their place is then cleared to null, and they are
            // appended after the regular list.
            var result = CombinedStandings.Calculate(all.Where(c => !ooc.Contains(c.Key.Id)))
                .Concat(CombinedStandings.Calculate(all.Where(c => ooc.Contains(c.Key.Id))).Select(s => new CombinedStanding<Entry>(s.Key, s.Total, null, s.Abandoned)))
                .Select(s => new CombinedLine(s.Key,
                    byRound.Select(lines => lines.TryGetValue(s.Key.Id, out var l) ? l : null).ToList(), s.Total, s.Place, s.Abandoned));
            return result.ToList();
        }

        // Final places of an event: the standing of the last round concludes it;
        // a combined standing forms its own qualification.
        public static IReadOnlyList<(Entry Entry, int? Place)> FinalPlaces(CompetitionData d, Event ev)
        {
            // Combined events take their places from the points total, not from the last round.
            if (RoundQueries.IsCombined(ev))
                return Combined(d, ev).Select(l => (l.Entry, l.Place)).ToList();
            var final = d.RoundsOf(ev).LastOrDefault();
            // An event with no rounds has no final places.
            if (final is null) return Array.Empty<(Entry, int?)>();
            var entries = d.EntriesOf(ev).ToDictionary(e => e.Id);
            // Standing lines whose entry does not belong to this event are dropped.
            return RoundQueries.Standings(d, final).Lines
                .Where(l => entries.ContainsKey(l.Performance.EntryId))
                .Select(l => (entries[l.Performance.EntryId], l.Place)).ToList();
        }

        // Event points per team: each starter mapped to a team, points by
        // the rules stored in the settings ("total event points" per team).
        public static IReadOnlyDictionary<long, decimal> EventPoints(this CompetitionData d, Event ev)
        {
            var teams = d.Teams.ToDictionary(t => t.Id);
            var scored = TeamScorer.ScoreEvent(FinalPlaces(d, ev).Select(x => new ScoringLine<Team>(x.Item1.Id,
                RoundQueries.TeamOf(d, x.Item1) is { } tid && teams.TryGetValue(tid, out var t) ? t : null,
                x.Item2, x.Item1.OutOfCompetition)),
                ev.IsRelay, d.Competition.Settings.Scoring);
            // The result is keyed by the line's key, which is the entry id; TeamScores looks keys
            // up as entries.
            return scored.ToDictionary(s => (long)s.Line.Key!, s => s.Points);
        }

        // Score tables per gender; events whose points cannot be computed
        // are collected and returned.
        public static TeamScores TeamScores(CompetitionData d)
        {
            var problems = new List<Event>();
            var scores = new List<TeamScoreTable>();
            // With team scoring off, no tables and no problem events are returned.
            if (!d.Competition.TeamScoring) return new TeamScores(scores, problems);
            var teams = d.Teams.ToDictionary(t => t.Id);
            foreach (var gender in new[] { Gender.Male, Gender.Female, Gender.Mixed })
            {
                var points = new List<(Team Team, decimal Points)>();
                var eventsPerTeam = new Dictionary<long, int>();
                foreach (var ev in d.Events.Where(e => e.Gender == gender && e.IsScored))
                {
                    IReadOnlyDictionary<long, decimal> ep;
                    // Only RuleException is caught: the event is noted as a problem and skipped,
                    // and other exceptions propagate.
                    try { ep = EventPoints(d, ev); }
                    catch (RuleException) { problems.Add(ev); continue; }
                    var entries = d.EntriesOf(ev).ToDictionary(e => e.Id);
                    // A team is counted once per event, however many of its entries scored there.
                    foreach (var t in ep.Keys.Select(k => RoundQueries.TeamOf(d, entries[k])).OfType<long>().Distinct())
                        eventsPerTeam[t] = eventsPerTeam.TryGetValue(t, out var c) ? c + 1 : 1;
                    // Entries without a team score for no team and are left out of the sums.
                    points.AddRange(ep.Select(kv => (Id: RoundQueries.TeamOf(d, entries[kv.Key]), kv.Value))
                        .Where(x => x.Id is not null).Select(x => (teams[x.Id!.Value], x.Value)));
                }
                // A gender with no scored points gets no table at all.
                if (points.Count == 0) continue;
                var lines = TeamScorer.Standings(points).Select(s =>
                    new TeamScoreLine(s.Team, s.Points, s.Place, eventsPerTeam.TryGetValue(s.Team.Id, out var c) ? c : 0)).ToList();
                scores.Add(new TeamScoreTable(gender, lines));
            }
            return new TeamScores(scores, problems);
        }
    }
}
