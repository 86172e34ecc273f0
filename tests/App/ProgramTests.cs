/*
 * Exercises the competition and programme view models through a TestApp: competition details and
 * their persistence; the event list with filters, times, seeding and deletion; the event editor
 * with rounds, records and norms; and the entry list, including relays. AddEvent adds an event
 * through the programme, sets its name and discipline in the editor, then saves the given athletes
 * with the event's gender and enters them. Most checks read the session data back to confirm that
 * an edit in a view model reached the model.
 */
using System.Globalization;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Seeding;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.App;

public class ProgramTests
{
    /// <summary>An event added through the programme, renamed in the editor, with the given athletes entered.</summary>
    private static EventEditorViewModel AddEvent(TestApp app, string name, Discipline discipline = Discipline.Track,
        params string[] athletes)
    {
        var p = app.Vm.Program!;
        p.AddEventCommand.Execute(null);
        p.Editor.Name = name;
        p.Editor.Discipline = discipline;
        // Each athlete is saved in its own Session.Run call, then all are entered by id; with no
        // names given, an empty list is entered.
        foreach (var last in athletes)
            app.Vm.Session!.Run("", w => EntryOperations.SaveAthlete(w,
                new Athlete { LastName = last, FirstName = "И", Gender = p.CurrentEvent!.Gender, BirthYear = 2000 }));
        p.Entries.Enter(app.Vm.Session!.Data.Athletes.Where(a => athletes.Contains(a.LastName)).Select(a => a.Id).ToList());
        return p.Editor;
    }

    [Fact]
    public void CompetitionDetailsSurviveReopeningAndABadLaneTableIsRefused()
    {
        using var app = new TestApp();
        var c = app.Vm.Competition!;
        c.Name = "Кубок города";
        c.StartDate = new DateTime(2025, 6, 1);
        c.AddJudgeCommand.Execute(null);
        c.Judges[0].Name = "Петров";
        c.Judges[0].Role = "Стартер";
        // Undoing a second judge while a blank row is open takes his row away, not the blank one.
        c.AddJudgeCommand.Execute(null);
        c.Judges[1].Name = "Сидоров";
        c.AddJudgeCommand.Execute(null);
        app.Vm.UndoCommand.Execute(null);
        Assert.Equal(["Петров", ""], c.Judges.Select(j => j.Name));
        // Two places are added; values left unset read back as "0" after reopening.
        c.AddPlaceCommand.Execute(null);
        c.AddPlaceCommand.Execute(null);
        c.PointRows[0].Individual = "5";
        c.PointRows[1].Relay = "2.5";
        c.MaxIndividual = "3";
        c.CrossScorers = "4";
        c.RussianFormat = false;
        c.TimeDecimals = 3;
        c.DefaultLaneDraw = LaneDraw.WorldAthletics;
        // Spaces, dashes, semicolons and commas all separate lanes, and the table is saved as
        // "3,4,2,5,1,6".
        c.LaneTables.Single(t => t.Lanes == 6).Table = "3 4-2;5,1 6";
        var logo = Path.Combine(app.Paths.Home, "logo.png");
        File.WriteAllBytes(logo, [1, 2, 3]);
        app.Dialogs.File = logo;
        // The logo file comes from the open dialog and goes to the right-hand slot as raw bytes.
        c.LoadLogoCommand.Execute("right");

        var bad = c.LaneTables.Single(t => t.Lanes == 4);
        // For 4 lanes, "1,1,5" repeats a lane and names lane 5, so the field shows
        // Error_LaneTable; it is cleared before the file is reopened.
        bad.Table = "1,1,5";
        Assert.Equal(string.Format(CultureInfo.CurrentCulture, Strings.Error_LaneTable, 4), bad.ErrorOf(nameof(bad.Table)));
        bad.Table = "";

        var file = app.Vm.CurrentFile!;
        // Closing and reopening the same file shows which fields were written to it.
        app.Vm.CloseCommand.Execute(null);
        app.Dialogs.File = file;
        app.Vm.OpenCommand.Execute(null);
        c = app.Vm.Competition!;
        Assert.Equal(("Кубок города", new DateTime(2025, 6, 1)), (c.Name, c.StartDate));
        Assert.Equal(("Стартер", "Петров"), (c.Judges[0].Role, c.Judges[0].Name));
        Assert.Equal(["5", "0", "0", "2.5"], c.PointRows.SelectMany(r => new[] { r.Individual, r.Relay }));
        Assert.Equal(("3", "4", "2"), (c.MaxIndividual, c.CrossScorers, c.CrossDisplacers));
        Assert.Equal((false, 3, LaneDraw.WorldAthletics), (c.RussianFormat, c.TimeDecimals, c.DefaultLaneDraw));
        Assert.Equal("3,4,2,5,1,6", c.LaneTables.Single(t => t.Lanes == 6).Table);
        Assert.Equal([1, 2, 3], c.LogoRight);
        // With 3 time decimals and RussianFormat off, the sample contains "10.521".
        Assert.Contains("10.521", c.FormatSample);
    }

    [Fact]
    public void ProgrammeAddsFiltersTimesSeedsRenumbersAndDeletes()
    {
        using var app = new TestApp();
        var p = app.Vm.Program!;
        AddEvent(app, "Бег 100 м", Discipline.Track, "Иванов", "Петров");
        // With the list filtered to women, a newly added event takes the female gender.
        p.GenderFilter = Gender.Female;
        AddEvent(app, "Прыжок в длину", Discipline.LongJump);
        Assert.Equal(Gender.Female, p.CurrentEvent!.Gender);
        p.GenderFilter = null;
        Assert.Equal(2, p.Rounds.Count);

        p.Search = "длин";
        Assert.Equal("Прыжок в длину", Assert.Single(p.Rounds).EventName);
        p.Search = "1";
        Assert.Equal("Бег 100 м", Assert.Single(p.Rounds).EventName);
        p.Search = "";

        var jump = p.Rounds.Single(r => r.EventNumber == 2);
        // The date is day and month in the current year; a 25:00 start is refused, while 10:30 is
        // stored as 10:30 on 2 June.
        jump.Date = "02.06";
        jump.Time = "25:00";
        Assert.Equal(Strings.Error_Time, jump.ErrorOf(nameof(jump.Time)));
        jump.Time = "10:30";
        Assert.Equal(new DateTime(DateTime.Today.Year, 6, 2, 10, 30, 0), app.Vm.Session!.Data.Rounds.Single(r => r.Id == jump.RoundId).StartTime);

        // After renumbering, the long jump is event 1.
        p.RenumberCommand.Execute(null);
        Assert.Equal(["Прыжок в длину", "Бег 100 м"], p.Rounds.OrderBy(r => r.EventNumber).Select(r => r.EventName));

        var run = p.Rounds.Single(r => r.EventName == "Бег 100 м");
        p.SeedRoundCommand.Execute(run);
        Assert.Equal(RoundState.Seeded, run.State);
        p.ClearRoundCommand.Execute(run);
        Assert.Equal(RoundState.NotSeeded, run.State);
        // Seeding both selected rounds sets an error status but still seeds the 100 m round.
        p.SetSelection(new[] { run, jump });
        p.SeedSelectedCommand.Execute(null);
        Assert.True(app.Vm.StatusIsError);
        Assert.Equal(RoundState.Seeded, run.State);

        p.OpenResultsCommand.Execute(run);
        Assert.Equal((run, ProgramTab.Results), (p.SelectedRound, p.Tab));
        p.OpenSeedingCommand.Execute(jump);
        Assert.Equal((jump, ProgramTab.Seeding), (p.SelectedRound, p.Tab));

        // Deleting asks for confirmation; when it is refused, both rounds stay.
        app.Dialogs.Answer = false;
        p.DeleteEventCommand.Execute(run);
        Assert.Equal(2, p.Rounds.Count);
        app.Dialogs.Answer = true;
        p.DeleteEventCommand.Execute(run);
        Assert.Equal("Прыжок в длину", Assert.Single(p.Rounds).EventName);
    }

    [Fact]
    public void EventParametersRoundsRecordsAndNormsAreSaved()
    {
        using var app = new TestApp();
        var p = app.Vm.Program!;
        var e = AddEvent(app, "Прыжок в длину", Discipline.LongJump);
        // Made a long jump, the new event's round takes a jump's defaults: 6 attempts, 12 places.
        var added = app.Vm.Session!.Data.Rounds.Single();
        Assert.Equal((6, 12), (added.Attempts, added.Seeding.Lanes));
        // Two rounds get the names qualification and final; the editor's round fields set below
        // are read back from the first round.
        e.Gender = Gender.Female;
        e.RoundCount = 2;
        Assert.Equal(["Квалификация", "Финал"], e.RoundRows.Select(r => r.Name));
        e.RoundRows[0].Weather = "ясно";
        e.LaneAssignment = LaneAssignment.Random;
        e.Lanes = "12";
        e.HeatCount = "2";
        e.HeatAssignment = HeatAssignment.ByRank;
        e.ByPlace = "2";
        e.ByMark = "2";
        e.Attempts = "4";
        Assert.Equal(MaskKind.Metres, e.StandardMask);
        // The mask is Metres, so "7,50" is stored as 7500 and the record "7,52" as 7520, in
        // millimetres.
        e.QualifyingStandard = "7,50";
        e.AddRecordCommand.Execute(null);
        e.Records[0].Code = "РР";
        e.Records[0].Mark = "7,52";
        e.AddNormCommand.Execute(null);
        e.Norms[0].Rank = "КМС";
        e.Norms[0].Mark = "6,20";
        e.AddNormCommand.Execute(null);
        e.Norms[1].Rank = "МС";
        e.Norms[1].Mark = "6,55";
        // МС, added second with the higher mark, is listed before КМС, so removing Norms[1]
        // removes КМС.
        Assert.Equal(["МС", "КМС"], e.Norms.Select(n => n.Rank));
        e.RemoveNormCommand.Execute(e.Norms[1]);

        // A blank name only raises a field error; the stored event keeps its earlier name.
        e.Name = " ";
        Assert.Equal(Strings.Rule_EventNameRequired, e.ErrorOf(nameof(e.Name)));

        var data = app.Vm.Session!.Data;
        var ev = Assert.Single(data.Events);
        Assert.Equal(("Прыжок в длину", Discipline.LongJump, Gender.Female), (ev.Name, ev.Discipline, ev.Gender));
        var r = data.RoundsOf(ev).First();
        Assert.Equal(("ясно", 12, 2, HeatAssignment.ByRank), (r.Weather, r.Seeding.Lanes, r.Seeding.HeatCount, r.Seeding.HeatAssignment));
        Assert.Equal((2, 2, 4, 7_500L), (r.Advancement.ByPlace, r.Advancement.ByMark, r.Attempts, r.QualifyingStandard!.Value.Value));
        var record = Assert.Single(data.RecordsOf(ev));
        Assert.Equal(("РР", 7_520L), (record.Code, record.Mark!.Value.Value));
        Assert.Equal("МС", Assert.Single(ev.RankNorms).Rank);

        // With all rounds selected, the editor's 12 lanes and 4 attempts are copied to both
        // rounds.
        p.SetSelection(p.Rounds.ToList());
        e.ApplyToSelectedCommand.Execute(null);
        Assert.All(app.Vm.Session!.Data.Rounds, x => Assert.Equal((12, 4), (x.Seeding.Lanes, x.Attempts)));
    }

    [Fact]
    public void EntriesEnterUnenterRelaysLegsAndSeedMarks()
    {
        using var app = new TestApp();
        var (p, s) = (app.Vm.Program!, app.Vm.Session!);
        AddEvent(app, "Бег 100 м", Discipline.Track, "Андреев");
        foreach (var last in new[] { "Борисов", "Васильев", "Быков" })
            s.Run("", w => EntryOperations.SaveAthlete(w,
                new Athlete { LastName = last, FirstName = "И", Gender = Gender.Male, BirthYear = 2001 }));
        var en = p.Entries;
        // Андреев is already entered, so only the three new athletes are candidates.
        Assert.Equal(3, en.Candidates.Count);
        en.SetCandidateSelection(en.Candidates.Where(c => c.Name.StartsWith("Б")).ToList());
        en.EnterSelectedCommand.Execute(null);
        // EnterFound enters the candidates matching the search, here Васильев, making four entries
        // and leaving no candidates.
        en.CandidateSearch = "Вас";
        en.EnterFoundCommand.Execute(null);
        Assert.Equal(4, en.Rows.Count);
        Assert.Empty(en.Candidates);
        en.SetEntrySelection(en.Rows.Where(r => r.Name.StartsWith("Быков")).ToList());
        en.UnenterCommand.Execute(null);
        Assert.Equal(3, en.Rows.Count);

        var row = en.Rows[0];
        // "10,85" is stored as 10850 thousandths of a second; a malformed time leaves a field
        // error carrying the time hint.
        row.SeedMark = "10,85";
        Assert.Equal(10_850L, s.Data.Entries.Single(x => x.Id == row.EntryId).SeedMark!.Value.Value);
        row.SeedMark = "10:8x";
        Assert.Equal(Texts.MarkHint(MarkKind.Time), row.ErrorOf(nameof(row.SeedMark)));

        var relay = AddEvent(app, "Эстафета 4×100 м");
        // The relay gets its own entry list, and the team's row is added after every athlete is
        // put in Динамо.
        relay.IsRelay = true;
        s.Run("", w => EntryOperations.FindOrCreateTeam(w, "Динамо"));
        var team = s.Data.Teams.Single().Id;
        s.Run("", w => EntryOperations.UpdateAthletes(w, s.Data.Athletes.Select(a => a.Id).ToList(), a => a.TeamId = team));
        en.RelayTeam = team;
        en.AddRelayTeamCommand.Execute(null);
        en.CurrentEntry = Assert.Single(en.Rows);
        // The relay row has four legs; filling the first creates one relay member, and the row's
        // leg text ends with that athlete's last name.
        Assert.Equal(4, en.Legs.Count);
        en.Legs[0].AthleteId = s.Data.Athletes.First().Id;
        Assert.Single(s.Data.RelayMembers);
        Assert.EndsWith(s.Data.Athletes.First().LastName, en.Rows[0].Legs);
    }
}
