/*
 * Tests for the protocols screen, run against a TestApp that opens a new competition. Meet seeds a
 * small meet in one session Run and returns the protocols view model. The tests then cover
 * template editing and persistence, check-state commands and exports in four formats. FakeDialogs
 * is primed before each command with the file path to return and the yes/no answer to give.
 * Outcomes are read from the main view model's Status and StatusIsError, or by reading the
 * exported file back through Read.
 */
using System.Text.RegularExpressions;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data.Operations;
using AthleticsManager.Tests.Reports;
using ClosedXML.Excel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace AthleticsManager.Tests.App;

public class ProtocolsTests
{
    /// <summary>A seeded 100 m final with Иванов 10,52 and Петров 10,61 (finished), and a long jump with one jump of 7,05 (+1,1).</summary>
    private static ProtocolsViewModel Meet(TestApp app)
    {
        // All seeding happens inside one Run callback, and every change goes through its argument.
        app.Vm.Session!.Run("Подготовка", w =>
        {
            var run = EventOperations.Create(w, new Event { Name = "Бег 100 м", Discipline = Discipline.Track, Distance = 100, Gender = Gender.Male }, ["Финал"]);
            var jump = EventOperations.Create(w, new Event { Name = "Прыжок в длину", Discipline = Discipline.LongJump, Gender = Gender.Male }, ["Финал"]);
            var ids = new List<long>();
            foreach (var name in new[] { "Иванов", "Петров" })
            {
                var a = new Athlete { LastName = name, FirstName = "Пётр", Gender = Gender.Male };
                EntryOperations.SaveAthlete(w, a);
                ids.Add(a.Id);
            }
            foreach (var ev in new[] { run, jump })
            {
                EntryOperations.Enter(w, ev.Id, ids);
                // Seed gets the event's single round and a Random(0), so the heat and lane order
                // is the same on every run.
                SeedingOperations.Seed(w, w.Load().RoundsOf(ev).Single().Id, new Random(0));
            }
            // The data is reloaded because the performances that receive marks exist only after
            // seeding.
            var d = w.Load();
            foreach (var p in d.PerformancesOf(d.RoundsOf(run).Single()))
                ResultOperations.SetMark(w, p.Id, new Mark(MarkKind.Time, d.Entries.Single(e => e.Id == p.EntryId).AthleteId == ids[0] ? 10520 : 10610));
            // Only the first jumper gets an attempt, at index 0: 7050 with wind 1.1, shown as
            // "+1,1" in results. The second jumper has none, which is why CheckFinished later
            // leaves the jump unchecked.
            var jumper = d.PerformancesOf(d.RoundsOf(jump).Single()).First();
            ResultOperations.SetAttempt(w, jumper.Id, 0, HorizontalAttempt.Valid(new Mark(MarkKind.Distance, 7050), 1.1m));
        });
        return app.Vm.Protocols!;
    }

    [Fact]
    public void Templates_EditSaveAsSaveAndReset()
    {
        using var app = new TestApp();
        var vm = app.Vm.Protocols!;
        // A fresh app starts on a built-in template. Save stays disabled for it, so edits can only
        // be kept with Save As.
        Assert.True(vm.IsBuiltIn);
        Assert.False(vm.SaveTemplateCommand.CanExecute(null));

        vm.Title = "Итоги";
        vm.FontSize = "20"; // out of range: ignored
        // The comma decimal is accepted, and the saved template later holds 10.5.
        vm.FontSize = "10,5";
        // Column positions trace as follows: `first` goes from 0 to 1 with Down, stays put while
        // the other column is moved up, and the assertion then expects it at index 2 after
        // MoveColumn with 1.
        var first = vm.Columns[0];
        vm.ColumnDownCommand.Execute(first);
        vm.ColumnUpCommand.Execute(vm.Columns[0]); // first column up: no-op
        vm.MoveColumnCommand.Execute(new object[] { first, 1 });
        Assert.True(vm.IsDirty);
        Assert.Equal(2, vm.Columns.IndexOf(first));

        // Save As stores a user copy named after the built-in template plus the copy suffix. The
        // copy is not built-in, is no longer dirty, can be deleted, and is reported in the status.
        vm.SaveTemplateAsCommand.Execute(null);
        var saved = vm.SelectedTemplate!;
        Assert.Equal((Strings.Template_ResultsAll + Strings.Template_CopySuffix, false, false, true),
            (saved.Name, saved.BuiltIn, vm.IsDirty, vm.CanDelete));
        Assert.Equal(("Итоги", 10.5, first.Key), (saved.Title, saved.FontSize, saved.Columns[2].Key));
        Assert.Contains(saved.Name, app.Vm.Status);

        // A rename followed by Save writes over the selected user template, and Reset then drops
        // the unsaved "Черновик" title.
        vm.TemplateName = "Мой";
        vm.SaveTemplateCommand.Execute(null);
        vm.Title = "Черновик";
        vm.ResetTemplateCommand.Execute(null);
        Assert.Equal(("Мой", "Итоги", false), (vm.SelectedTemplate!.Name, vm.Title, vm.IsDirty));
        // A fresh library reading the templates file confirms the save reached disk, with exactly
        // one "Мой".
        Assert.Single(new AthleticsManager.App.Protocols.ProtocolLibrary(app.Paths.ProtocolTemplatesFile).UserTemplates, t => t.Name == "Мой");
    }

    [Fact]
    public void Templates_ExportDeleteWithConfirmationAndImport()
    {
        using var app = new TestApp();
        var vm = app.Vm.Protocols!;
        vm.TemplateName = "Мой";
        vm.SaveTemplateAsCommand.Execute(null);
        // The fake file dialog returns this path for the export and for every later import.
        var file = app.Dialogs.File = Path.Combine(app.Paths.Home, "мой.amt");
        vm.ExportTemplateCommand.Execute(null);
        Assert.True(File.Exists(file));

        // A "no" answer to the confirmation keeps the template.
        app.Dialogs.Answer = false;
        vm.DeleteTemplateCommand.Execute(null);
        Assert.Contains(vm.Templates, t => t.Name == "Мой");
        app.Dialogs.Answer = true;
        vm.DeleteTemplateCommand.Execute(null);
        Assert.DoesNotContain(vm.Templates, t => t.Name == "Мой");
        // After the delete, the selection falls back to a built-in template.
        Assert.True(vm.SelectedTemplate!.BuiltIn);

        vm.ImportTemplateCommand.Execute(null);
        Assert.Equal(("Мой", false), (vm.SelectedTemplate!.Name, vm.IsBuiltIn));
        vm.ImportTemplateCommand.Execute(null); // the same file again adds nothing
        Assert.Single(vm.Templates, t => t.Name == "Мой");

        // A file holding an empty array imports nothing and sets an error status.
        File.WriteAllText(file, "[]");
        vm.ImportTemplateCommand.Execute(null);
        Assert.Equal((Strings.Template_ImportEmpty, true), (app.Vm.Status, app.Vm.StatusIsError));
    }

    [Fact]
    public void Items_AllNoneFinished_AndNothingCheckedRefused()
    {
        using var app = new TestApp();
        var vm = Meet(app);
        // Items follow the events in creation order: run first, then jump.
        Assert.Collection(vm.Items, i => Assert.Contains("Бег 100 м", i.Title), i => Assert.Contains("Прыжок в длину", i.Title));

        vm.CheckAllCommand.Execute(null);
        Assert.Equal(2, vm.CheckedCount);
        // The run has marks for both athletes while only one jumper has an attempt, so only the
        // run ends up checked.
        vm.CheckFinishedCommand.Execute(null);
        Assert.Equal([true, false], vm.Items.Select(i => i.IsChecked));
        Assert.Equal(1, vm.CheckedCount);
        // Printing with one item checked builds a one-part report and shows no dialog error.
        vm.PrintCommand.Execute(null);
        Assert.Single(vm.BuildReport().Parts);
        Assert.Empty(app.Dialogs.Errors);
        // A start list lists rounds: the event checked above does not check the round of the same id.
        vm.SelectedTemplate = vm.Templates.Single(t => t.Id == "start");
        Assert.Equal(0, vm.CheckedCount);

        vm.CheckNoneCommand.Execute(null);
        Assert.Equal(0, vm.CheckedCount);
        // The command is executed directly despite CanExecute being false, so the refusal message
        // itself can be checked.
        Assert.False(vm.ExportPdfCommand.CanExecute(null));
        vm.ExportPdfCommand.Execute(null);
        Assert.Equal((Strings.Protocols_NothingChecked, true), (app.Vm.Status, app.Vm.StatusIsError));
    }

    [Theory]
    [InlineData("pdf")]
    [InlineData("rtf")]
    [InlineData("xlsx")]
    [InlineData("html")]
    public void Export_StartListAndResults(string ext)
    {
        // A process-wide fallback font resolver for PdfSharp, set before any PDF is rendered so
        // text output has fonts available.
        PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        using var app = new TestApp();
        var vm = Meet(app);
        foreach (var id in new[] { "start", "results-all" })
        {
            vm.SelectedTemplate = vm.Templates.Single(t => t.Id == id);
            vm.CheckAllCommand.Execute(null);
            var path = app.Dialogs.File = Path.Combine(app.Paths.Home, id + "." + ext);
            // Any extension other than pdf, rtf and xlsx maps to the HTML export.
            var command = ext switch { "pdf" => vm.ExportPdfCommand, "rtf" => vm.ExportRtfCommand, "xlsx" => vm.ExportXlsxCommand, _ => vm.ExportHtmlCommand };
            command.Execute(null);
            Assert.Contains(path, app.Vm.Status);
            var text = Read(path, ext);
            Assert.Contains("Иванов", text);
            Assert.Contains("Петров", text);
            // A start list carries no marks, so only the names are checked for it.
            if (id == "start") continue;
            Assert.Contains("10,52", text);
            // "+1,1" is the long jump's wind, written with a sign and a decimal comma.
            Assert.Contains("+1,1", text);
        }
        Assert.Empty(app.Dialogs.Errors);
    }

    private static string Read(string path, string ext)
    {
        // Each export is turned into plain text so the same substring checks work for every
        // format.
        switch (ext)
        {
            case "pdf":
                // The PDF is opened in import mode, and each page's text is extracted by the
                // shared PageText helper.
                using (var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                    return string.Join(" ", pdf.Pages.Cast<PdfPage>().Select(ReportExportTests.PageText));
            case "xlsx":
                using (var book = new XLWorkbook(path))
                    return string.Join(" ", book.Worksheets.SelectMany(s => s.CellsUsed()).Select(c => c.GetString()));
            default:
                return Regex.Replace(File.ReadAllText(path), @"\\u(\d+)\?", m => ((char)int.Parse(m.Groups[1].Value)).ToString());
        }
    }
}
