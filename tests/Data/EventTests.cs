/*
 * Tests event creation and update. Events get successive numbers and the rounds named at creation,
 * with default lanes, advancement and attempts set by discipline. Changing a sprint into a jump
 * clears a seed mark of the old kind.
 */
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class EventTests
{
    [Fact]
    public void Events_AreCreatedWithDefaultRounds_AndEdited()
    {
        using var f = new DataFile();
        var sprint = f.Event("100 м", Discipline.Track, 100, "Забеги", "Финал");
        var jump = f.Event("Длина", Discipline.LongJump, null, "Финал");
        var d = f.Data;
        var (heats, final, jumpFinal) = (d.RoundsOf(sprint).First(), d.RoundsOf(sprint).Last(), d.RoundsOf(jump).Single());
        Assert.Equal((1, 2), (sprint.Number, jump.Number));
        // The heats default to eight standard lanes and eight qualifiers by mark, and the final to
        // none by mark; the jump final gets 12 seeding places and 6 attempts.
        Assert.Equal((8, LaneAssignment.Standard, 8, 0), (heats.Seeding.Lanes, heats.Seeding.LaneAssignment, heats.Advancement.ByMark, final.Advancement.ByMark));
        Assert.Equal((12, 6), (jumpFinal.Seeding.Lanes, jumpFinal.Attempts));

        // 100 m turned into a jump: the entry's seed mark no longer fits and is cleared.
        f.Enter(sprint, 1);
        sprint.Discipline = Discipline.TripleJump;
        sprint.Distance = null;
        f.Run(w => EventOperations.Update(w, sprint));
        Assert.Equal((MarkKind.Distance, (Mark?)null), (f.Data.Events.First(e => e.Id == sprint.Id).MarkKind, f.Data.Entries.Single().SeedMark));
    }
}
