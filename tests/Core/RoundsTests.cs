/*
 * Tests RoundCalculator standings for track heats and vertical jumps. Run builds a performance
 * whose Id, entry id and lane all equal the given id, with a time in seconds or no mark. Calc runs
 * the calculator over two fixed heats and turns qualification on only when the rule yields at
 * least one qualifier for two heats. The cases cover shared places and their manual split, where
 * statuses and missing marks go, qualification by heat place and by mark with an
 * out-of-competition runner skipped, a qualifying standard, an unresolved tie at the last spot,
 * and high-jump count-back.
 */
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;

namespace AthleticsManager.Tests.Core;

public class RoundsTests
{
    private static Performance Run(long id, double? seconds, long heat = 1, ResultStatus status = ResultStatus.OK) =>
        new() { Id = id, EntryId = id, HeatId = heat, Lane = (int)id, Status = status, Mark = seconds is { } s ? Mark.Seconds(s) : null };

    private static readonly Heat[] TwoHeats = [new() { Id = 1, Number = 1 }, new() { Id = 2, Number = 2 }];

    private static RoundStandings Calc(Round round, params Performance[] ps) => Calc(new Event(), round, _ => false, ps);

    private static RoundStandings Calc(Event ev, Round round, Func<long, bool> ineligible, params Performance[] ps) =>
        RoundCalculator.Calculate(ev, round, TwoHeats, ps, ineligible, round.Advancement.Total(2) > 0);

    [Fact]
    public void HeatFinalTieIsSharedUntilAPlaceOverrideSplitsIt()
    {
        Performance[] ps = [Run(1, 10.5), Run(2, 10.6), Run(3, 10.6), Run(4, 10.7)];
        var tied = Calc(new Round(), ps);
        // The two 10.6 runners share place 2 and the next runner gets 4, not 3. TieFrom and
        // HeatTieTo record the span 2..3, and the tie counts as unresolved.
        Assert.Equal(new int?[] { 1, 2, 2, 4 }, tied.Lines.Select(l => l.Place));
        Assert.Equal((2, 3), (tied.Lines[1].TieFrom!.Value, tied.Lines[2].HeatTieTo!.Value));
        Assert.True(tied.HasUnresolvedTies);

        // Giving one tied runner PlaceOverride 2 puts Id 3 before Id 2 with distinct places 2 and
        // 3. Id 2's line still keeps TieFrom 2, and no unresolved tie is left.
        ps[2].PlaceOverride = 2;
        var split = Calc(new Round(), ps);
        Assert.Equal(new long[] { 1, 3, 2, 4 }, split.Lines.Select(l => l.Performance.Id));
        Assert.Equal(new int?[] { 1, 2, 3, 4 }, split.Lines.Select(l => l.Place));
        Assert.Equal(new int?[] { 1, 2, 3, 4 }, split.Lines.Select(l => l.HeatPlace));
        Assert.Equal(2, split.Lines[2].TieFrom);
        Assert.False(split.HasUnresolvedTies);
    }

    [Fact]
    public void StatusesComeAfterMarksWithoutPlace()
    {
        var s = Calc(new Round(), Run(1, 10, status: ResultStatus.DNS), Run(2, 10.7), Run(3, 10.1, status: ResultStatus.DQ),
            Run(4, null), Run(5, 10.5));
        // Marked runners come first, fastest first. The runner with no mark follows, then DNS and
        // DQ, none of them with a place. The DQ line also drops its mark, even though a time was
        // set.
        Assert.Equal(new long[] { 5, 2, 4, 1, 3 }, s.Lines.Select(l => l.Performance.Id));
        Assert.Equal(new int?[] { 1, 2, null, null, null }, s.Lines.Select(l => l.Place));
        Assert.Null(s.Lines[4].Mark);
    }

    [Theory]
    [InlineData(NextRoundRanking.Mark, new long[] { 1, 3, 4, 8, 6, 7 })]
    [InlineData(NextRoundRanking.PlaceThenMark, new long[] { 1, 8, 3, 6, 4, 7 })]
    public void QualifiesByPlaceThenByMarkSkippingOutOfCompetition(NextRoundRanking ranking, long[] expected)
    {
        var round = new Round { Advancement = new AdvancementRule { ByPlace = 2, ByMark = 2 }, NextRoundRanking = ranking };
        // Runner 2 is out of competition: it keeps place 2 but gets no qualification, so heat 1's
        // second place-qualifier is runner 3. Heat winners 1 and 8 and seconds 3 and 6 go by
        // place. The best remaining times, 4 (10.3) and 7 (10.5), go by mark. The ranking option
        // only changes the order of QualifiedEntryIds: pure time, or winners, then seconds, then
        // by mark.
        var s = Calc(new Event(), round, id => id == 2,
            Run(1, 10.0), Run(2, 10.1), Run(3, 10.2), Run(4, 10.3), Run(5, 10.9),
            Run(6, 10.4, 2), Run(7, 10.5, 2), Run(8, 10.35, 2), Run(9, 10.8, 2));
        Assert.Equal(expected, s.QualifiedEntryIds);
        var byId = s.Lines.ToDictionary(l => l.Performance.Id);
        Assert.Equal((2, 2, (Qualification?)null), (byId[2].Place!.Value, byId[2].HeatPlace!.Value, byId[2].Qualification));
        Assert.Equal(Qualification.ByPlace, byId[3].Qualification);
        Assert.Equal(Qualification.ByMark, byId[7].Qualification);
        Assert.Empty(s.TiedAtCutoffEntryIds);
    }

    [Fact]
    public void AllWhoMeetTheStandardGoThroughAndTheBestFillUpToByMark()
    {
        Performance[] ps = [Run(1, 10.0), Run(2, 10.3), Run(3, 10.4), Run(4, 10.5, 2), Run(5, 10.2, 2)];
        // Runners 1 (10.0), 5 (10.2) and 2 (10.3) meet the 10.3 standard and carry ByPlace. With
        // ByMark 4, the best other time, runner 3 at 10.4, fills the fourth spot. With ByMark 2
        // all three still go through, so those meeting the standard can exceed ByMark.
        var round = new Round { Advancement = new AdvancementRule { ByMark = 4 }, QualifyingStandard = Mark.Seconds(10.3) };
        var s = Calc(round, ps);
        Assert.Equal(new long[] { 1, 5, 2, 3 }, s.QualifiedEntryIds);
        Assert.Equal([Qualification.ByPlace, Qualification.ByMark], s.Lines.Where(l => l.Performance.Id is 2 or 3).Select(l => l.Qualification));

        round.Advancement = new AdvancementRule { ByMark = 2 };
        Assert.Equal(new long[] { 1, 5, 2 }, Calc(round, ps).QualifiedEntryIds);
    }

    [Fact]
    public void TieAtTheLastSpotIsReportedNotGuessed()
    {
        var round = new Round { Advancement = new AdvancementRule { ByPlace = 1, ByMark = 1 } };
        // Winners 1 and 3 go by place. Runners 2 and 4 both ran 10.4 for the single ByMark spot,
        // so neither is picked and both are listed in TiedAtCutoffEntryIds.
        var s = Calc(round, Run(1, 10.0), Run(2, 10.4), Run(3, 10.2, 2), Run(4, 10.4, 2));
        Assert.Equal(new long[] { 1, 3 }, s.QualifiedEntryIds);
        Assert.Equal(new long[] { 2, 4 }, s.TiedAtCutoffEntryIds);
    }

    [Fact]
    public void VerticalRanksByFailuresAtBestThenInTotal()
    {
        Performance Jump(long id, params string[] symbols) => new()
        {
            Id = id, EntryId = id, HeatId = 1,
            VerticalAttempts = symbols.Select((t, i) => (new Mark(MarkKind.Height, 1800 + 50 * i), t)).ToList(),
        };
        // Heights are 1800, 1850 and 1900 by attempt index, and every jumper misses 1900 three
        // times. Jumper 4 cleared 1850 with no misses anywhere. Jumper 2 had none at 1850 but one
        // earlier. Jumpers 1 and 5 each have one miss at 1850 and one in total, so they share
        // third. Jumper 3, with two misses, is fifth, and jumper 6 cleared nothing and gets no
        // place. The leading mark is the best cleared height, 1850.
        var s = Calc(new Event { Discipline = Discipline.HighJump }, new Round(), _ => false,
            Jump(1, "O", "XO", "XXX"), Jump(2, "XO", "O", "XXX"), Jump(3, "XO", "XO", "XXX"),
            Jump(4, "O", "O", "XXX"), Jump(5, "O", "XO", "XXX"), Jump(6, "XXX"));
        Assert.Equal(new long[] { 4, 2, 1, 5, 3, 6 }, s.Lines.Select(l => l.Performance.Id));
        Assert.Equal(new int?[] { 1, 2, 3, 3, 5, null }, s.Lines.Select(l => l.Place));
        Assert.Equal(1850, s.Lines[0].Mark!.Value.Value);
    }
}
