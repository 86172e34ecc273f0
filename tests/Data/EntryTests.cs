/*
 * Tests entry operations on a real file. It covers finding teams by name, saving athletes, relay
 * teams with successive designations, relay entries and leg assignment, and the cascade when a
 * team is deleted. It also checks that Enter, Unenter and UpdateAthletes report refused items with
 * a rule code instead of failing.
 */
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class EntryTests
{
    [Fact]
    public void TeamsAthletesAndRelayTeams()
    {
        using var f = new DataFile();
        var dinamo = f.Run(w => EntryOperations.FindOrCreateTeam(w, "Динамо"))!.Value;
        // The lookup ignores surrounding spaces and letter case, so it returns the existing team's
        // id instead of a new one.
        Assert.Equal(dinamo, f.Run(w => EntryOperations.FindOrCreateTeam(w, " динамо ")));
        var a = f.Athlete("Алексеев", teamId: dinamo);
        // A blank last name makes the save throw RuleException, which passes out through Run.
        Assert.Throws<RuleException>(() => f.Athlete(" "));

        var relays = f.Run(w => new[] { EntryOperations.CreateRelayTeam(w, dinamo, Gender.Male), EntryOperations.CreateRelayTeam(w, dinamo, Gender.Male) });
        // Two relay teams of one club and gender get the letters "А" and "Б" in creation order.
        Assert.Equal(["А", "Б"], relays.Select(r => r.Designation));
        var relay = f.Run(w => EventOperations.Create(w, new Event { Name = "4×100 м", Discipline = Discipline.Track, Distance = 400, IsRelay = true, RelayLegs = 4 }, []));
        Assert.Equal(1, f.Run(w => EntryOperations.EnterRelays(w, relay.Id, [relays[0].Id])).Done);
        var entry = f.Data.Entries.Single();
        f.Run(w => EntryOperations.SetRelayLeg(w, entry.Id, 1, a));
        f.Run(w => EntryOperations.SetRelayLeg(w, entry.Id, 3, a));
        // Setting leg 3 with the same athlete leaves a single membership, at leg 3, instead of one
        // for each leg.
        Assert.Equal([(3, a)], f.Data.RelayMembers.Select(m => (m.Leg, m.AthleteId)));

        // A deleted team leaves its athletes without a team and takes its relay teams (and their entries) along.
        f.Run(w => w.DeleteTeam(dinamo));
        var d = f.Data;
        // The athlete remains with TeamId null, while the relay teams, their entry and its legs
        // are all gone.
        Assert.Equal(((long?)null, 0, 0, 0), (d.Athletes.First(x => x.Id == a).TeamId, d.RelayTeams.Count, d.Entries.Count, d.RelayMembers.Count));
    }

    [Fact]
    public void Enter_SkipsWithAReason_AndAWithdrawalOrGenderChangeIsRefusedOnceAResultExists()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100);
        var other = f.Event("200 м", Discipline.Track, 200);
        var man = f.Athlete("Иванов");
        var woman = f.Athlete("Петрова", Gender.Female);
        f.Run(w => EntryOperations.Enter(w, other.Id, [man]));
        var r = f.Run(w => EntryOperations.Enter(w, ev.Id, [man, woman, man]));
        // The repeated man in the list is entered once and is not counted as skipped. Only the
        // woman is skipped, with GenderMismatch. His entry in the other event does not stop this
        // one.
        Assert.Equal((1, woman, RuleCode.GenderMismatch), (r.Done, r.Skipped.Single().Id, r.Skipped.Single().Reason.Code));

        var entry = f.Data.EntriesOf(ev).Single();
        var p = f.Seed(f.Data.RoundsOf(ev).Single()).Single();
        f.Run(w => ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, 10500)));
        var u = f.Run(w => EntryOperations.Unenter(w, [entry.Id]));
        // The seeded entry is reported as skipped with CannotUnenterSeeded instead of causing an
        // exception.
        Assert.Equal((0, RuleCode.CannotUnenterSeeded), (u.Done, u.Skipped.Single().Reason.Code));
        // A change of gender that the seeded entry refuses leaves his other entry in place too.
        var g = f.Run(w => EntryOperations.UpdateAthletes(w, [man], a => a.Gender = Gender.Female));
        // Done is 0 and both entries remain, so the refused gender change is not applied to him at
        // all.
        Assert.Equal((0, 2), (g.Done, f.Data.Entries.Count));
    }
}
