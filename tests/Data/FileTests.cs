/*
 * Tests the competition file. It checks that competition details survive a reopen and that a
 * cleared end date stays cleared. A file whose schema version is newer than LatestVersion is
 * refused, and SaveCopy overwrites an existing target. It also checks undo and redo of a cascading
 * delete, with the undo description kept across a reopen.
 */
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

public class FileTests
{
    [Fact]
    public void CompetitionDetails_SurviveReopen_AndAClearedDateStaysCleared()
    {
        using var f = new DataFile();
        f.Run(w =>
        {
            var c = w.Load().Competition;
            (c.Name, c.StartDate, c.EndDate, c.TeamScoring) = ("Кубок области", new DateTime(2025, 5, 1), new DateTime(2025, 5, 2), false);
            c.Judges.Add(new Judge { Role = "Главный судья", Name = "Петров" });
            c.LogoLeft = [1, 2, 3];
            // The competition is read through the writer, changed and written back whole with
            // SetCompetition, including judges and logo bytes.
            w.SetCompetition(c);
        });
        f.Reopen();
        var read = f.Data.Competition;
        Assert.Equal(("Кубок области", new DateTime(2025, 5, 1), false, "Петров", 3),
            (read.Name, read.StartDate, read.TeamScoring, read.Judges.Single().Name, read.LogoLeft!.Length));

        // The end date is set to null and saved; after a fresh open it must be empty and the start
        // date unchanged.
        f.Run(w => { var c = w.Load().Competition; c.EndDate = null; w.SetCompetition(c); });
        f.Reopen();
        Assert.Equal((new DateTime(2025, 5, 1), (DateTime?)null), (f.Data.Competition.StartDate, f.Data.Competition.EndDate));
    }

    [Fact]
    public void Open_RefusesAFileOfANewerVersion()
    {
        using var f = new DataFile();
        f.Store.Dispose();
        using (var c = CompetitionDatabase.Connect(f.Path))
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = $"PRAGMA user_version = {CompetitionDatabase.LatestVersion + 1};";
            cmd.ExecuteNonQuery();
        }
        Assert.Throws<NewerFileVersionException>(() => CompetitionStore.Open(f.Path));
    }

    [Fact]
    public void SaveCopy_ReplacesTheTargetWithTheFile()
    {
        using var f = new DataFile();
        f.Run(w => EntryOperations.FindOrCreateTeam(w, "Динамо"));
        var copy = Path.Combine(f.Folder, "copy.amc");
        // The target already holds unrelated text, so reading the team back from it shows SaveCopy
        // replaced the whole file.
        File.WriteAllText(copy, "old");
        f.Store.SaveCopy(copy);
        using var s = CompetitionStore.Open(copy);
        Assert.Equal("Динамо", s.Load().Teams.Single().Name);
    }

    [Fact]
    public void UndoRestoresCascadedRows_AndTheHistorySurvivesReopen()
    {
        using var f = new DataFile();
        var ev = f.Event("100 м", Discipline.Track, 100, "Забеги", "Финал");
        f.Enter(ev, 2);
        f.Run(w => EventOperations.Delete(w, [ev.Id]), "Удалить вид");
        // Deleting the event removes its two rounds and two entries with it.
        Assert.Equal((0, 0), (f.Data.Rounds.Count, f.Data.Entries.Count));

        f.Store.Undo();
        // One Undo brings back the rounds and entries together, so the cascade counts as a single
        // step.
        Assert.Equal((2, 2), (f.Data.RoundsOf(ev).Count(), f.Data.EntriesOf(ev).Count()));

        f.Store.Redo();
        Assert.Equal((0, 0), (f.Data.Events.Count, f.Data.Rounds.Count));
        f.Reopen();
        // After the reopen the next undo is still the delete, under the description given to Run.
        Assert.Equal("Удалить вид", f.Store.UndoDescription);
    }
}
