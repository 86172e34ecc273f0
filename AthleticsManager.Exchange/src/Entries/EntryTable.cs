using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Exchange.Text;

namespace AthleticsManager.Exchange.Entries;

/// <summary>
/// The general import of entries: one line of it is one <see cref="EntryRecord"/>.
///
/// A table of entries is a flat file whose header is searched among its first lines.
/// Its headers may be Russian or English. Every known header is one alias table, and
/// a header that is not in it is skipped rather than treated as an error.
/// </summary>
public static class EntryTable
{
    /// <summary>The canonical title of a column — used when a table is written, and in the messages.</summary>
    public static string Header(EntryColumn c) => c switch
    {
        EntryColumn.Bib => "Номер",
        EntryColumn.LastName => "Фамилия",
        EntryColumn.FirstName => "Имя",
        EntryColumn.MiddleName => "Отчество",
        EntryColumn.FullName => "ФИО",
        EntryColumn.Gender => "Пол",
        EntryColumn.Birth => "Дата рождения",
        EntryColumn.Team => "Команда",
        EntryColumn.Region => "Регион",
        EntryColumn.City => "Город",
        EntryColumn.SportsRank => "Разряд",
        EntryColumn.Coach => "Тренер",
        EntryColumn.License => "Лицензия",
        EntryColumn.Note => "Примечание",
        EntryColumn.EventNumber => "№ вида",
        EntryColumn.EventName => "Вид",
        EntryColumn.SeedMark => "Заявочный результат",
        EntryColumn.SeasonBest => "Лучший в сезоне",
        EntryColumn.PersonalBest => "Личный рекорд",
        EntryColumn.OutOfCompetition => "Вне конкурса",
        EntryColumn.RelayDesignation => "Эстафета",
        EntryColumn.RelayLeg => "Этап",
        _ => ""
    };

    /// <summary>The columns of a written table, in their order.</summary>
    public static IReadOnlyList<EntryColumn> DefaultColumns { get; } = new[]
    {
        EntryColumn.Bib, EntryColumn.LastName, EntryColumn.FirstName, EntryColumn.MiddleName, EntryColumn.Gender, EntryColumn.Birth,
        EntryColumn.Team, EntryColumn.Region, EntryColumn.City, EntryColumn.SportsRank, EntryColumn.Coach, EntryColumn.License,
        EntryColumn.Note, EntryColumn.EventNumber, EntryColumn.EventName, EntryColumn.SeedMark, EntryColumn.SeasonBest,
        EntryColumn.PersonalBest, EntryColumn.OutOfCompetition, EntryColumn.RelayDesignation, EntryColumn.RelayLeg
    };

    /// <summary>The columns of a header-less table.</summary>
    public static IReadOnlyList<EntryColumn> HeaderlessColumns { get; } = new[]
    {
        EntryColumn.LastName, EntryColumn.FirstName, EntryColumn.MiddleName, EntryColumn.Gender, EntryColumn.Birth, EntryColumn.Team,
        EntryColumn.Region, EntryColumn.SportsRank, EntryColumn.Coach, EntryColumn.EventName, EntryColumn.SeedMark
    };

    private static readonly Dictionary<string, EntryColumn> Aliases = BuildAliases();

    /// <summary>
    /// Every header this tool knows, keyed by its normalized form (see <see cref="HeaderKey"/>).
    /// When two aliases normalize to the same key, the later one wins.
    /// </summary>
    private static Dictionary<string, EntryColumn> BuildAliases()
    {
        var map = new Dictionary<string, EntryColumn>();

        void A(EntryColumn c, params string[] names)
        {
            // Assigning by indexer means a key listed twice goes to the last call. Order the calls
            // below with that in mind.
            foreach (var n in names) map[HeaderKey(n)] = c;
        }

        // These headers name a running-number column. They resolve to Skip, so Recognize still
        // returns null for them and they never count towards a header's known columns.
        A(EntryColumn.Skip, "№ п/п", "п/п", "№п/п", "n", "no", "№ пп");

        // A bare "№" is read as the bib. "n" and "no" were already taken by the Skip list above.
        A(EntryColumn.Bib, "номер", "№", "ст. номер", "стартовый номер", "нагрудный номер", "старт. №", "ст. №", "bib", "id",
            "№ участника", "номер участника", "номер уч-ка", "нагр. №", "нагрудный №", "стартовый №");

        A(EntryColumn.LastName, "фамилия", "last name", "lastname", "surname");
        A(EntryColumn.FirstName, "имя", "first name", "firstname");
        A(EntryColumn.MiddleName, "отчество", "middle name");

        A(EntryColumn.FullName, "фио", "ф.и.о.", "фамилия имя", "фамилия, имя", "фамилия имя отчество", "фамилия, имя, отчество",
            "спортсмен", "участник", "name", "athlete");

        A(EntryColumn.Gender, "пол", "gender", "sex");

        // HeaderKey drops '.' and '/', so "д/р" is looked up as "др" and "дата рожд." as "дата
        // рожд".
        A(EntryColumn.Birth, "дата рождения", "дата рожд.", "д.р.", "д/р", "год рождения", "г.р.", "г/р", "год рожд.", "год",
            "дата рожд", "birth", "birth date", "date of birth", "dob");

        A(EntryColumn.Team, "команда", "организация", "клуб", "коллектив", "спортивная организация", "ведомство",
            "название команды", "команда/организация", "организация/клуб", "спортшкола", "школа", "сш",
            "team", "club", "affiliation");
        A(EntryColumn.Region, "регион", "субъект", "субъект рф", "область", "регион/город", "город/регион", "region");
        A(EntryColumn.City, "город", "населённый пункт", "city");

        A(EntryColumn.SportsRank, "разряд", "звание", "разряд/звание", "разряд, звание", "спортивный разряд", "квалификация",
            "спорт. квал.", "rank");

        A(EntryColumn.Coach, "тренер", "тренеры", "тренер(ы)", "фио тренера", "ф.и.о. тренера", "личный тренер", "coach");

        A(EntryColumn.License, "лицензия", "license");
        A(EntryColumn.Note, "примечание", "примечания", "note", "notes");

        A(EntryColumn.EventNumber, "№ вида", "номер вида", "event no", "event number");
        A(EntryColumn.EventName, "вид", "виды", "вид программы", "виды программы", "вид спорта", "дисциплина", "дисциплины",
            "вид/дисциплина", "event", "events");

        A(EntryColumn.SeedMark, "заявочный результат", "заявочный", "заявка", "результат", "лучший результат",
            "заявленный результат", "результат заявки", "seed", "seed mark", "entry mark");
        A(EntryColumn.SeasonBest, "лучший в сезоне", "лучший результат сезона", "sb", "season best");
        A(EntryColumn.PersonalBest, "личный рекорд", "pb", "personal best");
        A(EntryColumn.OutOfCompetition, "вне конкурса", "в/к", "вк");

        A(EntryColumn.RelayDesignation, "эстафета", "эстафетная команда", "команда эстафеты", "relay");
        A(EntryColumn.RelayLeg, "этап", "leg");

        return map;
    }

    /// <summary>A header normalized for the lookup: lowercase, trimmed, one space at most between the words.</summary>
    private static string HeaderKey(string header)
    {
        var sb = new StringBuilder();
        // Folding 'ё' into 'е' lets "населённый пункт" match whether or not the file spells it
        // with 'ё'.
        foreach (var c in header.ToLowerInvariant().Replace('ё', 'е'))
        {
            // brackets, quotes, slashes and punctuation next to a header are dropped
            if (c is '(' or ')' or '"' or '\\' or '/' or ',' or '.' or ':' or '*') continue;

            if (char.IsWhiteSpace(c))
            {
                // Whitespace before the first character is never appended, and runs collapse to
                // one space. For example, "  Дата   рожд. " becomes "дата рожд".
                if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
            }
            else sb.Append(c);
        }
        // Trim removes the single space that trailing whitespace can leave behind.
        return sb.ToString().Trim();
    }

    /// <summary>The column a header stands for; null when this tool does not know it.</summary>
    public static EntryColumn? Recognize(string header)
        => Aliases.TryGetValue(HeaderKey(header), out var c) && c != EntryColumn.Skip ? c : null;

    /// <summary>
    /// Whether a line is the header of a flat table, and what its columns mean; null when
    /// the line is not a header.
    /// </summary>
    public static List<EntryColumn>? FromHeader(CsvLine header)
    {
        // Unknown headers become Skip rather than being removed, so column i still lines up with
        // field i of every data line.
        var columns = header.Fields.Select(f => Recognize(f) ?? EntryColumn.Skip).ToList();

        var known = columns.Count(c => c != EntryColumn.Skip);
        bool hasName = columns.Any(c => c is EntryColumn.LastName or EntryColumn.FullName);

        // two known columns are enough when one of them is a name; otherwise three are needed
        if (known < 2 || (!hasName && known < 3)) return null;

        // a column recognized twice is read from its first occurrence only
        var used = new HashSet<EntryColumn>();
        for (var i = 0; i < columns.Count; i++)
        {
            // After this loop each column other than Skip occurs at most once, which IndexOf
            // relies on.
            if (columns[i] != EntryColumn.Skip && !used.Add(columns[i])) columns[i] = EntryColumn.Skip;
        }
        return columns;
    }

    /// <summary>The header among the first thirty non-blank lines of a file that knows the most columns, and its columns.</summary>
    public static (int Line, List<EntryColumn> Columns)? FindHeader(IReadOnlyList<CsvLine> lines)
    {
        (int, List<EntryColumn>)? best = null;
        int bestScore = 0;

        // The thirty are counted after blank lines are dropped. The result holds the line's own
        // Number, not its position in the list.
        foreach (var l in lines.Where(l => !l.IsBlank).Take(30))
        {
            var columns = FromHeader(l);
            if (columns == null) continue;

            int score = columns.Count(c => c != EntryColumn.Skip);
            // Strictly greater means that among equally good candidates the earliest line wins.
            if (score > bestScore)
            {
                best = (l.Number, columns);
                bestScore = score;
            }
        }
        return best;
    }

    /// <summary>
    /// Turns a table into records. A line becomes one record per event named in it; a
    /// line that names neither an athlete nor an event is skipped.
    /// </summary>
    public static EntryFile Parse(IReadOnlyList<CsvLine> lines, IReadOnlyList<EntryColumn> columns, int? headerLine)
    {
        var file = new EntryFile();

        // Lines up to and including the header line are skipped by their Number, so title lines
        // above the header are never read as entries.
        foreach (var l in lines.Where(l => !l.IsBlank && (headerLine == null || l.Number > headerLine)))
        {
            string Get(EntryColumn c)
            {
                // The first matching column is used, or "" when the table has no such column.
                int i = IndexOf(columns, c);
                return i < 0 ? "" : l[i];
            }

            var person = new PersonRecord
            {
                Bib = Get(EntryColumn.Bib),
                LastName = Get(EntryColumn.LastName),
                FirstName = Get(EntryColumn.FirstName),
                MiddleName = Get(EntryColumn.MiddleName),
                Gender = Get(EntryColumn.Gender),
                Birth = Get(EntryColumn.Birth),
                License = Get(EntryColumn.License),
                Coach = Get(EntryColumn.Coach),
                City = Get(EntryColumn.City),
                Region = Get(EntryColumn.Region),
                Note = Get(EntryColumn.Note)
            };

            string fullName = Get(EntryColumn.FullName);
            // The full name is split only when there is no separate last name, so a LastName
            // column always takes precedence over FullName.
            if (fullName.Length > 0 && person.LastName.Length == 0)
            {
                var firstName = person.FirstName;
                var middleName = person.MiddleName;

                RecordFields.SplitFullName(fullName, person);

                // a column the full name does not fill keeps its own value
                if (firstName.Length > 0 && person.FirstName.Length == 0) person.FirstName = firstName;
                if (middleName.Length > 0 && person.MiddleName.Length == 0) person.MiddleName = middleName;
            }

            var sportsRank = Get(EntryColumn.SportsRank);
            // A rank cell holding the out-of-competition marker sets the flag.
            bool outOfCompetition = IsYes(Get(EntryColumn.OutOfCompetition)) || SportsRanks.IsOutOfCompetition(sportsRank);
            // That marker is then cleared, so it is never stored as a rank.
            if (SportsRanks.IsOutOfCompetition(sportsRank)) sportsRank = "";

            // A line starting with "итого" or "всего" loses its name. If it names no event, it is
            // skipped below as having no name.
            if (IsTotalLine(person.LastName))
            {
                person.LastName = "";
                person.FirstName = "";
            }

            bool hasAthlete = person.LastName.Length > 0 || person.FirstName.Length > 0;

            var record = new EntryRecord
            {
                Line = l.Number,
                Athlete = hasAthlete ? person : null,
                Team = Get(EntryColumn.Team),
                TeamRegion = Get(EntryColumn.Region),
                OutOfCompetition = outOfCompetition,
                SportsRank = sportsRank.Trim(),
                RelayDesignation = Get(EntryColumn.RelayDesignation),
                RelayLeg = Get(EntryColumn.RelayLeg),
                RelayGender = hasAthlete ? "" : Get(EntryColumn.Gender)
            };

            // The event number is ignored when a name is given. "3, 5" yields ["3", "5"],
            // and EventIsNumber records which source was used.
            string eventName = Get(EntryColumn.EventName);
            string eventNumber = eventName.Length > 0 ? "" : Get(EntryColumn.EventNumber);
            var eventNames = eventNumber.Length > 0
                ? eventNumber.Split([',', ';', '/', ' '], StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList()
                : EventListSplitter.Split(eventName);

            // a line without an athlete and without an event carries nothing
            if (!hasAthlete && eventNames.Count == 0)
            {
                file.Skip(l.Number, ImportIssueCode.NameMissing);
                continue;
            }

            // An athlete with no event is still kept, as one record without an Event.
            if (eventNames.Count == 0)
            {
                file.Records.Add(record);
                continue;
            }

            // event-specific columns can be one value per named event ("500/1000")
            var marks = PerEvent(file, l.Number, Get(EntryColumn.SeedMark), eventNames.Count, ImportIssueCode.MarkListMismatch);
            // A single rank is the athlete's own and holds for every event on the line.
            var ranks = EventListSplitter.SplitValues(record.SportsRank) is { Count: 1 } one
                ? Enumerable.Repeat(one[0], eventNames.Count).ToArray()
                : PerEvent(file, l.Number, record.SportsRank, eventNames.Count, ImportIssueCode.RankListMismatch);

            for (int i = 0; i < eventNames.Count; i++)
            {
                // The records made from one line share the same PersonRecord instance.
                var e = Copy(record);
                e.Event = eventNames[i];
                e.EventIsNumber = eventNumber.Length > 0;
                e.SeedMark = marks[i];
                e.SportsRank = SportsRanks.Normalize(ranks[i]);

                // Season and personal bests are not split per event, so they are only taken when
                // the line names exactly one event.
                if (eventNames.Count == 1)
                {
                    e.SeasonBest = Get(EntryColumn.SeasonBest);
                    e.PersonalBest = Get(EntryColumn.PersonalBest);
                }

                file.Records.Add(e);
            }
        }

        return file;
    }

    private static int IndexOf(IReadOnlyList<EntryColumn> columns, EntryColumn c)
    {
        // Returns -1 when the column is absent; Get turns that into "".
        for (int i = 0; i < columns.Count; i++) if (columns[i] == c) return i;
        return -1;
    }

    /// <summary>A cell of a column that can carry one value per named event.</summary>
    private static string[] PerEvent(EntryFile file, int line, string cell, int count, ImportIssueCode mismatch)
    {
        var result = new string[count];
        // Slots start as "" so callers never see null, even after a mismatch.
        for (int i = 0; i < count; i++) result[i] = "";

        // A blank cell gives every event an empty value without a warning.
        if (cell.Trim().Length == 0) return result;
        // With a single event the whole cell is kept, so "500/1000" stays intact as one value.
        if (count == 1)
        {
            result[0] = cell.Trim();
            return result;
        }

        var values = EventListSplitter.SplitValues(cell);
        // Any other count is a mismatch. It is warned about, and every event gets "".
        if (values.Count == count) return values.ToArray();

        file.Warn(line, mismatch, cell.Trim(), count);
        return result;
    }

    private static bool IsTotalLine(string text)
    {
        var t = text.Trim().ToLowerInvariant();
        // This is a prefix match, so "Итого:" and "Всего участников" both count as total lines.
        return t.StartsWith("итого", StringComparison.Ordinal) || t.StartsWith("всего", StringComparison.Ordinal);
    }

    private static bool IsYes(string text)
    {
        var t = text.Trim().ToLowerInvariant();
        // Both "x" and "х" are accepted: the Latin letter and the Cyrillic one.
        return t is "да" or "вк" or "в/к" or "yes" or "true" or "+" or "1" or "v" or "x" or "х";
    }

    /// <summary>
    /// Event, SeedMark, SeasonBest and PersonalBest are left out on purpose; Parse sets them per
    /// event.
    /// </summary>
    private static EntryRecord Copy(EntryRecord r) => new EntryRecord
    {
        Line = r.Line,
        Athlete = r.Athlete,
        Team = r.Team,
        TeamRegion = r.TeamRegion,
        OutOfCompetition = r.OutOfCompetition,
        SportsRank = r.SportsRank,
        RelayDesignation = r.RelayDesignation,
        RelayLeg = r.RelayLeg,
        RelayGender = r.RelayGender
    };

    /// <summary>The competition's entries as ONE general table — the same twenty-one columns an import reads, one line per entry.</summary>
    /// <remarks>
    /// <para>
    /// Events are written in the order of their numbers, and the entries of an event in
    /// the order of their ids. A relay is written as one line per roster member; a relay
    /// without a roster appears with its own fields alone.
    /// </para>
    /// <para>
    /// When every event is written, athletes without entries follow, each on a line of
    /// his own, ordered by last and first name.
    /// </para>
    /// </remarks>
    /// <param name="eventIds">Write only these events' entries and relays; null writes every event.</param>
    /// <param name="athletesWithoutEntries">Append a line for each athlete that no entry names (only when every event is written).</param>
    public static string Write(CompetitionData d, char delimiter, IEnumerable<long>? eventIds = null, bool athletesWithoutEntries = true)
    {
        var columns = DefaultColumns;
        var sb = new StringBuilder();

        void Row(IEnumerable<string> fields)
        {
            // Rows always end in CRLF, whatever the platform.
            sb.Append(Csv.Join(fields, delimiter)).Append("\r\n");
        }

        Row(columns.Select(Header));

        var entered = new HashSet<long>();
        // A null filter means every event. This also enables the trailing block of athletes
        // without entries.
        var events = eventIds == null ? null : new HashSet<long>(eventIds);

        foreach (var ev in d.Events.OrderBy(e => e.Number).Where(e => events == null || events.Contains(e.Id)))
        {
            foreach (var entry in d.EntriesOf(ev).OrderBy(e => e.Id))
            {
                // An entry whose athlete id is unknown falls through to the relay check below
                // instead of writing a row.
                if (entry.AthleteId is { } athleteId)
                {
                    var a = d.Athletes.FirstOrDefault(x => x.Id == athleteId);
                    if (a != null)
                    {
                        Row(columns.Select(c => Cell(d, c, a, ev, entry, null, null)));
                        entered.Add(a.Id);
                        continue;
                    }
                }

                if (entry.RelayTeamId is { } relayId
                    && d.RelayTeams.FirstOrDefault(r => r.Id == relayId) is { } relay)
                {
                    var members = d.RelayMembers.Where(m => m.EntryId == entry.Id).OrderBy(m => m.Leg).ToList();
                    // A relay with no roster still gets one row, showing only its own fields.
                    if (members.Count == 0) Row(columns.Select(c => Cell(d, c, null, ev, entry, relay, null)));

                    foreach (var m in members)
                    {
                        var member = d.Athletes.FirstOrDefault(x => x.Id == m.AthleteId);
                        // A roster member whose athlete is unknown is left out, and it is not
                        // counted as entered.
                        if (member == null) continue;

                        Row(columns.Select(c => Cell(d, c, member, ev, entry, relay, m.Leg)));

                        entered.Add(member.Id);
                    }
                }
            }
        }

        // This block runs only for a full export. With a filter, an athlete entered only in an
        // unselected event would otherwise be listed as having no entries.
        if (athletesWithoutEntries && events == null)
        {
            // entered includes relay members, so an athlete who appears only on a roster is not
            // repeated here.
            foreach (var a in d.Athletes.Where(a => !entered.Contains(a.Id))
                                        .OrderBy(a => a.LastName).ThenBy(a => a.FirstName))
            {
                Row(columns.Select(c => Cell(d, c, a, null, null, null, null)));
            }
        }

        return sb.ToString();
    }

    /// <summary>One cell of an entry by a column header.</summary>
    private static string Cell(CompetitionData d, EntryColumn c,
        Athlete? a, Event? ev, Entry? entry, RelayTeam? relay, int? leg)
    {
        // The invariant culture keeps dates and numbers independent of the machine's locale.
        var inv = CultureInfo.InvariantCulture;
        return c switch
        {
            EntryColumn.Bib => a?.Bib ?? relay?.Bib ?? "",
            EntryColumn.LastName => a?.LastName ?? "",
            EntryColumn.FirstName => a?.FirstName ?? "",
            EntryColumn.MiddleName => a?.MiddleName ?? "",
            EntryColumn.Gender => a != null ? RecordFields.GenderCode(a.Gender) : relay != null ? RecordFields.GenderCode(relay.Gender) : "",
            EntryColumn.Birth => a?.BirthDate is { } bd ? bd.ToString("dd.MM.yyyy", inv) : a?.BirthYear is { } by ? by.ToString(inv) : "",
            EntryColumn.Team => d.TeamOf(relay?.TeamId ?? a?.TeamId)?.Name ?? "",
            EntryColumn.Region => a != null ? a.Region : d.TeamOf(relay?.TeamId)?.Region ?? "",
            EntryColumn.City => a?.City ?? "",
            // the rank of the entry itself, written only on the line of the athlete it names
            EntryColumn.SportsRank =>
                entry != null && a != null && entry.AthleteId == a.Id
                    ? entry.SportsRank
                    : "",
            EntryColumn.Coach => a?.Coach ?? "",
            EntryColumn.License => a?.License ?? "",
            EntryColumn.Note => a?.Note ?? "",
            EntryColumn.EventNumber => ev?.Number.ToString(inv) ?? "",
            EntryColumn.EventName => ev?.Name ?? "",
            EntryColumn.SeedMark => entry?.SeedMark is { } sm ? MarkText.Format(sm) : "",
            EntryColumn.SeasonBest => entry?.SeasonBest is { } sb ? MarkText.Format(sb) : "",
            EntryColumn.PersonalBest => entry?.PersonalBest is { } pb ? MarkText.Format(pb) : "",
            EntryColumn.OutOfCompetition => entry?.OutOfCompetition == true ? "да" : "",
            EntryColumn.RelayDesignation => relay?.Designation ?? "",
            EntryColumn.RelayLeg => leg?.ToString(inv) ?? "",
            _ => ""
        };
    }
}
