/*
 * Tests CompetitionRules checks. Most return null when an action is allowed and otherwise a
 * violation whose Code names the broken rule. ValidateEvent and ValidateAthlete instead return
 * every violation found. The cases cover seeding refused once results exist, event name and number
 * checks, entering athletes and relay teams by gender and duplicate entry, and withdrawal of a
 * seeded entry.
 */
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;

namespace AthleticsManager.Tests.Core;

public class RulesTests
{
    private static readonly Event Men100 = new() { Id = 1, Number = 1, Name = "100 м", Gender = Gender.Male };
    private static readonly Event Relay = new() { Id = 2, Number = 2, Name = "4x100", Gender = Gender.Female, IsRelay = true };
    private static readonly Athlete Man = new() { Id = 7, LastName = "Иванов", Gender = Gender.Male };

    [Fact]
    public void SeedingRefusedOnceAResultExists()
    {
        var seeded = new Performance { EntryId = 1, HeatId = 1 };
        // A performance with only a heat does not block seeding. A mark, or a DNS status even on a
        // performance without a heat, does.
        Assert.Null(CompetitionRules.CanSeed([seeded]));
        Assert.Equal(RuleCode.CannotSeedRoundWithResults,
            CompetitionRules.CanSeed([seeded, new Performance { Mark = Mark.Seconds(10.5) }])?.Code);
        Assert.Equal(RuleCode.CannotSeedRoundWithResults,
            CompetitionRules.CanSeed([new Performance { Status = ResultStatus.DNS }])?.Code);
    }

    [Fact]
    public void EventAndAthleteValidation()
    {
        Assert.Empty(CompetitionRules.ValidateEvent(Men100, [Men100, Relay]));
        // A blank name counts as missing, and number 2 clashes with the relay; both violations
        // come back in this order. Men100 passes against a list that contains itself, so the event
        // is not counted against itself.
        Assert.Equal([RuleCode.EventNameRequired, RuleCode.EventNumberNotUnique],
            CompetitionRules.ValidateEvent(new Event { Id = 3, Number = 2, Name = " " }, [Men100, Relay]).Select(v => v.Code));
        Assert.Equal(RuleCode.AthleteNameRequired, Assert.Single(CompetitionRules.ValidateAthlete(new Athlete())).Code);
    }

    [Fact]
    public void EnteringAthletes()
    {
        var mixed = new Event { Id = 4, Gender = Gender.Mixed };
        // A mixed event takes either gender, and an individual athlete cannot enter a relay. A
        // duplicate is found by matching EventId and AthleteId in the existing entries.
        Assert.Null(CompetitionRules.CanEnter(Man, mixed, []));
        Assert.Equal(RuleCode.RelayTeamRequired, CompetitionRules.CanEnter(Man, Relay, [])?.Code);
        Assert.Equal(RuleCode.GenderMismatch,
            CompetitionRules.CanEnter(new Athlete { Id = 8, Gender = Gender.Female }, Men100, [])?.Code);
        Assert.Equal(RuleCode.AlreadyEntered,
            CompetitionRules.CanEnter(Man, Men100, [new Entry { EventId = 1, AthleteId = 7 }])?.Code);
    }

    [Fact]
    public void EnteringRelayTeams()
    {
        var team = new RelayTeam { Id = 5, Gender = Gender.Female };
        // An entry of another team in the same relay event does not block this one; an entry with
        // the same RelayTeamId does.
        Assert.Null(CompetitionRules.CanEnter(team, Relay, [new Entry { EventId = 2, RelayTeamId = 6 }]));
        Assert.Equal(RuleCode.GenderMismatch,
            CompetitionRules.CanEnter(new RelayTeam { Id = 6, Gender = Gender.Male }, Relay, [])?.Code);
        Assert.Equal(RuleCode.AlreadyEntered,
            CompetitionRules.CanEnter(team, Relay, [new Entry { EventId = 2, RelayTeamId = 5 }])?.Code);
    }

    [Fact]
    public void SeededEntryCannotBeWithdrawn()
    {
        var entry = new Entry { Id = 9, EventId = 1, AthleteId = 7 };
        // Withdrawal is refused when a performance of this entry id has a heat; a performance of
        // another entry does not count.
        Assert.Null(CompetitionRules.CanUnenter(entry, [new Performance { EntryId = 10 }]));
        Assert.Equal(RuleCode.CannotUnenterSeeded,
            CompetitionRules.CanUnenter(entry, [new Performance { EntryId = 9, HeatId = 1 }])?.Code);
    }
}
