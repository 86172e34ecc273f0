using AthleticsManager.App.Protocols;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Seeding;
using AthleticsManager.Data.Operations;
using AthleticsManager.Exchange.Entries;

namespace AthleticsManager.Tests.App;

public class TextsTests
{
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

    [Fact]
    public void ShownStatusReadsBack()
    {
        Assert.Equal("", Texts.Status(ResultStatus.OK));
        foreach (var s in Enum.GetValues<ResultStatus>().Where(s => s != ResultStatus.OK))
            Assert.Equal(s, Texts.ParseStatus(Texts.Status(s)));
    }
}
