/*
 * Tests entry import from end to end. EntrySource reads a file or pasted text and finds its
 * format, sheet and header line. EventMapping matches event names in the rows to the competition's
 * events, using remembered aliases for names chosen by hand. EntryImport.Run then adds athletes,
 * teams, entries and relay teams inside one Execute call and returns an ImportReport of counts and
 * issues. Each test starts from a new file holding four events numbered 1 to 4 in creation order.
 */
using System.Text;
using AthleticsManager.Core.Events;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using AthleticsManager.Exchange.Entries;
using AthleticsManager.Exchange.Text;
using ClosedXML.Excel;

namespace AthleticsManager.Tests.Exchange;

public sealed class EntryImportTests : IDisposable
{
    /// <summary>
    /// A rows are individual entries and the L row a relay team naming three runners. The event
    /// number field sends the second athlete to event 3, the long jump, and the relay to event 4.
    /// The relay row gives the first runner bib 7, and the third runner is a woman.
    /// </summary>
    private const string LynxPad =
        "A,Иванов,Иван,M,Динамо,1,10.52,,LIC1,10.60,10.40\r\n" +
        "A,Smith,John,M,Unattached,3,21-04.00,E,,,\r\n" +
        "L,Динамо,A,M,4,42.10,7,Иванов,Иван,M,8,Петров,Пётр,M,9,Петрова,Анна,F\r\n";

    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
    private readonly CompetitionStore _store;

    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own store; Dispose closes
    /// it before the folder is deleted.
    /// </summary>
    public EntryImportTests() => _store = NewMeet("meet.amc");

    public void Dispose()
    {
        _store.Dispose();
        Directory.Delete(_dir, true);
    }

    // A new competition file with the programme: men's and women's 100 m, long jump, 4×100 m relay.
    private CompetitionStore NewMeet(string name)
    {
        var store = CompetitionStore.Open(Path.Combine(_dir, name));
        // All four events are created in one action in this order, so numbers 1 to 4 match the
        // order of these lines, which Seed relies on.
        store.Execute("Программа", w =>
        {
            EventOperations.Create(w, new Event { Name = "100 м", Gender = Gender.Male, Discipline = Discipline.Track, Distance = 100 }, []);
            EventOperations.Create(w, new Event { Name = "100 м", Gender = Gender.Female, Discipline = Discipline.Track, Distance = 100 }, []);
            EventOperations.Create(w, new Event { Name = "Прыжок в длину", Gender = Gender.Male, Discipline = Discipline.LongJump }, []);
            EventOperations.Create(w, new Event { Name = "Эстафета 4x100 м", Gender = Gender.Male, Discipline = Discipline.Track,
                Distance = 400, IsRelay = true, RelayLegs = 4 }, []);
        });
        return store;
    }

    private string FileOf(string name, byte[] bytes)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    // As the App does: parse, map the events (with remembered aliases), run the import as one action.
    private static ImportReport Import(CompetitionStore store, EntrySource source, IReadOnlyDictionary<string, string>? aliases = null)
    {
        // Parsing happens before mapping, and the whole import runs as one Execute call, so it
        // forms a single edit.
        var file = source.Parse();
        var mapping = EventMapping.Build(file, store.Load().Events, aliases);
        return store.Execute("Импорт", w => EntryImport.Run(w, file, mapping));
    }

    private long? Seed(string lastName, int eventNumber)
    {
        var d = _store.Load();
        var ev = d.Events.Single(e => e.Number == eventNumber);
        // Finds the athlete by last name and returns the raw seed mark value of that athlete's
        // entry in the event, or null when the entry has none; Single throws if the name or the
        // entry is not unique.
        return d.EntriesOf(ev).Single(e => e.AthleteId == d.Athletes.Single(a => a.LastName == lastName).Id).SeedMark?.Value;
    }

    [Fact]
    public void SemicolonCsvInWindows1251_IsImported()
    {
        var path = FileOf("заявка.csv", TextFile.Windows1251.GetBytes(
            "Заявка на первенство города\r\nФамилия;Имя;Пол;Дата рождения;Команда;Вид;Результат;Разряд\r\n" +
            "Иванов;Иван;м;12.03.2005;Динамо;100 м;10,52\r\nЁлкина;Анна;ж;2006;Динамо;100 м;12,1\r\n" +
            "Кузнецов;Олег;м;2004;Динамо;100 м, Прыжок в длину;;кмс\r\n"));
        var source = EntrySource.FromFile(path);

        var report = Import(_store, source);

        Assert.Equal(2, source.HeaderLine);
        Assert.Empty(report.Issues);
        // Three athletes, one shared team and four entries: one each for the first two and two for
        // the third. The rank written in lower case is stored in upper case.
        Assert.Equal((3, 1, 4), (report.AthletesAdded, report.TeamsAdded, report.EntriesAdded));
        // One rank for two events holds for both.
        Assert.Equal(["КМС", "КМС"], _store.Load().Entries.Where(e => e.SportsRank.Length > 0).Select(e => e.SportsRank));
        // Decimal commas read as milliseconds: "10,52" gives 10520 and "12,1" gives 12100.
        Assert.Equal(10520, Seed("Иванов", 1));
        Assert.Equal(12100, Seed("Ёлкина", 2));
        // The full birth date is read day first.
        Assert.Equal(new DateTime(2005, 3, 12), _store.Load().Athletes.Single(a => a.LastName == "Иванов").BirthDate);
    }

    [Fact]
    public void CommaCsvInUtf8WithQuotedFields_IsImported()
    {
        // UTF-8 with commas and quoted fields. A doubled quote inside quotes is a literal quote, a
        // comma inside quotes stays in the field, and a quoted note spans a line break without
        // starting a new row.
        var path = FileOf("entries.csv", Encoding.UTF8.GetBytes(
            "\"Фамилия\",\"Имя\",\"Пол\",\"Год рождения\",\"Команда\",\"Примечание\",\"Вид\",\"Результат\"\n" +
            "\"Сидоров\",\"Пётр\",\"М\",\"2005\",\"СШОР \"\"Юность\"\", Москва\",\"травма\nв мае\",\"Прыжок в длину\",\"6,45\"\n" +
            "Кузнецов,Олег,М,2004,\"СШОР \"\"Юность\"\", Москва\",,100 м,\"11,05\"\n"));

        var report = Import(_store, EntrySource.FromFile(path));

        Assert.Empty(report.Issues);
        var d = _store.Load();
        // The team name keeps its inner quotes and comma, and the note keeps its newline.
        Assert.Equal("СШОР \"Юность\", Москва", Assert.Single(d.Teams).Name);
        Assert.Equal("травма\nв мае", d.Athletes.Single(a => a.FirstName == "Пётр").Note);
        // "6,45" in the long jump becomes a distance of 6450, while "11,05" in the 100 m is a time
        // of 11050.
        Assert.Equal(6450, Seed("Сидоров", 3));
        Assert.Equal(11050, Seed("Кузнецов", 1));
    }

    [Fact]
    public void XlsxWithTwoSheets_ReadsTheEntrySheetBelowItsTitle()
    {
        var path = Path.Combine(_dir, "entries.xlsx");
        // The first sheet holds only a title, so the reader has to choose the second sheet (index
        // 1) and find the header on its second row.
        using (var book = new XLWorkbook())
        {
            book.AddWorksheet("Титул").Cell(1, 1).Value = "Первенство города";
            var sheet = book.AddWorksheet("Заявка");
            sheet.Cell(1, 1).Value = "Заявка команды";
            string[] header = ["Фамилия", "Имя", "Пол", "Дата рождения", "Вид", "Результат"];
            for (var c = 0; c < header.Length; c++) sheet.Cell(2, c + 1).Value = header[c];
            sheet.Cell(3, 1).Value = "Иванов";
            sheet.Cell(3, 2).Value = "Иван";
            sheet.Cell(3, 3).Value = "М";
            // The birth date and result are written as date and number cells, not text; the number
            // 10.52 still reads as 10520.
            sheet.Cell(3, 4).Value = new DateTime(2005, 3, 12);
            sheet.Cell(3, 5).Value = "100 м";
            sheet.Cell(3, 6).Value = 10.52;
            book.SaveAs(path);
        }
        var source = EntrySource.FromFile(path);

        var report = Import(_store, source);

        Assert.Equal((true, 1, 2), (source.IsWorkbook, source.SheetIndex, source.HeaderLine));
        Assert.Empty(report.Issues);
        Assert.Equal(10520, Seed("Иванов", 1));
        Assert.Equal(new DateTime(2005, 3, 12), _store.Load().Athletes.Single().BirthDate);
    }

    [Fact]
    public void LynxPadFile_EntersAthletesAndRelayTeam()
    {
        var path = Path.Combine(_dir, "lynx.txt");
        // Written as UTF-16; FromFile must still find the encoding and the row format.
        TextFile.Write(path, LynxPad, TextFile.Utf16);
        var source = EntrySource.FromFile(path);

        var report = Import(_store, source);

        Assert.Equal(EntryFormat.LynxPad, source.Format);
        // A woman named in the men's relay team is left out of it, with a warning.
        Assert.Equal((ImportSeverity.Warning, RuleCode.GenderMismatch), (Assert.Single(report.Issues).Severity, report.Issues[0].Rule!.Code));
        // Only two legs are set: the woman's place in the men's relay is left out with a warning,
        // and the import continues.
        Assert.Equal((3, 1, 2), (report.EntriesAdded, report.RelayTeamsAdded, report.RelayLegsSet));
        var d = _store.Load();
        Assert.Equal(6500, Seed("Smith", 3)); // 21 ft 4 in
        // The unattached marker in the team field leaves the athlete without a team instead of
        // creating one.
        Assert.Null(d.Athletes.Single(a => a.LastName == "Smith").TeamId);
        // The bib comes from the relay row and the licence from the athlete row.
        Assert.Equal(("7", "LIC1"), (d.Athletes.Single(a => a.LastName == "Иванов").Bib, d.Athletes.Single(a => a.LastName == "Иванов").License));
        Assert.Equal("А", Assert.Single(d.RelayTeams).Designation);
        // Legs follow the order of the runners in the relay row.
        Assert.Equal(["Иванов", "Петров"], d.RelayMembers.OrderBy(m => m.Leg).Select(m => d.Athletes.Single(a => a.Id == m.AthleteId).LastName));
    }

    [Fact]
    public void PastedTextWithoutHeader_IsReadInTheHeaderlessColumns()
    {
        // Tab-separated text with no header is read by column position: last, first and middle
        // name, gender, birth year, team, then event and result further along. The empty cells
        // keep the later columns in place.
        var source = EntrySource.FromText("Петрова\tАнна\t\tж\t2006\tДинамо\t\t\t\t100 м\t12,30\r\n" +
                                          "Сидорова\tМария\tИвановна\tж\t2007\tСпартак\t\t\t\t100 м\t12,45\r\n");

        var report = Import(_store, source);

        Assert.Null(source.HeaderLine);
        // Each row names a different team, so two teams are added.
        Assert.Equal((2, 2), (report.TeamsAdded, report.EntriesAdded));
        Assert.Equal(12450, Seed("Сидорова", 2));
        // A bare year in the birth column fills BirthYear.
        Assert.Equal(2007, _store.Load().Athletes.Single(a => a.MiddleName == "Ивановна").BirthYear);
    }

    [Fact]
    public void EventChosenByHand_IsRememberedForTheNextFile()
    {
        // The event name matches no event, so its item stays Unknown until Choose assigns event 1
        // by hand.
        var first = EntrySource.FromText("Фамилия;Имя;Пол;Вид\nИванов;Иван;М;Спринт").Parse();
        var mapping = EventMapping.Build(first, _store.Load().Events);
        var item = Assert.Single(mapping.Items);
        Assert.Equal(MappingState.Unknown, item.State);
        mapping.Choose(item, _store.Load().Events.Single(e => e.Number == 1).Id);
        // The hand choice comes back from ManualAliases as a key and a code, which later builds
        // take as a dictionary.
        var aliases = mapping.ManualAliases().ToDictionary(a => a.Key, a => a.Code);

        // The next file writes the name in lower case; the remembered alias still matches, and the
        // item is marked Remembered.
        var next = EntrySource.FromText("Фамилия;Имя;Пол;Вид\nПетров;Пётр;М;спринт");
        var remembered = EventMapping.Build(next.Parse(), _store.Load().Events, aliases);
        var report = Import(_store, next, aliases);

        Assert.Equal(MappingState.Remembered, Assert.Single(remembered.Items).State);
        Assert.Equal(1, report.EntriesAdded);
        // The file has no result column, so the entry gets no seed mark.
        Assert.Null(Seed("Петров", 1));
    }

    [Fact]
    public void Report_NamesBadBirthTakenBibUnknownEventAndMissingLastName()
    {
        var source = EntrySource.FromText("Номер;Фамилия;Имя;Пол;Дата рождения;Вид\n" +
                                          "7;Иванов;Иван;М;12.03.2005;100 м\n" +
                                          "7;Петров;Пётр;М;2005;100 м\n" +
                                          ";Сидоров;Олег;М;31.02.2005;100 м\n" +
                                          ";Кузнецов;Ян;М;2005;Метание тапка\n" +
                                          ";;Олег;М;2005;100 м\n");

        var report = Import(_store, source);

        Assert.Equal([(3, ImportSeverity.Warning, ImportIssueCode.BibTaken), (4, ImportSeverity.Warning, ImportIssueCode.BadBirth),
            (5, ImportSeverity.Error, ImportIssueCode.EventNotFound), (6, ImportSeverity.Error, ImportIssueCode.NameMissing)],
            report.Issues.Select(i => (i.Line, i.Severity, i.Code)));
        // The bib warning names the bib and the athlete who already holds it.
        Assert.Equal(["7", "Иванов Иван"], report.Issues[0].Args);
        Assert.Equal("31.02.2005", report.Issues[1].Args[0]);
        Assert.Equal("Метание тапка", report.Issues[2].Args[0]);
        // Five rows were read and two skipped, leaving three entries.
        Assert.Equal((5, 2, 3), (report.Rows, report.RowsSkipped, report.EntriesAdded));
        // The athlete whose bib was taken is imported with an empty bib instead of sharing 7.
        Assert.Equal("", _store.Load().Athletes.Single(a => a.LastName == "Петров").Bib);
    }
}
