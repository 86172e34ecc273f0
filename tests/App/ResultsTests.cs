/*
 * Tests for the results and standings screens, driven through the program view model the way a
 * user would work them. Setup creates an event, enters numbered athletes alternating between two
 * teams, seeds the first round with a fixed random seed and opens its Results tab. The tests type
 * text into row, attempt and entry-strip properties, then check both the formatted text and what
 * Session.Data stored. Marks fills a round by athlete number. The last tests reopen the saved file
 * and check round, combined, cross-country and team standings.
 */
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.App;

public class ResultsTests
{
    /// <summary>An event with <paramref name="count"/> athletes entered (teams "А" and "Б" in turn) and its first round seeded; the program shows it.</summary>
    private static (Event Event, ProgramViewModel Program) Setup(TestApp app, Event ev, int count, params string[] rounds)
    {
        var s = app.Vm.Session!;
        // A fixed seed makes seeding, and therefore the row order, repeatable.
        s.RandomFactory = () => new Random(1);
        s.Run("", w =>
        {
            EventOperations.Create(w, ev, rounds);
            var teams = new[] { EntryOperations.FindOrCreateTeam(w, "А"), EntryOperations.FindOrCreateTeam(w, "Б") };
            var ids = new List<long>();
            for (var i = 0; i < count; i++)
            {
                // Teams alternate by index: even athletes go to "А" and odd ones to "Б", so with
                // four athletes "А" has Атлет0 and Атлет2.
                var a = new Athlete { LastName = "Атлет" + i, FirstName = "И", Gender = ev.Gender, TeamId = teams[i % 2] };
                EntryOperations.SaveAthlete(w, a);
                ids.Add(a.Id);
            }
            EntryOperations.Enter(w, ev.Id, ids);
        });
        var program = app.Vm.Program!;
        // Only the first round is seeded here. Later rounds are seeded by the tests themselves.
        var first = s.Data.RoundsOf(ev).First();
        program.SeedRoundCommand.Execute(program.Rounds.Single(r => r.RoundId == first.Id));
        program.Select(first.Id, ProgramTab.Results);
        return (ev, program);
    }

    [Fact]
    public void TrackResults_MarksReactionWindStatusesTiePlaceFormulaAndTheNextRound()
    {
        using var app = new TestApp();
        var (ev, program) = Setup(app, new Event { Name = "100 м", Discipline = Discipline.Track, Distance = 100 }, 4, "Забеги", "Финал");
        var r = program.Results;
        var data = () => app.Vm.Session!.Data;
        // The one heat takes the wind while the heat choice stays on "all heats".
        r.HeatWind = "-0,3";
        r.SaveHeatWindCommand.Execute(null);
        var rows = r.Rows.ToList();
        // Text that does not parse as a time is refused, and the row reports the time hint as the
        // Mark error.
        rows[0].Mark = "10,5x";
        Assert.Equal(Strings.Hint_Time, rows[0].ErrorOf("Mark"));
        // A dot separator is accepted and shown back with a comma, as the following assertion
        // checks.
        rows[0].Mark = "10.52";
        rows[1].Mark = "10,52";
        rows[2].Mark = "10,61";
        // A status abbreviation typed as the mark is stored as DQ, and the rule is then attached
        // to it.
        rows[3].Mark = "сош";
        // Reaction "0.151" is stored as 151 ms and shown as "0,151".
        rows[0].Reaction = "0.151";
        Assert.Equal(("-0,3", "10,52", "0,151", "q"), (r.HeatWind, rows[0].Mark, rows[0].Reaction, rows[0].Qualification));
        // SetStatus applies to the selected rows only. The DNS row loses its place and shows "н/я"
        // as its mark.
        r.SetSelection(new[] { rows[2] });
        r.SetStatusCommand.Execute(ResultStatus.DNS);
        rows[3].StatusRule = "163.3";
        var perf = data().Performances.ToDictionary(p => p.Id);
        Assert.Equal((ResultStatus.DNS, ResultStatus.DQ, "163.3", 151L, -0.3m), (perf[rows[2].PerformanceId].Status,
            perf[rows[3].PerformanceId].Status, perf[rows[3].PerformanceId].StatusRule, perf[rows[0].PerformanceId].ReactionTimeMs, data().Heats.Single().Wind));
        Assert.Equal(("", "н/я"), (rows[2].Place, rows[2].Mark));

        // The formula takes the heat winner only: the tie for first is at the cut-off until a place override resolves it.
        r.SelectedFormula = r.Formulas.Single(f => f.Value.ByPlace == 1);
        // The chosen formula is saved on the round as one by place plus seven by mark.
        Assert.Equal(new() { ByPlace = 1, ByMark = 7 }, data().RoundsOf(ev).First().Advancement);
        // rows[0] and rows[1] both ran 10,52, so they tie across places 1–2, and the info text
        // reports a tie at the cut-off.
        Assert.Equal((true, 1, 2, "1", string.Format(Strings.Results_TieAtCutoff, 2)), (rows[0].Tie, rows[0].TieFrom, rows[0].TieTo, rows[1].Place, r.AdvancementInfo));
        // A place override breaks the tie: the other row drops to 2, and the overridden row
        // becomes the heat winner with "Q".
        rows[1].Place = "1";
        Assert.Equal(("2", "1", false, "Q"), (rows[0].Place, rows[1].Place, rows[0].Tie, rows[1].Qualification));
        // Clearing the override brings back the shared place and the tie.
        r.ClearPlaceCommand.Execute(rows[1]);
        Assert.Equal(("1", true), (rows[1].Place, rows[0].Tie));
        rows[0].Place = "1";
        // After the tie is resolved, the final gets two performances: one athlete by place plus
        // the only other valid mark (the other two are DNS and DQ). The view then switches to the
        // final's Seeding tab.
        r.SeedNextRoundCommand.Execute(null);
        var final = data().RoundsOf(ev).Last();
        Assert.Equal((final.Id, ProgramTab.Seeding, 2), (program.SelectedRound!.RoundId, program.Tab, data().PerformancesOf(final).Count()));
    }

    [Fact]
    public void FieldResults_AttemptsAndHeightsAddedAndRemoved()
    {
        using var app = new TestApp();
        var (_, program) = Setup(app, new Event { Name = "Длина", Discipline = Discipline.LongJump }, 2);
        var r = program.Results;
        // Long jump gives six attempt columns and a wind column.
        Assert.Equal((ResultKind.Horizontal, 6, true), (r.Kind, r.Rows[0].Attempts.Count, r.HasWind));
        r.Rows[0].Attempts[0].Text = "7.12";
        r.Rows[0].Attempts[1].Text = "x";
        r.Rows[1].Attempts[0].Text = "7,20";
        // 7,20 beats 7,12, so rows[1] is placed first.
        Assert.Equal(("7,12", "X", "2", "7,20", "1"), (r.Rows[0].Attempts[0].Text, r.Rows[0].Attempts[1].Text, r.Rows[0].Place, r.Rows[1].Best, r.Rows[1].Place));

        // A second Setup in the same app adds a new event and selects it. `r` is still the
        // program's Results, so it now shows the high jump.
        var (ev, _) = Setup(app, new Event { Name = "Высота", Discipline = Discipline.HighJump }, 2);
        r.Entry.NextHeight = "1,80";
        r.Entry.RaiseBarCommand.Execute(null);
        r.Entry.NextHeight = "1,85";
        r.Entry.RaiseBarCommand.Execute(null);
        // Heights are stored in millimetres, so "1,80" becomes 1800.
        Assert.Equal([1800L, 1850L], r.Heights);
        r.Rows[0].Attempts[0].Text = "xo";
        r.Rows[1].Attempts[0].Text = "o";
        r.Rows[1].Attempts[1].Text = "xxx";
        // Both rows clear 1,80, but rows[1] does so without a failure, so it ranks ahead of the
        // "XO" row.
        Assert.Equal(("XO", "1,80", "2", "1"), (r.Rows[0].Attempts[0].Text, r.Rows[0].Best, r.Rows[0].Place, r.Rows[1].Place));
        var undo = app.Vm.UndoText;
        r.Entry.NextHeight = "1,90";
        r.Entry.RaiseBarCommand.Execute(null);
        r.RemoveHeightCommand.Execute(1900L);
        // After 1,90 is raised and then removed unused, the undo text is back to what it was
        // before.
        Assert.Equal(("1800 1850", undo), (string.Join(" ", r.Heights), app.Vm.UndoText));
        r.RemoveHeightCommand.Execute(1850L);
        // Removing 1,85 also removes rows[1]'s "xxx", leaving one attempt column and one stored
        // vertical attempt per performance.
        Assert.Equal(("1800", 1), (string.Join(" ", r.Heights), r.Rows[1].Attempts.Count));
        Assert.All(app.Vm.Session!.Data.PerformancesOf(app.Vm.Session.Data.RoundsOf(ev).Single()), p => Assert.Single(p.VerticalAttempts));
    }

    [Fact]
    public void FieldOrder_TheBestEightGoOnInReverseOrder_AndAFinalistWhoRetiresLetsNoOneIn()
    {
        // Nine performances with three valid jumps each, where id i jumps 7000 + 10·i, so id 1 is
        // last and ids 2–9 are the best eight.
        var ps = Enumerable.Range(1, 9).Select(i => new Performance
        {
            Id = i, HorizontalAttempts = Enumerable.Repeat(HorizontalAttempt.Valid(new Mark(MarkKind.Distance, 7000 + 10 * i), null), 3).ToList(),
        }).ToList();
        var round = new Round { Attempts = 6, Finalists = 8 };
        var next = FieldOrder.NextHorizontal(round, ps)!;
        // The fourth attempt (index 3) starts with the lowest of the eight finalists, id 2,
        // matching the reverse order in the test name.
        Assert.Equal((2L, 3), (next.Performance.Id, next.Attempt));
        ps[8].Status = ResultStatus.DNF;
        // Even after finalist 9 retires, id 1 is not let in and id 2 still goes first.
        Assert.Equal(2L, FieldOrder.NextHorizontal(round, ps)!.Performance.Id);
    }

    [Fact]
    public void FieldEntryStrip_HorizontalAndVertical()
    {
        using var app = new TestApp();
        var (ev, program) = Setup(app, new Event { Name = "Длина", Discipline = Discipline.LongJump }, 2);
        var strip = program.Results.Entry;
        var first = strip.Athlete;
        // The first athlete records 7,05 with wind +1,1. Then the second athlete fouls, the first
        // passes, and a Record with no mark typed is refused.
        strip.MarkText = "7.05";
        strip.WindText = "+1,1";
        strip.RecordCommand.Execute(null);
        strip.FoulCommand.Execute(null);
        strip.PassCommand.Execute(null);
        strip.RecordCommand.Execute(null);
        // The strip stays on the second athlete's attempt 2 of 6 and shows the type-a-mark error.
        Assert.Equal((Strings.Field_TypeMark, string.Format(Strings.Field_AttemptOf, 2, 6)), (strip.Error, strip.AttemptTitle));
        Assert.NotEqual(first, strip.Athlete);
        var series = app.Vm.Session!.Data.PerformancesOf(app.Vm.Session.Data.RoundsOf(ev).Single())
            .Select(p => string.Join(" ", p.HorizontalAttempts.Select(a => $"{a.Outcome}{a.Mark?.Value}{a.Wind}"))).Order();
        Assert.Equal(["Foul", "Valid70501.1 Pass"], series);

        (ev, _) = Setup(app, new Event { Name = "Высота", Discipline = Discipline.HighJump }, 2);
        // A vertical event needs a bar height before any attempt slot exists.
        Assert.Equal((true, false), (strip.NeedsHeight, strip.HasSlot));
        strip.NextHeight = "1,80";
        strip.RaiseBarCommand.Execute(null);
        first = strip.Athlete;
        strip.ClearedCommand.Execute(null);
        strip.FailedCommand.Execute(null);
        strip.FailedCommand.Execute(null);
        strip.PassCommand.Execute(null);
        // Both athletes are done at 1,80 (one cleared it, the other passed after two failures), so
        // the strip asks for a new height and suggests 1,85.
        Assert.Equal((true, "1,85"), (strip.NeedsHeight, strip.NextHeight));
        strip.RaiseBarCommand.Execute(null);
        // At the new height the order starts again from the first athlete's first attempt.
        Assert.Equal((first, string.Format(Strings.Field_HeightAttempt, "1,85", 1)), (strip.Athlete, strip.AttemptTitle));
        var heights = app.Vm.Session!.Data.PerformancesOf(app.Vm.Session.Data.RoundsOf(ev).Single())
            .Select(p => string.Join(" ", p.VerticalAttempts.Select(h => $"{h.Mark.Value}:{h.Text}"))).Order();
        Assert.Equal(["1800:O", "1800:XX-"], heights);
    }

    /// <summary>Types each athlete's mark (marks[i] for "Атлет{i}") into the result rows.</summary>
    private static void Marks(ResultsViewModel r, params string[] marks)
    {
        // The athlete number is read from the row name between the five-letter "Атлет" prefix and
        // the first space; for example "Атлет3 …" gives 3.
        foreach (var row in r.Rows.ToList()) row.Mark = marks[int.Parse(row.Name[5..row.Name.IndexOf(' ')])];
    }

    [Fact]
    public void Standings_RoundCombinedAndCrossCountryTeams()
    {
        using var app = new TestApp();
        var (_, program) = Setup(app, new Event { Name = "100 м", Discipline = Discipline.Track, Distance = 100 }, 3);
        // Picks the second heat option, so the wind is saved for that one heat.
        program.Results.SelectedHeat = program.Results.HeatOptions[1].Value;
        program.Results.HeatWind = "0.5";
        program.Results.SaveHeatWindCommand.Execute(null);
        Marks(program.Results, "10,50", "10,50", "10,70");
        program.Select(program.SelectedRound!.RoundId, ProgramTab.Standings);
        var s = program.Standings;
        Assert.Equal((true, false, Strings.Standings_Ties), (s.IsFinal, s.IsCombined, s.Message));
        // The two equal 10,50 marks share place 1 and are flagged as tied, and the next athlete is
        // placed 3.
        Assert.Equal(["1 10,50 +0,5 True", "1 10,50 +0,5 True", "3 10,70 +0,5 False"], s.Rows.Select(x => $"{x.Place} {x.Result} {x.Wind} {x.Tie}"));

        var (decathlon, _) = Setup(app, new Event { Name = "Десятиборье", Discipline = Discipline.Combined, CombinedType = CombinedEventType.DecathlonMen }, 2);
        // One line per decathlon discipline: marks[i][k] is athlete k's mark in discipline i.
        string[][] marks = [["11,00", "10,50"], ["7,00", "7,50"], ["14,00", "15,00"], ["2,00", "2,10"], ["50,00", "48,00"],
            ["15,00", "14,50"], ["40,00", "45,00"], ["4,50", "5,00"], ["60,00", "65,00"], ["4.30,00", "4.20,00"]];
        var rounds = app.Vm.Session!.Data.RoundsOf(decathlon).Select(r => r.Id).ToList();
        for (var i = 0; i < rounds.Count; i++)
        {
            // The first discipline's round was already seeded by Setup. Each later one is seeded
            // before its marks are entered.
            if (i > 0) program.SeedRoundCommand.Execute(program.Rounds.Single(r => r.RoundId == rounds[i]));
            program.Select(rounds[i], ProgramTab.Results);
            Marks(program.Results, marks[i]);
        }
        // Closing and reopening through the dialog's file checks the combined standings as loaded
        // from the saved competition.
        app.Vm.CloseCommand.Execute(null);
        app.Vm.OpenRecentCommand.Execute(app.Dialogs.File);
        program = app.Vm.Program!;
        s = program.Standings;
        program.Select(rounds[^1], ProgramTab.Standings);
        Assert.Equal((true, 10), (s.IsCombined, s.DisciplineNames.Count));
        // Атлет1 leads with 8718. Its 10,50 in the 100 m is worth 975 points and its 4.20,00 is
        // worth 812.
        Assert.Equal(["1 8718 10,50 (975) 4.20,00 (812)", "2 7779 11,00 (861) 4.30,00 (745)"],
            s.CombinedRows.Select(x => $"{x.Place} {x.Total} {x.Disciplines[0]} {x.Disciplines[9]}"));

        app.Vm.Session!.Run("", w =>
        {
            var c = w.Load().Competition;
            // Team scoring in cross-country counts two scorers and no displacers.
            c.Settings.CrossCountry = new() { Scorers = 2, Displacers = 0 };
            w.SetCompetition(c);
        });
        Setup(app, new Event { Name = "Кросс", Discipline = Discipline.CrossCountry, Distance = 4000 }, 4);
        Marks(program.Results, "12.01,0", "12.02,0", "12.03,0", "сош");
        program.Select(program.SelectedRound!.RoundId, ProgramTab.Standings);
        Assert.True(s.IsCross);
        // Only one team is scored, and the assertion expects it in place 1 with 3 points.
        Assert.Equal([(1, 3)], s.CrossTeams.Select(t => (t.Place, t.Points)));
    }

    [Fact]
    public void TeamScores_TablesWithPlacesAndPoints()
    {
        using var app = new TestApp();
        var scores = app.Vm.TeamScores!;
        app.Vm.Session!.Run("", w =>
        {
            var c = w.Load().Competition;
            c.TeamScoring = true;
            // Points for places 1–4 are 10, 8, 6 and 5.
            c.Settings.Scoring.IndividualPoints = [10m, 8m, 6m, 5m];
            w.SetCompetition(c);
        });
        // Before any scored event has results, the empty-scores message is shown.
        Assert.Equal(Strings.TeamScores_Empty, scores.Message);
        var (_, program) = Setup(app, new Event { Name = "100 м", Discipline = Discipline.Track, Distance = 100, IsScored = true }, 4);
        Marks(program.Results, "10,50", "10,60", "10,60", "10,80");
        var table = Assert.Single(scores.Tables);
        Assert.Equal((Strings.Gender_Male, ""), (table.Title, scores.Message));
        // Атлет1 and Атлет2 tie for second and each get (8+6)/2 = 7. So "А" scores 10 + 7 = 17 and
        // "Б" scores 7 + 5 = 12, each from one event.
        Assert.Equal(["1 А 17 1", "2 Б 12 1"], table.Rows.Select(x => $"{x.Place} {x.Team} {x.Points} {x.Events}"));
    }
}
