/*
 * Drives MainViewModel end to end through its file commands: saving a copy, opening and recent
 * files, undo and redo, importing entries from CSV and pasted text, exporting the table and
 * LynxPad, backups and settings. Each test builds a TestApp, which opens on a new file at the path
 * in Dialogs.File. Tests steer the file and confirm dialogs by setting that path and Answer before
 * running a command. Results are checked through the status text, the session data and the files
 * on disk, including the settings file read back with AppSettings.Load.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Model;
using AthleticsManager.Data.Operations;
using AthleticsManager.Exchange.Entries;

namespace AthleticsManager.Tests.App;

public class FilesTests
{
    [Fact]
    public void SaveCopyOpenRecentAndClose()
    {
        using var app = new TestApp(new AppSettings());
        var vm = app.Vm;
        var first = app.Dialogs.File!;
        vm.Competition!.Name = "Кубок города";
        Assert.StartsWith("Кубок города — ", vm.Title);

        // SaveFile and OpenFile both return this path, so the copy is written here and the
        // following Open loads it; the name edited beforehand must be in the copy.
        var copy = app.Dialogs.File = Path.Combine(app.Paths.Home, "copy.amc");
        vm.SaveCopyCommand.Execute(null);
        Assert.Equal(string.Format(Strings.Main_Copied, copy), vm.Status);
        vm.OpenCommand.Execute(null);
        Assert.Equal(copy, vm.CurrentFile);
        Assert.Equal("Кубок города", vm.Competition!.Name);
        // Recent files are listed newest first and are already in the settings file on disk.
        Assert.Equal([copy, first], vm.RecentFiles);
        Assert.Equal([copy, first], AppSettings.Load(app.Paths.SettingsFile).RecentFiles);

        vm.OpenRecentCommand.Execute(first);
        Assert.Equal(first, vm.CurrentFile);
        vm.CloseCommand.Execute(null);
        Assert.False(vm.HasFile);
        Assert.Equal(Strings.AppTitle, vm.Title);

        // A recent entry whose file is gone gives an error status and is dropped from the list.
        File.Delete(copy);
        vm.OpenRecentCommand.Execute(copy);
        Assert.True(vm.StatusIsError);
        Assert.Equal(string.Format(Strings.Main_FileMissing, copy), vm.Status);
        Assert.Equal([first], vm.RecentFiles);
    }

    [Fact]
    public void UndoAndRedoAnEditWithTheirDescriptions()
    {
        using var app = new TestApp();
        var vm = app.Vm;
        // A fresh file starts with an empty undo stack; one property edit becomes one undoable
        // action named after the competition properties.
        Assert.False(vm.UndoCommand.CanExecute(null));
        vm.Competition!.Location = "Казань";
        Assert.Equal(string.Format(Strings.Main_UndoWhat, Strings.Action_CompetitionProperties), vm.UndoText);

        vm.UndoCommand.Execute(null);
        Assert.Equal(string.Format(Strings.Main_Undone, Strings.Action_CompetitionProperties), vm.Status);
        Assert.Equal("", vm.Competition!.Location);
        // With the only action undone, the undo text is empty and the action moves to the redo
        // side.
        Assert.Equal("", vm.UndoText);
        Assert.Equal(string.Format(Strings.Main_RedoWhat, Strings.Action_CompetitionProperties), vm.RedoText);

        vm.RedoCommand.Execute(null);
        Assert.Equal("Казань", vm.Competition!.Location);
        Assert.False(vm.RedoCommand.CanExecute(null));
    }

    // Men's and women's 100 m in the open file.
    private static void Program(MainViewModel vm) => vm.Session!.Run("", w =>
    {
        // Both events are created in one Session.Run call with an empty description; they share a
        // name and differ only in gender.
        EventOperations.Create(w, new Event { Name = "100 м", Gender = Gender.Male, Discipline = Discipline.Track, Distance = 100 }, []);
        EventOperations.Create(w, new Event { Name = "100 м", Gender = Gender.Female, Discipline = Discipline.Track, Distance = 100 }, []);
    });

    [Fact]
    public void ImportEntriesFromCsvWithColumnsHeaderAndEventMapping()
    {
        using var app = new TestApp();
        var vm = app.Vm;
        Program(vm);
        // The file has a title line before the header, a team column whose heading is not
        // recognised, an event name "Спринт" that matches no event, a birth year that does not
        // parse, and a row with no names.
        var csv = app.Dialogs.File = Path.Combine(app.Paths.Home, "заявка.csv");
        File.WriteAllText(csv, "Заявка\r\nФамилия;Имя;Пол;Год рождения;Коллектив ДЮСШ;Вид;Результат\r\n"
            + "Иванов;Иван;м;2005;Динамо;Спринт;10,52\r\nПетрова;Анна;ж;20О6;Динамо;100 м;12,1\r\n;;м;2004;Динамо;100 м;11,2\r\n");

        vm.ImportEntriesCommand.Execute(null);
        var import = vm.Import!;
        Assert.Equal(string.Format(Strings.Import_HeaderLine, 2), import.HeaderText);
        Assert.True(import.Rows[0].IsSkipped);
        // The unrecognised heading falls back to Skip; the test then assigns it to Team by hand.
        Assert.Equal(EntryColumn.Skip, import.Columns[4].Selected.Column);
        import.Columns[4].Selected = import.ColumnOptions.Single(o => o.Column == EntryColumn.Team);
        var map = Assert.Single(import.EventMaps, m => m.IsUnresolved);
        Assert.Equal("Спринт", map.Raw);
        // Mapping "Спринт" to the men's event resolves the only unresolved map; the preview
        // summary then counts two entries and one new team.
        map.Selected = map.Options.Single(o => o.Value == vm.Session!.Data.Events.Single(e => e.Gender == Gender.Male).Id);
        Assert.False(map.IsUnresolved);
        Assert.Contains(Strings.Import_EntriesAdded + ": 2", import.Summary);
        Assert.Contains(Strings.Import_TeamsAdded + ": 1", import.Summary);
        Assert.Equal([(4, Strings.Import_Partly), (5, Strings.Import_Skipped)], import.Issues.Select(i => (i.Line, i.SeverityText)));
        Assert.Contains("20О6", import.Issues[0].Text);
        import.Rows[3].Cells[3].Text = "2006";
        Assert.Equal((true, 5), (import.Rows[3].IsEdited, Assert.Single(import.Issues).Line));
        // The preview writes nothing to the session until ImportCommand runs.
        Assert.Empty(vm.Session!.Data.Athletes);

        import.ImportCommand.Execute(null);
        Assert.Null(vm.Import);
        // The import closes the panel, and the status repeats the summary with one skipped row.
        Assert.Equal(string.Format(Strings.Import_DoneWithSkipped, import.Summary, 1), vm.Status);
        var d = vm.Session!.Data;
        Assert.Equal(["Динамо"], d.Teams.Select(t => t.Name));
        // The seed mark "10,52" is stored as 10520, in thousandths of a second.
        Assert.Equal(10520, d.EntriesOf(d.Events[0]).Single().SeedMark?.Value);
        // The hand-made mapping is saved to the alias file under the lower-cased name.
        Assert.True(new EventAliasLibrary(app.Paths.EventAliasesFile).Aliases.ContainsKey("спринт"));
    }

    [Fact]
    public void PastedTextPreviewsItsHeaderAndIsCancelled()
    {
        using var app = new TestApp();
        var vm = app.Vm;
        Program(vm);
        // Tab-separated text goes through the same import preview as a file, and its first row is
        // taken as the header.
        vm.ImportText("Фамилия\tИмя\tПол\tВид\nСидоров\tПётр\tм\t100 м\n");
        var import = vm.Import!;
        Assert.Equal(string.Format(Strings.Import_Title, Strings.Import_FromClipboard), import.Title);
        Assert.True(import.Rows[0].IsHeader);
        Assert.Contains(Strings.Import_AthletesAdded + ": 1", import.Summary);

        import.NoHeaderCommand.Execute(null);
        // NoHeader treats the header row as data, yet column 0 is still guessed as LastName;
        // UseAsHeader on that row restores the header and with it the event column.
        Assert.Equal(Strings.Import_NoHeader, import.HeaderText);
        Assert.Equal(EntryColumn.LastName, import.Columns[0].Selected.Column);
        import.UseAsHeaderCommand.Execute(import.Rows[0]);
        Assert.Equal(EntryColumn.EventName, import.Columns[3].Selected.Column);

        import.CancelCommand.Execute(null);
        // Cancelling closes the preview without adding anyone.
        Assert.False(vm.IsImportOpen);
        Assert.Empty(vm.Session!.Data.Athletes);
    }

    [Fact]
    public void ExportTheEntryTableAndLynxPad()
    {
        using var app = new TestApp();
        var vm = app.Vm;
        Program(vm);
        vm.ImportText("Фамилия\tИмя\tПол\tКоманда\tВид\tРезультат\nИванов\tИван\tм\tДинамо\t100 м\t10,52\n"
            + "Петрова\tАнна\tж\tДинамо\t100 м\t12,10\n");
        vm.Import!.ImportCommand.Execute(null);

        var table = app.Dialogs.File = Path.Combine(app.Paths.Home, "table.csv");
        vm.ExportTableCommand.Execute(null);
        Assert.Equal(string.Format(Strings.Export_Done, table), vm.Status);
        // The table is written as UTF-8 with a byte order mark.
        Assert.Equal([0xEF, 0xBB, 0xBF], File.ReadAllBytes(table)[..3]);
        var source = EntrySource.FromFile(table);
        Assert.Equal(1, source.HeaderLine);
        // The event is read back by its name, not by its number in this file.
        Assert.Equal([("Иванов", "10.52", "100 м", false), ("Петрова", "12.10", "100 м", false)],
            source.Parse().Records.Select(r => (r.Athlete!.LastName, r.SeedMark, r.Event, r.EventIsNumber)));

        var lynx = app.Dialogs.File = Path.Combine(app.Paths.Home, "lynx.txt");
        vm.ExportLynxPadCommand.Execute(null);
        // The LynxPad file starts with the UTF-16 little-endian byte order mark, and EntrySource
        // recognises its format from the file.
        Assert.Equal([0xFF, 0xFE], File.ReadAllBytes(lynx)[..2]);
        source = EntrySource.FromFile(lynx);
        Assert.Equal(EntryFormat.LynxPad, source.Format);
        Assert.Equal([("Иванов", "Динамо"), ("Петрова", "Динамо")], source.Parse().Records.Select(r => (r.Athlete!.LastName, r.Team)));
    }

    [Fact]
    public void AutomaticBackupsFollowTheIntervalAndOpenAndClose()
    {
        // The app's clock is a lambda over this local, so reassigning clock below moves the app's
        // time forward.
        var clock = new DateTime(2025, 5, 1, 10, 0, 0);
        using var app = new TestApp(new AppSettings { Backups = { IntervalMinutes = 5 }, NewCompetition = { Location = "Казань" } }, now: () => clock);
        var vm = app.Vm;
        var backups = vm.Backups!;
        // Refresh rereads the backup list before the reasons are taken; they come newest first.
        BackupReason[] Reasons() { backups.Refresh(); return backups.Items.Select(b => b.Info.Reason).ToArray(); }

        // A new file with only the saved defaults is not an edit: closing it leaves no copy.
        vm.CloseCommand.Execute(null);
        Assert.Empty(Reasons());
        vm.OpenRecentCommand.Execute(app.Dialogs.File);
        Program(vm);
        // With a 5-minute interval, 4 minutes after the start is too early; at 5 minutes one Auto
        // copy is made, and a second call at the same time makes none.
        clock = clock.AddMinutes(4);
        vm.AutoBackup();
        Assert.Empty(Reasons());
        clock = clock.AddMinutes(1);
        vm.AutoBackup();
        vm.AutoBackup();
        Assert.Equal([BackupReason.Auto], Reasons());

        vm.Competition!.Name = "Кубок";
        vm.CloseCommand.Execute(null);
        vm.OpenRecentCommand.Execute(app.Dialogs.File);
        // Closing the edited file makes a Close copy and reopening it an Open copy, both listed
        // before the earlier Auto.
        Assert.Equal([BackupReason.Open, BackupReason.Close, BackupReason.Auto], Reasons());

        // With backups disabled, neither an auto backup an hour later nor closing an edited file
        // adds a copy.
        app.Settings.Backups.Enabled = false;
        vm.Competition!.Name = "Кубок 2";
        clock = clock.AddHours(1);
        vm.AutoBackup();
        vm.CloseCommand.Execute(null);
        Assert.Equal(3, Reasons().Length);
    }

    [Fact]
    public void RestoreABackupAfterConfirmationAndOpenACopy()
    {
        using var app = new TestApp(new AppSettings());
        var vm = app.Vm;
        var meet = app.Dialogs.File!;
        vm.Competition!.Name = "Первый";
        vm.ToggleBackupsCommand.Execute(null);
        var backups = vm.Backups!;
        // The manual copy holds the name "Первый"; the rename that follows makes the file differ
        // from it.
        backups.BackupNowCommand.Execute(null);
        vm.Competition!.Name = "Второй";

        // NewCommand creates the new competition at this path and switches away from the edited
        // meet.
        var other = app.Dialogs.File = Path.Combine(app.Paths.Home, "other.amc");
        vm.NewCommand.Execute(null);
        vm.Competition!.Name = "Другой";
        backups.BackupNowCommand.Execute(null);
        // There are three copies across the two files; with ShowAll off, only the meet's two
        // remain, newest first.
        backups.ShowAll = true;
        Assert.Equal(3, backups.Items.Count);
        vm.OpenRecentCommand.Execute(meet);
        backups.ShowAll = false;
        Assert.Equal([BackupReason.Close, BackupReason.Manual], backups.Items.Select(b => b.Info.Reason));
        var first = backups.Items[1];

        // Refusing the confirmation leaves the file as it is.
        app.Dialogs.Answer = false;
        backups.RestoreCommand.Execute(first);
        Assert.Equal("Второй", vm.Competition!.Name);
        app.Dialogs.Answer = true;
        // After confirmation the file is restored in place, and a Restore copy holding the state
        // before the restore is added at the top.
        backups.RestoreCommand.Execute(first);
        Assert.Equal(meet, vm.CurrentFile);
        Assert.Equal("Первый", vm.Competition!.Name);
        Assert.Equal(string.Format(Strings.Backups_Restored, first.Time), vm.Status);
        Assert.Equal([BackupReason.Restore, BackupReason.Close, BackupReason.Manual], backups.Items.Select(b => b.Info.Reason));

        var copy = app.Dialogs.File = Path.Combine(app.Paths.Home, "copy.amc");
        // Opening a copy writes it to the path from the save dialog and opens that file; the other
        // competition's file stays.
        backups.OpenCopyCommand.Execute(backups.Items[0]);
        Assert.Equal(copy, vm.CurrentFile);
        Assert.Equal("Второй", vm.Competition!.Name);
        Assert.True(File.Exists(other));
    }

    [Fact]
    public void SettingsServerBackupsAndNewCompetitionDefaultsAreSaved()
    {
        using var app = new TestApp(new AppSettings());
        var vm = app.Vm;
        var s = vm.Settings;
        // A non-HTTP address is refused with an error status, and the field is cleared.
        s.ServerUrl = "ftp://licences";
        Assert.Equal((true, Strings.Settings_BadUrl, ""), (vm.StatusIsError, vm.Status, s.ServerUrl));
        // Surrounding spaces are trimmed; the effective URL gains a trailing slash, but the saved
        // one does not.
        s.ServerUrl = " http://localhost:5999 ";
        Assert.Equal("http://localhost:5999/", s.EffectiveServerUrl);
        Assert.Equal("http://localhost:5999", AppSettings.Load(app.Paths.SettingsFile).ServerUrl);
        // Resetting switches to the standard server and saves an empty URL, as the check on saved
        // settings below shows.
        s.ResetServerCommand.Execute(null);
        Assert.Equal(new Uri(s.StandardServerUrl).ToString(), s.EffectiveServerUrl);
        s.BackupKeep = 3;
        s.BackupsEnabled = false;

        vm.Competition!.Name = "Кубок";
        vm.Competition.Location = "Казань";
        vm.Competition.RussianFormat = false;
        // TakeFromCurrent copies the open competition's location and result settings and records
        // its name as their source.
        s.TakeFromCurrentCommand.Execute(null);
        Assert.Equal(("Казань", "Кубок", true), (s.Location, s.SettingsFrom, s.HasResultSettings));
        s.AddJudgeCommand.Execute(null);
        s.Judges[0].Name = "Петров";

        app.Dialogs.File = Path.Combine(app.Paths.Home, "next.amc");
        // The new file gets the saved defaults, the judge included, as one undoable ApplyDefaults
        // action; the competition name is not carried over.
        vm.NewCommand.Execute(null);
        Assert.Equal(("", "Казань", false), (vm.Competition!.Name, vm.Competition.Location, vm.Competition.RussianFormat));
        Assert.Equal(["Петров"], vm.Session!.Data.Competition.Judges.Select(j => j.Name));
        Assert.Equal(string.Format(Strings.Main_UndoWhat, Strings.Action_ApplyDefaults), vm.UndoText);

        var saved = AppSettings.Load(app.Paths.SettingsFile);
        Assert.Equal((3, false, "", "Казань"), (saved.Backups.Keep, saved.Backups.Enabled, saved.ServerUrl, saved.NewCompetition.Location));
        Assert.Equal("Петров", Assert.Single(saved.NewCompetition.Judges).Name);
    }
}
