/*
 * Tests drive the athletes and seeding view models through a TestApp host, setting properties and
 * running commands as the UI would. Each test builds its own TestApp in a using block, adds
 * athletes with the Add helper, and checks both the view-model rows and the stored data in
 * app.Vm.Session.Data, so edits are shown to reach the model. Tests that delete set
 * app.Dialogs.Answer first to answer the confirmation. The seeding test fixes the session's random
 * source.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Tests.App;

public class AthletesTests
{
    /// <summary>Types a new athlete into the grid's blank row, cell by cell, as the user does.</summary>
    private static AthleteRowVm Add(AthletesViewModel vm, string last, string first, Gender gender, string birth, string team = "")
    {
        // The helper takes vm.Current as the new row, so it relies on this command making the
        // added blank row current.
        vm.AddAthleteCommand.Execute(null);
        var row = vm.Current!;
        row.LastName = last;
        row.FirstName = first;
        row.Gender = gender;
        // Birth is text: the tests give both a full date such as "12.03.2005" and a bare year such
        // as "2006".
        row.Birth = birth;
        row.Team = team;
        return row;
    }

    [Fact]
    public void AthletesAreAddedEditedFilteredEnteredAndDeleted()
    {
        using var app = new TestApp();
        // The entry checks below expect exactly one event choice, so one event is added first.
        app.Vm.Program!.AddEventCommand.Execute(null);
        var vm = app.Vm.Athletes!;
        var ivanov = Add(vm, "Иванов", "Иван", Gender.Male, "12.03.2005", "Динамо");
        ivanov.Bib = "7";
        var petrova = Add(vm, "Петрова", "Анна", Gender.Female, "2006");
        var data = app.Vm.Session!.Data;
        var stored = data.Athletes.Single(a => a.Id == ivanov.Id);
        // "12.03.2005" is read day first and stored as 12 March 2005; the bib stays the text "7",
        // and the team typed as "Динамо" is stored as a team id that TeamOf resolves back to that
        // name.
        Assert.Equal(("Иванов", "Иван", Gender.Male, new DateTime(2005, 3, 12), "7", "Динамо"),
            (stored.LastName, stored.FirstName, stored.Gender, stored.BirthDate!.Value, stored.Bib, data.TeamOf(stored.TeamId)!.Name));
        Assert.Equal(2, vm.Athletes.Count);

        // A blank last name is refused: the rule message goes to the status bar as an error and
        // the stored athlete keeps "Иванов".
        ivanov.LastName = " ";
        Assert.Equal(Strings.Rule_AthleteNameRequired, app.Vm.Status);
        Assert.True(app.Vm.StatusIsError);
        Assert.Equal("Иванов", app.Vm.Session!.Data.Athletes.Single(a => a.Id == ivanov.Id).LastName);
        // 31 February is no date; this error sits on the Birth cell instead of the status bar.
        ivanov.Birth = "31.02.2005";
        Assert.Equal(Strings.Error_Birth, ivanov.ErrorOf(nameof(AthleteRowVm.Birth)));

        // Each filter is cleared before the next is set, so each check sees one filter alone.
        vm.GenderFilter = Gender.Female;
        Assert.Equal(new[] { petrova.Id }, vm.Athletes.Select(r => r.Id));
        vm.GenderFilter = null;
        vm.Search = "Ив";
        Assert.Equal(new[] { ivanov.Id }, vm.Athletes.Select(r => r.Id));
        vm.Search = "";
        vm.BirthYearFilter = 2006;
        Assert.Equal(new[] { petrova.Id }, vm.Athletes.Select(r => r.Id));
        vm.BirthYearFilter = null;
        vm.SelectedTeam = vm.Teams.Single(t => t.Name == "Динамо");
        Assert.Equal(new[] { ivanov.Id }, vm.Athletes.Select(r => r.Id));
        vm.SelectedTeam = vm.Teams[0];

        // The athlete card: tick the event, give a seed mark (a malformed one first) and a rank.
        vm.Current = vm.Athletes.Single(r => r.Id == ivanov.Id);
        var choice = Assert.Single(vm.EventChoices);
        choice.IsEntered = true;
        choice.SeedMark = "abc";
        Assert.NotNull(choice.ErrorOf(nameof(EventChoiceVm.SeedMark)));
        // "11,05" uses a decimal comma and is stored as 11050, that is 11.05 counted in
        // thousandths.
        choice.SeedMark = "11,05";
        // The rank typed as "кмс" is stored upper-cased as "КМС".
        choice.Rank = "кмс";
        var entry = Assert.Single(app.Vm.Session!.Data.Entries);
        Assert.Equal((ivanov.Id, 11050L, "КМС"), (entry.AthleteId!.Value, entry.SeedMark!.Value.Value, entry.SportsRank));
        // EventFilter takes an event id; 0 clears it.
        vm.EventFilter = choice.EventId;
        Assert.Equal(new[] { ivanov.Id }, vm.Athletes.Select(r => r.Id));
        vm.EventFilter = 0;
        // The event made a long jump while the card is shown: its row follows the name and the mark kind.
        app.Vm.Program.Editor.Name = "Прыжок в длину";
        app.Vm.Program.Editor.Discipline = Discipline.LongJump;
        choice = Assert.Single(vm.EventChoices);
        Assert.Equal((true, MaskKind.Metres), (choice.Title.Contains("Прыжок в длину"), choice.Mask));

        vm.SetSelection(vm.Athletes.ToList());
        // With the confirmation declined nothing is deleted; both athletes remain until the answer
        // is true.
        app.Dialogs.Answer = false;
        vm.DeleteCommand.Execute(null);
        Assert.Equal(2, app.Vm.Session!.Data.Athletes.Count);
        app.Dialogs.Answer = true;
        vm.DeleteCommand.Execute(null);
        Assert.Empty(app.Vm.Session!.Data.Athletes);
        Assert.Empty(vm.Athletes);
    }

    [Fact]
    public void BulkSetsTeamAndGenderEntersAndNumbers()
    {
        using var app = new TestApp();
        app.Vm.Program!.AddEventCommand.Execute(null);
        var eventId = app.Vm.Session!.Data.Events.Single().Id;
        var vm = app.Vm.Athletes!;
        // Only Абрамов starts with a team; the bulk team below replaces it and fills the other
        // two.
        var rows = new[] { Add(vm, "Сидоров", "Пётр", Gender.Male, "2004"), Add(vm, "Абрамов", "Олег", Gender.Male, "2003", "Зенит"),
            Add(vm, "Борисова", "Ольга", Gender.Female, "2005") };
        vm.SetSelection(rows);
        vm.MassTeam = "Спартак";
        vm.SetTeamCommand.Execute(null);
        Assert.All(app.Vm.Session!.Data.Athletes, a => Assert.Equal("Спартак", app.Vm.Session.Data.TeamOf(a.TeamId)!.Name));

        // A mixed selection is offered no men's event; after setting the gender it is.
        Assert.Empty(vm.EventTargets);
        // Once all three are male, exactly one men's event target is offered.
        vm.MassGender = Gender.Male;
        vm.SetGenderCommand.Execute(null);
        Assert.All(app.Vm.Session!.Data.Athletes, a => Assert.Equal(Gender.Male, a.Gender));
        vm.SetSelection(vm.Athletes.ToList());
        vm.MassEvent = Assert.Single(vm.EventTargets).Value;
        vm.EnterCommand.Execute(null);
        Assert.Equal(3, app.Vm.Session!.Data.Entries.Count(e => e.EventId == eventId));
        vm.SetSelection(new[] { vm.Athletes.Single(r => r.Id == rows[0].Id) });
        // Only Сидоров is selected, so only his entry is removed.
        vm.UnenterCommand.Execute(null);
        Assert.DoesNotContain(app.Vm.Session!.Data.Entries, e => e.AthleteId == rows[0].Id);

        // A negative start number is refused with the status message.
        vm.BibStart = "-1";
        vm.AssignBibsCommand.Execute(null);
        Assert.Equal(Strings.Error_BibStart, app.Vm.Status);
        vm.BibStart = "101";
        // Sorted by last name from 101: Абрамов 101, Борисова 102, Сидоров 103. With three-digit
        // bibs the text order checked below matches the number order.
        vm.BibOrder = BibOrder.ByName;
        vm.AssignBibsCommand.Execute(null);
        Assert.Equal(new[] { "Абрамов", "Борисова", "Сидоров" },
            app.Vm.Session!.Data.Athletes.OrderBy(a => a.Bib).Select(a => a.LastName));
        Assert.Equal("101", app.Vm.Session!.Data.Athletes.Min(a => a.Bib));
    }

    [Fact]
    public void TeamsAreEditedMergedDeletedAndHoldRelays()
    {
        using var app = new TestApp();
        var vm = app.Vm.Athletes!;
        var a = Add(vm, "Иванов", "Иван", Gender.Male, "2005", "Динамо");
        var b = Add(vm, "Петров", "Пётр", Gender.Male, "2005");
        // The name is trimmed to "Зенит" and the new team becomes SelectedTeam.
        vm.NewTeamName = " Зенит ";
        vm.AddTeamCommand.Execute(null);
        var zenit = vm.SelectedTeam!;
        Assert.Equal("Зенит", zenit.Name);
        // An empty name is refused with an error on the Name cell.
        zenit.Name = "";
        Assert.Equal(Strings.Error_TeamName, zenit.ErrorOf(nameof(TeamRowVm.Name)));
        zenit.Name = "Зенит-2";
        zenit.ShortName = "ЗН";
        Assert.Equal(("Зенит-2", "ЗН"), app.Vm.Session!.Data.Teams.Where(t => t.Id == zenit.Id).Select(t => (t.Name, t.ShortName)).Single());

        // Athletes dropped on a team move there; dropped on "unattached" they leave it.
        vm.MoveToTeam(zenit, new[] { b.Id });
        Assert.Equal(zenit.Id, app.Vm.Session!.Data.Athletes.Single(x => x.Id == b.Id).TeamId);
        // The row's Athletes count follows the move.
        Assert.Equal(1, zenit.Athletes);

        // Two men's relays are lettered "А" and "Б" in the order added.
        vm.AddRelayCommand.Execute(Gender.Male);
        vm.AddRelayCommand.Execute(Gender.Male);
        Assert.Equal(new[] { "А", "Б" }, vm.Relays.Select(r => r.Designation));
        vm.Relays[1].Designation = "В";
        vm.Relays[1].Bib = "55";
        Assert.Equal(("В", "55"), app.Vm.Session!.Data.RelayTeams.Where(r => r.Id == vm.Relays[1].Id).Select(r => (r.Designation, r.Bib)).Single());
        vm.DeleteRelayCommand.Execute(vm.Relays[0]);
        Assert.Equal("В", Assert.Single(app.Vm.Session!.Data.RelayTeams).Designation);

        var dynamo = vm.Teams.Single(t => t.Name == "Динамо");
        vm.SetTeamSelection(new[] { dynamo, vm.Teams.Single(t => t.Id == zenit.Id) });
        // Merging keeps "Динамо", the first team selected, and moves every athlete and the relay
        // to it.
        vm.MergeTeamsCommand.Execute(null);
        var team = Assert.Single(app.Vm.Session!.Data.Teams);
        Assert.Equal("Динамо", team.Name);
        Assert.All(app.Vm.Session.Data.Athletes, x => Assert.Equal(team.Id, x.TeamId));
        Assert.Equal(team.Id, Assert.Single(app.Vm.Session.Data.RelayTeams).TeamId);

        // TeamRowVm.Unattached is the row id for "no team"; dropping an athlete on it clears
        // TeamId.
        vm.MoveToTeam(vm.Teams.Single(t => t.Id == TeamRowVm.Unattached), new[] { a.Id });
        Assert.Null(app.Vm.Session!.Data.Athletes.Single(x => x.Id == a.Id).TeamId);
        vm.SetTeamSelection(new[] { vm.Teams.Single(t => t.Id == team.Id) });
        // Deleting the last team leaves its athletes in place, unattached.
        vm.DeleteTeamsCommand.Execute(null);
        Assert.Empty(app.Vm.Session!.Data.Teams);
        Assert.All(app.Vm.Session.Data.Athletes, x => Assert.Null(x.TeamId));
    }

    [Fact]
    public void SeedingPlacesMovesUnseedsAndLocksOnceAResultExists()
    {
        using var app = new TestApp();
        var program = app.Vm.Program!;
        program.AddEventCommand.Execute(null);
        var vm = app.Vm.Athletes!;
        // Five male runners, all entered in the one event below.
        for (var i = 0; i < 5; i++) Add(vm, "Бегун" + i, "", Gender.Male, "2000");
        vm.SetSelection(vm.Athletes.ToList());
        vm.MassEvent = vm.EventTargets[0].Value;
        vm.EnterCommand.Execute(null);
        // A fixed seed makes every run of the test draw the same seeding.
        app.Vm.Session!.RandomFactory = () => new Random(1);
        program.SelectedRound = program.Rounds[0];
        program.Tab = ProgramTab.Seeding;
        var seeding = program.Seeding;
        Assert.Equal(5, seeding.Unseeded.Count);

        // HeatCount is text; "0" is refused with the status message.
        seeding.HeatCount = "0";
        seeding.SeedCommand.Execute(null);
        Assert.Equal(Strings.Error_HeatCount, app.Vm.Status);
        seeding.HeatCount = "2";
        // Five athletes in two heats are all seated and none is left unseeded.
        seeding.SeedCommand.Execute(null);
        Assert.Equal(2, seeding.Heats.Count);
        Assert.Empty(seeding.Unseeded);
        int Seated() => seeding.Heats.Sum(h => h.Slots.Count(s => !s.IsEmpty));
        Assert.Equal(5, Seated());

        // A dragged athlete lands in the lane dropped on; Alt+Up moves him a lane back, Alt+Left past heat 1 does nothing, Alt+Right a heat on.
        var slot = seeding.Heats[0].Slots.First(s => !s.IsEmpty);
        var entry = slot.Person!.EntryId;
        // The athlete is placed in lane 8 of heat 1.
        seeding.Place(new[] { entry }, seeding.Heats[0].HeatId, 8);
        // Shift takes a lane offset then a heat offset and returns the new slot, or null when
        // there is nowhere to go: lane 8 moves to 7, heat 1 has no heat before it, and heat +1
        // keeps lane 7.
        var moved = seeding.Shift(seeding.Heats[0].Slots.Single(s => s.Lane == 8), -1, 0)!;
        Assert.Null(seeding.Shift(moved, 0, -1));
        moved = seeding.Shift(moved, 0, 1)!;
        Assert.Equal((seeding.Heats[1].HeatId, 7, entry), (moved.HeatId, moved.Lane, moved.Person!.EntryId));

        // Unseeding puts the entry back in the unseeded list.
        seeding.UnseedSlotCommand.Execute(moved);
        Assert.Equal(entry, Assert.Single(seeding.Unseeded).EntryId);
        seeding.AddHeatCommand.Execute(null);
        Assert.Equal(3, seeding.Heats.Count);
        // The added third heat is empty, so deleting it leaves the two seeded heats as they were.
        seeding.DeleteHeatCommand.Execute(seeding.Heats[2]);
        Assert.Equal(2, seeding.Heats.Count);
        // The unseeded entry goes back into a free lane, seating all five again.
        seeding.PlaceInFreeLanes(new[] { entry });
        Assert.Empty(seeding.Unseeded);
        Assert.Equal(5, Seated());
        // Clearing removes the heats entirely and unseeds all five.
        seeding.ClearCommand.Execute(null);
        Assert.Empty(seeding.Heats);
        Assert.Equal(5, seeding.Unseeded.Count);

        // Once a mark is in, the seeding is locked and says why.
        seeding.SeedCommand.Execute(null);
        program.Tab = ProgramTab.Results;
        // Typing a mark for the first result row counts as a result for the round.
        program.Results.Rows[0].Mark = "11,20";
        Assert.False(seeding.CanEdit);
        Assert.Equal(Strings.Seeding_Locked, seeding.Hint);
        Assert.False(seeding.SeedCommand.CanExecute(null));
        // Seeding from the program view is refused as well, with the rule message in the status
        // bar.
        program.SeedRoundCommand.Execute(program.Rounds[0]);
        Assert.Equal(Strings.Rule_CannotSeedRoundWithResults, app.Vm.Status);
    }
}
