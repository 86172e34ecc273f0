/*
 * Tests Seeder and its tables. It ranks entries by seed mark, with unmarked entries drawn randomly
 * after the rest. It covers serpentine heat assignment, lane placement from a preference table,
 * the seed-group lane draw, refusal of impossible seeding, validation of lane tables, and the
 * advancement formulas offered for a given number of heats and final places. Each call gets a
 * seeded Random, so every draw repeats exactly.
 */
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Tests.Core;

public class SeedingTests
{
    [Fact]
    public void RanksBySeedMarkWithoutMarksLast()
    {
        var ranked = Seeder.RankBySeedMark(
            [(1, null), (2, Mark.Seconds(10.9)), (3, Mark.Seconds(10.5)), (4, null), (5, Mark.Seconds(10.7))], new Random(0));
        // Marked entries come out fastest first. The two without marks follow in an order drawn
        // from the Random, so only their set is checked, and the same seed must give the same full
        // ranking.
        Assert.Equal([3, 5, 2], ranked.Take(3));
        Assert.Equal([1, 4], ranked.Skip(3).Order());
        Assert.Equal(ranked, Seeder.RankBySeedMark(
            [(1, null), (2, Mark.Seconds(10.9)), (3, Mark.Seconds(10.5)), (4, null), (5, Mark.Seconds(10.7))], new Random(0)));
    }

    [Fact]
    public void SeedsSerpentineHeatsIntoPreferredLanes()
    {
        var heats = Seeder.Seed(Enumerable.Range(1, 10).ToList(), new SeedingOptions
        {
            HeatAssignment = HeatAssignment.Serpentine, HeatOrder = HeatOrder.WorstToBest,
            LaneAssignment = LaneAssignment.Standard, LaneDraw = LaneDraw.None,
        }, new Random(1));
        Assert.Equal([1, 2], heats.Select(h => h.Number));
        // Heat 2 (best) holds seeds 1, 4, 5, 8, 9 in lanes 4, 5, 3, 6, 7 (the default order 4,5,3,6,7,8,2,1).
        Assert.Equal([(5, 3), (1, 4), (4, 5), (8, 6), (9, 7)], heats[1].Places.Select(p => (p.Key, p.Lane!.Value)));
        // The other heat takes seeds 2, 3, 6, 7 and 10, because the serpentine turns back after
        // each pass over the heats.
        Assert.Equal([2, 3, 6, 7, 10], heats[0].Places.Select(p => p.Key).Order());
    }

    [Fact]
    public void WorldAthleticsDrawKeepsSeedGroupsInTheirLanes()
    {
        var heat = Seeder.Seed(Enumerable.Range(1, 8).ToList(), new SeedingOptions
        {
            LaneAssignment = LaneAssignment.Standard, LaneDraw = LaneDraw.WorldAthletics,
        }, new Random(7)).Single();
        var lane = heat.Places.ToDictionary(p => p.Key, p => p.Lane!.Value);
        // With eight lanes the draw puts seeds 1 to 4 in lanes 3 to 6, seeds 5 and 6 in lanes 7
        // and 8, and seeds 7 and 8 in lanes 1 and 2. Order within a group is random, so only the
        // sets are compared.
        Assert.Equal([3, 4, 5, 6], new[] { 1, 2, 3, 4 }.Select(k => lane[k]).Order());
        Assert.Equal([7, 8], new[] { 5, 6 }.Select(k => lane[k]).Order());
        Assert.Equal([1, 2], new[] { 7, 8 }.Select(k => lane[k]).Order());
    }

    [Theory]
    [InlineData(4, LaneAssignment.Random)]         // more heats than athletes
    [InlineData(1, LaneAssignment.Standard)]       // nine in one heat of eight lanes
    public void ImpossibleSeedingThrows(int heats, LaneAssignment lanes) =>
        Assert.Throws<SeedingException>(() => Seeder.Seed(
            Enumerable.Range(1, heats == 1 ? 9 : 3).ToList(),
            new SeedingOptions { HeatCount = heats, LaneAssignment = lanes }, new Random(0)));

    [Fact]
    public void LanePreferenceTables()
    {
        Assert.Equal([4, 5, 3, 6, 7, 8, 2, 1], LanePreferences.Default(8));
        // A valid table lists distinct lanes for the lane count; a repeated lane or a negative one
        // makes it invalid.
        Assert.True(LanePreferences.IsValid([3, 4, 5], 6));
        Assert.False(LanePreferences.IsValid([3, 4, 3], 6));
        Assert.False(LanePreferences.IsValid([3, -1], 6));
    }

    [Fact]
    public void FormulasForThreeHeatsIntoEight() =>
        Assert.Equal([(2, 2), (1, 5), (0, 8)], AdvancementFormulas.Options(3, 8).Select(r => (r.ByPlace, r.ByMark)));
}
