using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class RoundTests
{
    [Fact]
    public void Seeding_MoveALane_Unseed_AddAndDeleteAHeat()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100);
        var ids = f.Enter(ev, 10);
        var round = f.Data.RoundsOf(ev).Single();
        var perfs = f.Seed(round);
        var heats = f.Data.HeatsOf(round).ToList();
        Assert.Equal((2, 10), (heats.Count, perfs.Count(p => p.HeatId is not null && p.Lane is not null)));

        // The best seed moves onto an occupied lane of the other heat: the two swap.
        var best = perfs.Single(p => p.EntryId == ids[0]);
        var other = perfs.First(p => p.HeatId != best.HeatId);
        f.Run(w => SeedingOperations.Place(w, round.Id, [ids[0]], other.HeatId!.Value, other.Lane!.Value));
        var moved = f.Data.PerformancesOf(round).ToDictionary(p => p.EntryId);
        Assert.Equal(((other.HeatId, other.Lane), (best.HeatId, best.Lane)),
            ((moved[ids[0]].HeatId, moved[ids[0]].Lane), (moved[other.EntryId].HeatId, moved[other.EntryId].Lane)));
        Assert.Equal(RuleCode.LaneOutOfRange, Assert.Throws<RuleException>(() =>
            f.Run(w => SeedingOperations.Place(w, round.Id, [ids[0]], other.HeatId!.Value, 9))).Violation.Code);

        f.Run(w => SeedingOperations.Unseed(w, round.Id, [ids[0]]));
        var left = f.Data.PerformancesOf(round).Count(p => p.HeatId != heats[0].Id);
        Assert.Equal(3, f.Run(w => SeedingOperations.AddHeat(w, round.Id)).Number);
        f.Run(w => SeedingOperations.DeleteHeat(w, heats[0].Id));
        var d = f.Data;
        Assert.Equal([1, 2], d.HeatsOf(round).Select(h => h.Number));
        Assert.Equal(left, d.PerformancesOf(round).Count());
    }

    [Fact]
    public void Results_MarksAttemptsHeightsWindReactionAndStatuses()
    {
        using var f = new DataFile();
        var run = Entered(f, "100 м", Discipline.Track, 100);
        f.Run(w =>
        {
            ResultOperations.SetStatus(w, [run.Id], ResultStatus.DQ, " 16.8 ");
            ResultOperations.SetMark(w, run.Id, new Mark(MarkKind.Time, 10520));
            ResultOperations.SetWind(w, run.Id, 1.5m);
            ResultOperations.SetReaction(w, run.Id, 152);
            ResultOperations.SetHeatWind(w, run.HeatId!.Value, -0.3m);
        });
        var p = f.Data.Performances.Single();
        Assert.Equal((10520L, ResultStatus.DQ, "16.8", 1.5m, 152L, -0.3m),
            (p.Mark!.Value.Value, p.Status, p.StatusRule, p.Wind, p.ReactionTimeMs, f.Data.Heats.Single().Wind));

        var jump = Entered(f, "Длина", Discipline.LongJump, null);
        f.Run(w =>
        {
            ResultOperations.SetStatus(w, [jump.Id], ResultStatus.DNS);
            ResultOperations.SetAttempt(w, jump.Id, 1, HorizontalAttempt.Valid(new Mark(MarkKind.Distance, 7120), 1.2m));
            ResultOperations.SetAttempt(w, jump.Id, 2, HorizontalAttempt.Foul);
        });
        p = f.Data.Performances.Single(x => x.Id == jump.Id);
        Assert.Equal([(AttemptOutcome.Pass, null, null), (AttemptOutcome.Valid, 7120L, 1.2m), (AttemptOutcome.Foul, null, null)],
            p.HorizontalAttempts.Select(a => (a.Outcome, a.Mark?.Value, a.Wind)));
        Assert.Equal(ResultStatus.OK, p.Status);

        var high = Entered(f, "Высота", Discipline.HighJump, null);
        Mark H(long mm) => new(MarkKind.Height, mm);
        f.Run(w => ResultOperations.SetHeightAttempts(w, high.Id, H(1850), "х о"));
        f.Run(w => ResultOperations.SetHeightAttempts(w, high.Id, H(1800), "o"));
        Assert.Equal([(1800L, "O"), (1850L, "XO")], f.Data.Performances.Single(x => x.Id == high.Id).VerticalAttempts.Select(h => (h.Mark.Value, h.Text)));
        f.Run(w => ResultOperations.SetHeightAttempts(w, high.Id, H(1900), "XXX"));
        var refused = Assert.Throws<RuleException>(() => f.Run(w => ResultOperations.SetHeightAttempts(w, high.Id, H(1950), "O")));
        Assert.Equal((RuleCode.InvalidHeightAttempts, 3), (refused.Violation.Code, f.Data.Performances.Single(x => x.Id == high.Id).VerticalAttempts.Count));
    }

    [Fact]
    public void Standings_AndTheNextRoundSeededFromTheQualifiers()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100, "Забеги", "Финал");
        var ids = f.Enter(ev, 10);
        var (heats, final) = (f.Data.RoundsOf(ev).First(), f.Data.RoundsOf(ev).Last());
        var perfs = f.Seed(heats);
        Assert.Equal(RuleCode.PreviousRoundNotFinished, Assert.Throws<RuleException>(() => f.Seed(final)).Violation.Code);

        // The slowest seed runs fastest.
        f.Run(w => { foreach (var p in perfs) ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, 11000 - 10 * ids.IndexOf(p.EntryId))); });
        var d = f.Data;
        Assert.Equal(RoundState.Finished, RoundQueries.State(d, heats));
        var lines = d.Standings(heats).Lines;
        Assert.Equal((ids[9], 1, ids[0], 10), (lines[0].Performance.EntryId, lines[0].Place, lines[9].Performance.EntryId, lines[9].Place));

        Assert.Equal(ids.Skip(2).Order(), f.Seed(final).Select(p => p.EntryId).Order());
    }

    [Fact]
    public void TeamScores_CountPlacesByTeam_PassingOverEntriesWithoutATeam()
    {
        using var f = new DataFile();
        f.Run(w =>
        {
            var c = w.Load().Competition;
            c.Settings.Scoring.IndividualPoints = [10m, 8m, 6m];
            w.SetCompetition(c);
        });
        var (a, b) = (f.Run(w => EntryOperations.FindOrCreateTeam(w, "А"))!.Value, f.Run(w => EntryOperations.FindOrCreateTeam(w, "Б"))!.Value);
        var ev = f.Run(w => EventOperations.Create(w, new Event { Name = "100 м", Discipline = Discipline.Track, Distance = 100, IsScored = true }, []));
        var ids = f.Enter(ev, 1, a).Concat(f.Enter(ev, 1)).Concat(f.Enter(ev, 1, b)).Concat(f.Enter(ev, 1, a)).ToList();
        var perfs = f.Seed(f.Data.RoundsOf(ev).Single());
        f.Run(w => { foreach (var p in perfs) ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, 10000 + 10 * ids.IndexOf(p.EntryId))); });

        var scores = ResultQueries.TeamScores(f.Data);
        Assert.Empty(scores.Skipped);
        var table = scores.Tables.Single();
        Assert.Equal(Gender.Male, table.Gender);
        Assert.Equal([("А", 16m, 1, 1), ("Б", 8m, 2, 1)], table.Lines.Select(l => (l.Team.Name, l.Points, l.Place, l.Events)));
    }

    [Fact]
    public void Combined_TotalsThePoints_AndAnAthleteWhoAbandonsIsUnplacedAndNotSeededFurther()
    {
        using var f = new DataFile();
        var ev = f.Run(w => EventOperations.Create(w, new Event { Name = "Десятиборье", Discipline = Discipline.Combined, CombinedType = CombinedEventType.DecathlonMen, Gender = Gender.Female }, []));
        Assert.Equal((Gender.Male, 10), (ev.Gender, f.Data.RoundsOf(ev).Count()));
        var ids = f.Enter(ev, 3);
        var rounds = f.Data.RoundsOf(ev).ToList();
        var perfs = f.Seed(rounds[0]).ToDictionary(p => p.EntryId, p => p.Id);
        f.Run(w =>
        {
            ResultOperations.SetMark(w, perfs[ids[0]], new Mark(MarkKind.Time, 11000));
            ResultOperations.SetMark(w, perfs[ids[1]], new Mark(MarkKind.Time, 10500));
            ResultOperations.SetStatus(w, [perfs[ids[2]]], ResultStatus.DNF);
        });

        var lines = f.Data.Combined(ev);
        Assert.Equal([(ids[1], 1, false), (ids[0], 2, false), (ids[2], null, true)], lines.Select(l => (l.Entry.Id, l.Place, l.Abandoned)));
        Assert.True(lines[0].Total > lines[1].Total && lines[1].Total > 0);
        Assert.Equal(lines[0].Total, lines[0].Disciplines[0]!.CombinedPoints);
        Assert.Equal([ids[0], ids[1]], f.Seed(rounds[1]).Select(p => p.EntryId).Order());
    }

    /// <summary>A new event with one athlete entered and seeded; his performance.</summary>
    private static Performance Entered(DataFile f, string name, Discipline discipline, int? distance)
    {
        var ev = f.Event(name, discipline, distance);
        f.Enter(ev, 1);
        return f.Seed(f.Data.RoundsOf(ev).Single()).Single();
    }
}
