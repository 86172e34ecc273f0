using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class RoundTests
{
    [Fact]
    public void Standings_AndTheNextRoundSeededFromTheQualifiers()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100, "Забеги", "Финал");
        var ids = f.Enter(ev, 10);
        var (heats, final) = (f.Data.RoundsOf(ev).First(), f.Data.RoundsOf(ev).Last());
        var perfs = f.Seed(heats);
        Assert.Equal(RuleCode.PreviousRoundNotFinished, Assert.Throws<RuleException>(() => f.Seed(final)).Violation.Code);

        // The best seed moves onto an occupied lane of the other heat: the two swap; a lane past the track is refused.
        var best = perfs.Single(p => p.EntryId == ids[0]);
        var other = perfs.First(p => p.HeatId != best.HeatId);
        f.Run(w => SeedingOperations.Place(w, heats.Id, [ids[0]], other.HeatId!.Value, other.Lane!.Value));
        var moved = f.Data.PerformancesOf(heats).ToDictionary(p => p.EntryId);
        Assert.Equal(((other.HeatId, other.Lane), (best.HeatId, best.Lane)),
            ((moved[ids[0]].HeatId, moved[ids[0]].Lane), (moved[other.EntryId].HeatId, moved[other.EntryId].Lane)));
        Assert.Equal(RuleCode.LaneOutOfRange, Assert.Throws<RuleException>(() =>
            f.Run(w => SeedingOperations.Place(w, heats.Id, [ids[0]], other.HeatId!.Value, 9))).Violation.Code);

        // The slowest seed runs fastest.
        f.Run(w => { foreach (var p in perfs) ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, 11000 - 10 * ids.IndexOf(p.EntryId))); });
        var d = f.Data;
        Assert.Equal(RoundState.Finished, RoundQueries.State(d, heats));
        var lines = d.Standings(heats).Lines;
        Assert.Equal((ids[9], 1, ids[0], 10), (lines[0].Performance.EntryId, lines[0].Place, lines[9].Performance.EntryId, lines[9].Place));

        Assert.Equal(ids.Skip(2).Order(), f.Seed(final).Select(p => p.EntryId).Order());
    }

    [Fact]
    public void TeamScores_PassOverEntriesWithoutATeam()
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

        var table = ResultQueries.TeamScores(f.Data).Tables.Single();
        Assert.Equal([("А", 16m), ("Б", 8m)], table.Lines.Select(l => (l.Team.Name, l.Points)));
    }

    [Fact]
    public void Combined_AnAthleteWhoAbandonsIsNotSeededFurther()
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

        Assert.Equal([ids[0], ids[1]], f.Seed(rounds[1]).Select(p => p.EntryId).Order());
    }
}
