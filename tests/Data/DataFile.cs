/*
 * Wraps a CompetitionStore on a new file and sends every edit through Store.Execute with a
 * description, so each edit is recorded under that description. Athlete, Event, Enter and Seed
 * build common fixtures on top of Run. Data calls Store.Load on every access, so tests read it
 * again after each edit instead of keeping one result.
 */
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Tests.Data;

/// <summary>A competition file in its own temp folder, removed on dispose; edits go through the store as the App does.</summary>
public sealed class DataFile : IDisposable
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("am-data-").FullName;
    public string Path => System.IO.Path.Combine(Folder, "test.amc");
    public CompetitionStore Store { get; private set; }

    /// <summary>
    /// Folder is set by its field initialiser before this constructor runs, so Path already points
    /// inside the new folder when the store opens.
    /// </summary>
    public DataFile() => Store = CompetitionStore.Open(Path);

    public CompetitionData Data => Store.Load();

    public T Run<T>(Func<StoreWriter, T> action, string description = "Правка") => Store.Execute(description, action);
    public void Run(Action<StoreWriter> action, string description = "Правка") => Store.Execute(description, action);

    /// <summary>
    /// The old store is disposed before the same path is opened again, so tests can check what
    /// survives a fresh open.
    /// </summary>
    public void Reopen()
    {
        Store.Dispose();
        Store = CompetitionStore.Open(Path);
    }

    public long Athlete(string lastName, Gender gender = Gender.Male, long? teamId = null) => Run(w =>
    {
        var a = new Athlete { LastName = lastName, FirstName = "И", Gender = gender, TeamId = teamId };
        EntryOperations.SaveAthlete(w, a);
        // The id is read after SaveAthlete inside the same action, so the save must have set it on
        // the object.
        return a.Id;
    });

    public Event Event(string name, Discipline discipline, int? distance, params string[] rounds) =>
        Run(w => EventOperations.Create(w, new Event { Name = name, Discipline = discipline, Distance = distance, Gender = Gender.Male }, rounds));

    /// <summary>Enters new athletes with seed times of 10.00 s, 10.10 s …; returns their entry ids, best first.</summary>
    public List<long> Enter(Event ev, int count, long? teamId = null)
    {
        var ids = Enumerable.Range(0, count).Select(i => Athlete("Бегун" + i, Gender.Male, teamId)).ToList();
        Run(w => EntryOperations.Enter(w, ev.Id, ids));
        // The entries are sorted by the index of their athlete in ids, so entry i belongs to
        // athlete i.
        var entries = Data.EntriesOf(ev).Where(e => ids.Contains(e.AthleteId!.Value)).OrderBy(e => ids.IndexOf(e.AthleteId!.Value)).ToList();
        // Seed marks rise by 100 per position: the first entry gets 10000, the third 10200, so the
        // first id returned is the best seed.
        Run(w => EntryOperations.UpdateEntries(w, entries.Select(e => e.Id), e => e.SeedMark = new Mark(MarkKind.Time, 10000 + 100 * entries.FindIndex(x => x.Id == e.Id))));
        return entries.Select(e => e.Id).ToList();
    }

    /// <summary>Seeds the round with a fixed draw and returns its performances.</summary>
    public List<Performance> Seed(Round round)
    {
        // Random(0) fixes the draw, so repeated runs seed the same heats and lanes.
        Run(w => SeedingOperations.Seed(w, round.Id, new Random(0)));
        return Data.PerformancesOf(round).ToList();
    }

    public void Dispose()
    {
        // The store is disposed before the recursive delete of its folder.
        Store.Dispose();
        Directory.Delete(Folder, true);
    }
}
