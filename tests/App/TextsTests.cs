using AthleticsManager.App.Protocols;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Seeding;
using AthleticsManager.Data.Operations;
using AthleticsManager.Exchange.Entries;

namespace AthleticsManager.Tests.App;

public class TextsTests
{
    private static readonly MarkFormatOptions Ru = MarkFormatOptions.Russian;

    private static IEnumerable<string> Names<T>() where T : struct, Enum
        => Enum.GetValues<T>().Select(v => Texts.Enum(v) == v.ToString() ? $"{typeof(T).Name}_{v}" : "").Where(s => s.Length > 0);

    [Fact]
    public void EveryEnumValueRuleAndIssueHasAText()
    {
        var missing = Names<Gender>().Concat(Names<Discipline>()).Concat(Names<Timing>())
            .Concat(Names<LaneDraw>()).Concat(Names<LaneAssignment>()).Concat(Names<HeatAssignment>()).Concat(Names<HeatOrder>())
            .Concat(Names<NextRoundRanking>()).Concat(Names<BibOrder>()).Concat(Names<CombinedEventType>())
            .Concat(Names<RoundState>()).Concat(Names<MappingState>()).Concat(Names<BackupReason>())
            .Concat(Names<OrientationChoice>()).Concat(Names<NameStyle>()).Concat(Names<BirthStyle>()).Concat(Names<RoundsLayout>())
            .Concat(Enum.GetValues<ResultStatus>().Where(s => s != ResultStatus.OK && Texts.Status(s) == s.ToString()).Select(s => "Status_" + s))
            .Concat(Enum.GetValues<RuleCode>().Where(c => Texts.Rule(new RuleViolation(c, 1, 2)).StartsWith(c.ToString())).Select(c => "Rule_" + c))
            .Concat(Enum.GetValues<ImportIssueCode>().Where(c => c != ImportIssueCode.Rule
                && Texts.ImportIssue(new ImportIssue(1, ImportSeverity.Error, c, null, "a", 2)) == c.ToString()).Select(c => "ImportIssue_" + c));
        Assert.Empty(missing);
    }

    [Theory]
    [InlineData("н/я", ResultStatus.DNS)]
    [InlineData(" DNF ", ResultStatus.DNF)]
    [InlineData("дк", ResultStatus.DQ)]
    [InlineData("nh", ResultStatus.NM)]
    [InlineData("снят", ResultStatus.SCR)]
    [InlineData("10,52", null)]
    [InlineData("", null)]
    public void ParseStatusReadsTheStatusWords(string text, ResultStatus? expected)
        => Assert.Equal(expected, Texts.ParseStatus(text));

    [Fact]
    public void ShownStatusReadsBack()
    {
        Assert.Equal("", Texts.Status(ResultStatus.OK));
        foreach (var s in Enum.GetValues<ResultStatus>().Where(s => s != ResultStatus.OK))
            Assert.Equal(s, Texts.ParseStatus(Texts.Status(s)));
    }

    [Theory]
    [InlineData("", true, null, null)]
    [InlineData("2005", true, null, 2005)]
    [InlineData("01.03.2005", true, "2005-03-01", null)]
    [InlineData("01.03", false, null, null)]
    [InlineData("1850", false, null, null)]
    [InlineData("31.02.2005", false, null, null)]
    public void TryParseBirth(string text, bool ok, string? date, int? year)
    {
        Assert.Equal(ok, Texts.TryParseBirth(text, out var d, out var y));
        Assert.Equal(date is null ? null : DateTime.Parse(date), d);
        Assert.Equal(year, y);
    }

    [Theory]
    [InlineData("+1,2", true, "1.2")]
    [InlineData("−0.5", true, "-0.5")]
    [InlineData("", true, null)]
    [InlineData("1,25", false, null)]
    [InlineData("ветер", false, null)]
    public void TryParseWind(string text, bool ok, string? wind)
    {
        Assert.Equal(ok, Texts.TryParseWind(text, out var w));
        Assert.Equal(wind is null ? null : decimal.Parse(wind, System.Globalization.CultureInfo.InvariantCulture), w);
    }

    [Fact]
    public void WindAndReactionReadBackWhatTheyShow()
    {
        Assert.Equal("+1,2", Texts.Wind(1.2m, Ru));
        Assert.Equal("-0,5", Texts.Wind(-0.5m, Ru));
        Assert.Equal("", Texts.Wind(null, Ru));
        Assert.True(Texts.TryParseWind(Texts.Wind(-0.5m, Ru), out var w) && w == -0.5m);
        Assert.Equal("0,153", Texts.Reaction(153));
        Assert.True(Texts.TryParseReaction(Texts.Reaction(153), out var ms) && ms == 153);
        Assert.True(Texts.TryParseReaction("", out ms) && ms is null);
        Assert.False(Texts.TryParseReaction("0,1534", out _));
    }

    [Theory]
    [InlineData("x", AttemptOutcome.Foul, null)]
    [InlineData("–", AttemptOutcome.Pass, null)]
    [InlineData("7,45", AttemptOutcome.Valid, 7450L)]
    public void TryParseAttemptReadsMarkFoulOrPass(string text, AttemptOutcome outcome, long? mm)
    {
        Assert.True(Texts.TryParseAttempt(text, MarkKind.Distance, out var a));
        Assert.Equal(outcome, a!.Value.Outcome);
        Assert.Equal(mm, a.Value.Mark?.Value);
        Assert.Equal(text, Texts.Attempt(a.Value, Ru), ignoreCase: true);
    }

    [Fact]
    public void TryParseAttemptTakesEmptyAsNoneAndRefusesJunk()
    {
        Assert.True(Texts.TryParseAttempt(" ", MarkKind.Distance, out var a) && a is null);
        Assert.False(Texts.TryParseAttempt("семь", MarkKind.Distance, out _));
    }

    [Fact]
    public void SortKeysPutTheBestFirstAndBlanksLast()
    {
        Assert.True(Texts.MarkKey(new Mark(MarkKind.Time, 10_500)) < Texts.MarkKey(new Mark(MarkKind.Time, 10_600)));
        Assert.True(Texts.MarkKey(new Mark(MarkKind.Distance, 7_000)) < Texts.MarkKey(new Mark(MarkKind.Distance, 6_000)));
        Assert.Equal(long.MaxValue, Texts.MarkKey(null));
        Assert.Equal(12, Texts.BibKey("12А"));
        Assert.Equal(int.MaxValue, Texts.BibKey(""));
    }

    [Fact]
    public void BatchListsRefusalsWithTheirRuleAndCountsTheRest()
    {
        var result = new BatchResult();
        for (var i = 1; i <= 12; i++) result.Skipped.Add((i, new RuleViolation(RuleCode.LaneOutOfRange, 9, 8)));
        var lines = Texts.Batch("заявка", result, id => "№" + id).Split(Environment.NewLine);
        Assert.Equal(13, lines.Length);
        Assert.StartsWith("№1 — ", lines[2]);
        Assert.Contains("9", lines[2]);
        Assert.Contains("8", lines[2]);
        Assert.EndsWith("2", lines[^1]);
    }

    [Fact]
    public void BadMarkNamesItsField()
        => Assert.Contains("личный рекорд",
            Texts.ImportIssue(new ImportIssue(3, ImportSeverity.Warning, ImportIssueCode.BadMark, null, "7,7,7", "pb")));
}
