/*
 * Tests the round lifecycle through the data layer. It covers seeding the heats and refusing the
 * final until they finish, manual lane moves with swaps and a range check, standings from entered
 * marks, and the final seeded from the qualifiers. It ends with a combined event in which each
 * later discipline is seeded only with athletes still competing.
 */
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class RoundTests
{
    [Fact]
    public void Standings_AndTheNextRoundSeededFromTheQualifiersOrThoseStillIn()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100, "Забеги", "Финал");
        var ids = f.Enter(ev, 10);
        var (heats, final) = (f.Data.RoundsOf(ev).First(), f.Data.RoundsOf(ev).Last());
        var perfs = f.Seed(heats);
        // The final cannot be seeded while the heats have no results.
        Assert.Equal(RuleCode.PreviousRoundNotFinished, Assert.Throws<RuleException>(() => f.Seed(final)).Violation.Code);

        // The best seed moves onto an occupied lane of the other heat: the two swap; a lane past the track is refused.
        var best = perfs.Single(p => p.EntryId == ids[0]);
        var other = perfs.First(p => p.HeatId != best.HeatId);
        // Moves the best seed into the other performance's heat and lane.
        f.Run(w => SeedingOperations.Place(w, heats.Id, [ids[0]], other.HeatId!.Value, other.Lane!.Value));
        var moved = f.Data.PerformancesOf(heats).ToDictionary(p => p.EntryId);
        Assert.Equal(((other.HeatId, other.Lane), (best.HeatId, best.Lane)),
            ((moved[ids[0]].HeatId, moved[ids[0]].Lane), (moved[other.EntryId].HeatId, moved[other.EntryId].Lane)));
        // Lane 9 is past the eight default lanes and is refused with LaneOutOfRange.
        Assert.Equal(RuleCode.LaneOutOfRange, Assert.Throws<RuleException>(() =>
            f.Run(w => SeedingOperations.Place(w, heats.Id, [ids[0]], other.HeatId!.Value, 9))).Violation.Code);

        // The slowest seed runs fastest.
        f.Run(w => { foreach (var p in perfs) ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, 11000 - 10 * ids.IndexOf(p.EntryId))); });
        var d = f.Data;
        Assert.Equal(RoundState.Finished, RoundQueries.State(d, heats));
        var lines = d.Standings(heats).Lines;
        // Standings run across both heats, from place 1 to place 10.
        Assert.Equal((ids[9], 1, ids[0], 10), (lines[0].Performance.EntryId, lines[0].Place, lines[9].Performance.EntryId, lines[9].Place));

        // With eight qualifiers by mark, the final holds ids[2] to ids[9]; the two slowest, ids[0]
        // and ids[1], stay out.
        Assert.Equal(ids.Skip(2).Order(), f.Seed(final).Select(p => p.EntryId).Order());

        // A combined event seeds each discipline with those still in: one who did not start goes no further.
        var decathlon = f.Run(w => EventOperations.Create(w, new Event { Name = "Десятиборье", Discipline = Discipline.Combined, CombinedType = CombinedEventType.DecathlonMen, Gender = Gender.Female }, []));
        // The decathlon is stored as men's with ten rounds, one per discipline, although it was
        // created as women's.
        Assert.Equal((Gender.Male, 10), (decathlon.Gender, f.Data.RoundsOf(decathlon).Count()));
        var entered = f.Enter(decathlon, 3);
        var disciplines = f.Data.RoundsOf(decathlon).ToList();
        // Maps entry id to performance id, so results can be set per athlete.
        var firsts = f.Seed(disciplines[0]).ToDictionary(p => p.EntryId, p => p.Id);
        f.Run(w =>
        {
            ResultOperations.SetMark(w, firsts[entered[0]], new Mark(MarkKind.Time, 11000));
            ResultOperations.SetMark(w, firsts[entered[1]], new Mark(MarkKind.Time, 10500));
            ResultOperations.SetStatus(w, [firsts[entered[2]]], ResultStatus.DNS);
        });

        // The second discipline is seeded with only the two athletes who have marks in the first.
        Assert.Equal([entered[0], entered[1]], f.Seed(disciplines[1]).Select(p => p.EntryId).Order());
    }
}

