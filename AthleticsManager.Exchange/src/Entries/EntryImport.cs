/*
 * Applies a parsed entry sheet to the store. Each record either puts one athlete into one event or
 * lists a whole relay team, and the teams, athletes, relay teams, entries and relay legs it names
 * are found or created. Run copies the parser's issues and builds the instance, which loads the
 * store once into in-memory lists. It then sends every record through Row in file order. Every
 * insert and update goes both to the writer and to those lists, so a later row sees what an
 * earlier row created. Athletes and entries that already exist only get their empty fields filled,
 * and issues are sorted by line at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;

namespace AthleticsManager.Exchange.Entries;

/// <summary>
/// Applying заявок.
/// </summary>
public sealed class EntryImport
{
    /// <summary>
    /// Team texts that mean "no team". TeamName compares against them after trimming and
    /// lower-casing the input.
    /// </summary>
    private static readonly string[] Unattached = ["unattached", "лично", "личн", "л/з", "лз", "-", "—"];

    /// <summary>
    /// Обозначения команд — кириллические буквы «А, Б, В, Г, Д…»: латинская буква в листе
    /// переводится в букву этой строки с тем же номером.
    /// </summary>
    private const string Letters = "АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЭЮЯ";

    private readonly StoreWriter _w;
    private readonly ImportReport _report;
    /// <summary>
    /// In-memory copies of the store, loaded once by the constructor. Each insert below also
    /// appends here, so the lookups for later rows in the same file find records created by earlier
    /// rows.
    /// </summary>
    private readonly List<Team> _teams;
    private readonly List<Athlete> _athletes;
    private readonly List<RelayTeam> _relayTeams;
    private readonly List<Event> _events;
    private readonly List<Entry> _entries;
    private readonly List<RelayMember> _members;
    /// <summary>
    /// Assigned in Run before any row is processed. ResolveEvent depends on it for every event
    /// given by name.
    /// </summary>
    private EventMapping _mapping = null!;

    /// <summary>Спортсмены, обновлённые импортом («Изменено: N»).</summary>
    private readonly HashSet<long> _updatedAthletes = [];

    /// <summary>Какие заявки ОБНОВЛЕНЫ, а какие — созданы заново.</summary>
    private readonly HashSet<long> _updatedEntries = [];
    /// <summary>
    /// Ids of entries inserted during this run. Run excludes them from the update count, and
    /// EnterAthlete uses them to suppress the "already entered" notice for a repeat of a row from
    /// the same file.
    /// </summary>
    private readonly HashSet<long> _newEntries = [];
    /// <summary>
    /// Athletes inserted during this run, so that later fill-ins for them are not counted as
    /// updates.
    /// </summary>
    private readonly HashSet<long> _created = [];

    /// <summary>
    /// Private: only Run builds an instance, and the store is read here once and never re-read.
    /// </summary>
    private EntryImport(StoreWriter w, ImportReport report)
    {
        _w = w;
        _report = report;
        var data = w.Load();
        _teams = data.Teams.ToList();
        _athletes = data.Athletes.ToList();
        _relayTeams = data.RelayTeams.ToList();
        _events = data.Events.ToList();
        _entries = data.Entries.ToList();
        _members = data.RelayMembers.ToList();
    }

    /// <summary>Что в листе уже отвергнуто при разборе (строка без спортсмена/эстафеты, период) — входит в отчёт.</summary>
    public static ImportReport Run(StoreWriter w, EntryFile file, EventMapping? mapping = null)
    {
        // A parser issue with Error severity stands for a row that never reached Record
        // processing. It is counted here as both a row and a skipped row, so the totals cover the
        // whole sheet.
        var report = new ImportReport();

        // Разбор отдаёт выбросы (строки разобрать нельзя — это Error) и предупреждения
        // (строки разбираются и применяются всё равно). Применение добавляет свои
        // проблемы — порядок отчёта строчный, поэтому сортируем всё вместе.
        foreach (var i in file.Issues)
        {
            report.Issues.Add(i);
            if (i.Severity == ImportSeverity.Error)
            {
                report.Rows++;
                report.RowsSkipped++;
            }
        }

        var import = new EntryImport(w, report);
        import._mapping = mapping ?? EventMapping.Build(file, import._events);

        foreach (var r in file.Records)
        {
            import.Row(r);
        }

        // OrderBy is stable, so issues on the same line keep the order in which they were added.
        var sorted = report.Issues.OrderBy(i => i.Line).ToList();
        report.Issues.Clear();
        report.Issues.AddRange(sorted);
        report.AthletesUpdated = import._updatedAthletes.Count;
        // An entry created and then filled again within the same run counts only as added, not as
        // updated.
        report.EntriesUpdated = import._updatedEntries.Count(id => !import._newEntries.Contains(id));
        return report;
    }

    // ------------------------------------------------------------------

    private void Row(EntryRecord r)
    {
        // Issues are appended only, so anything past the saved count belongs to this row. One
        // Error among them marks the whole row skipped, even if an athlete or team was already
        // saved before the error.
        _report.Rows++;
        var before = _report.Issues.Count;

        if (r.IsRelayTeam) RelayRow(r);
        else AthleteRow(r);

        if (_report.Issues.Skip(before).Any(i => i.Severity == ImportSeverity.Error))
            _report.RowsSkipped++;
    }

    /// <summary>Обычная строка — один спортсмен в одну дисциплину.</summary>
    private bool AthleteRow(EntryRecord r)
    {
        var p = r.Athlete;

        // An athlete needs a last name; a first name alone is not enough to save one.
        if (p.LastName.Trim().Length == 0)
        {
            Error(r, ImportIssueCode.NameMissing);
            return false;
        }

        Event? ev = null;

        // Состязание ищется с учётом пола и года рождения из строки.
        if (r.Event.Trim().Length > 0)
        {
            // The parse result is ignored here; a bad birth value is warned about later in
            // FindOrCreateAthlete. Only the year is used, to narrow an ambiguous event mapping.
            RecordFields.TryParseBirth(p.Birth, out var birth, out var y);
            var res = ResolveEvent(r, RecordFields.ParseGender(p.Gender), birth?.Year ?? y);
            if (ReferenceEquals(res, Resolution.Failed)) return false;
            // A Skipped event leaves ev null. The athlete is still saved below, just without an
            // entry.
            if (!ReferenceEquals(res, Resolution.Skipped))
                ev = res.Event;
        }

        var gender = RecordFields.ParseGender(p.Gender);
        if (gender is null)
        {
            // Пол не указан — берём из состязания, если оно не смешанное.
            if (p.Gender.Trim().Length == 0 && ev is { Gender: not Gender.Mixed })
                gender = ev.Gender;
            else
            {
                Error(r, ImportIssueCode.BadGender, p.Gender);
                return false;
            }
        }

        // У спортсмена пол должен быть определён: «смешанный» не годится.
        if (gender == Gender.Mixed)
        {
            Error(r, ImportIssueCode.BadGender, p.Gender);
            return false;
        }

        // Пол спортсмена с листа должен совпадать с полом состязания, если оно не смешанное.
        if (gender is not null && ev is not null &&
            ev.Gender != Gender.Mixed && ev.Gender != gender)
        {
            Error(r, new RuleViolation(RuleCode.GenderMismatch));
            return false;
        }

        // A relay leg needs a club team, because relay teams hang off a team. A blank or
        // "unattached" team text is rejected.
        if (ev is { IsRelay: true } && TeamName(r.Team) is null)
        {
            Error(r, ImportIssueCode.RelayTeamMissing);
            return false;
        }

        var teamId = Team(r.Team, r.TeamRegion);
        // gender is non-null here, since every null path returned above.
        var athlete = FindOrCreateAthlete(r, p, gender!.Value, teamId);
        if (ev is null) return true; // обезличивание — заявок нет

        // For a relay, teamId is non-null because the team-name check above passed and Team
        // creates any missing team.
        return ev.IsRelay
            ? EnterRelayMember(r, ev, athlete, teamId!.Value)
            : EnterAthlete(r, ev, athlete);
    }

    /// <summary>Та же пара спортсмен+состязание — выставлены, а не задвоены.</summary>
    private bool EnterAthlete(EntryRecord r, Event ev, Athlete athlete)
    {
        // An athlete has at most one entry per event, so a repeated row updates that entry instead
        // of adding a second.
        var existing = _entries.FirstOrDefault(e => e.EventId == ev.Id && e.AthleteId == athlete.Id);
        if (existing is null)
        {
            // Правила соревнований могут запретить заявку — отказ.
            var violation = CompetitionRules.CanEnter(athlete, ev, _entries);
            if (violation is not null)
            {
                Error(r, violation);
                return false;
            }

            existing = new Entry
            {
                EventId = ev.Id,
                AthleteId = athlete.Id,
                OutOfCompetition = r.OutOfCompetition,
                SportsRank = r.SportsRank,
            };
            FillMarks(r, ev, existing);
            _w.InsertEntry(existing);
            _entries.Add(existing);
            // The id is read after InsertEntry, the same point at which the rest of this class
            // records new ids.
            _newEntries.Add(existing.Id);
            _report.EntriesAdded++;
            return true;
        }

        // Повторная подача: добираем пропущенное, заполненное не трогаем.
        var changed = FillMarks(r, ev, existing);
        // The sheet only fills a blank rank and can only switch the out-of-competition flag on,
        // never off.
        if (existing.SportsRank.Length == 0 && r.SportsRank.Length > 0)
        {
            existing.SportsRank = r.SportsRank;
            changed = true;
        }

        if (r.OutOfCompetition && !existing.OutOfCompetition)
        {
            existing.OutOfCompetition = true;
            changed = true;
        }

        if (changed)
        {
            _w.UpdateEntry(existing);
            _updatedEntries.Add(existing.Id);
        }
        else if (!_newEntries.Contains(existing.Id))
            _report.Add(r.Line, ImportSeverity.Info, ImportIssueCode.AlreadyEntered);

        return true;
    }

    /// <summary>Участие в эстафете — команда (команда+дисциплина+пол), спортсмен на этап.</summary>
    private bool EnterRelayMember(EntryRecord r, Event ev, Athlete athlete, long teamId)
    {
        // Смешанная эстафета — команда смешанная; иначе команда того же пола, что спортсмен.
        var gender = ev.Gender == Gender.Mixed ? Gender.Mixed : athlete.Gender;
        var relay = FindOrCreateRelayTeam(teamId, Designation(r.RelayDesignation), gender);

        var entry = RelayEntry(r, ev, relay);
        if (entry is null) return false;

        var legs = _members.Where(m => m.EntryId == entry.Id).ToList();

        // Спортсмен уже на эстафете под этой командой — повторная подача.
        if (legs.Any(m => m.AthleteId == athlete.Id)) return true;

        int leg;
        if (r.RelayLeg.Trim().Length > 0)
        {
            // NumberStyles.None accepts digits only. With 4 legs, "3" is accepted, while "5", "0"
            // and "-1" give BadLeg. An explicit leg replaces whoever ran it before.
            if (!int.TryParse(r.RelayLeg.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out leg) ||
                leg < 1 || leg > ev.RelayLegs)
            {
                Error(r, ImportIssueCode.BadLeg, r.RelayLeg, ev.RelayLegs);
                return false;
            }
        }
        else
        {
            // Picks the lowest free leg; for example, legs 1 and 2 taken of 4 gives 3. The range
            // starts at 1, so 0 from FirstOrDefault means no leg is free.
            leg = Enumerable.Range(1, ev.RelayLegs)
                            .FirstOrDefault(l => legs.All(m => m.Leg != l));
            if (leg == 0)
            {
                Error(r, ImportIssueCode.RelayFull, RelayName(relay));
                return false;
            }
        }

        SetLeg(entry, leg, athlete.Id);
        return true;
    }

    /// <summary>Строка команды — весь состав сразу. Лишние сверх числа этапов не ставятся.</summary>
    private bool RelayRow(EntryRecord r)
    {
        // A team row without an event has nothing to attach the team to, so it is reported as an
        // event not found with empty text.
        if (r.Event.Trim().Length == 0)
        {
            Error(r, ImportIssueCode.EventNotFound, "");
            return false;
        }

        var gender = RecordFields.ParseGender(r.RelayGender.Trim());
        // A blank relay gender is allowed and is taken from the event later; unreadable text is
        // not.
        if (gender is null && r.RelayGender.Trim().Length > 0)
        {
            Error(r, ImportIssueCode.BadGender, r.RelayGender.Trim());
            return false;
        }

        // No birth year is passed, so an ambiguous event name cannot be narrowed here and ends in
        // EventAmbiguous.
        var res = ResolveEvent(r, gender, null);
        if (ReferenceEquals(res, Resolution.Failed)) return false;
        // A skipped event returns success, so the row is not counted as skipped; ResolveEvent
        // already added an Info notice.
        if (ReferenceEquals(res, Resolution.Skipped)) return true;
        var ev = res.Event!;

        if (!ev.IsRelay)
        {
            // Состязание нашлось, но это не эстафета. Состава нет вовсе — строке не хватает
            // фамилии; иначе — состав указан для одиночной дисциплины.
            if (r.RelayMembers.Count == 0 && r.RelayDesignation.Trim().Length == 0)
                Error(r, ImportIssueCode.NameMissing);
            else
                Error(r, ImportIssueCode.EventNotRelay, r.Event);
            return false;
        }

        // Пол команды не указан — берём пол состязания.
        gender ??= ev.Gender;

        // A team of either single gender may enter a mixed event; only a single-gender event
        // demands the same gender.
        if (ev.Gender != Gender.Mixed && gender != ev.Gender)
        {
            Error(r, new RuleViolation(RuleCode.GenderMismatch));
            return false;
        }

        if (TeamName(r.Team) is null)
        {
            Error(r, ImportIssueCode.RelayTeamMissing);
            return false;
        }

        // The team-name check just passed, so Team returns an id.
        var teamId = Team(r.Team, r.TeamRegion)!.Value;
        var relay = FindOrCreateRelayTeam(teamId, Designation(r.RelayDesignation), gender!.Value);

        // Повторная подача — выставлена, а не задвоена. Если заявка уже была
        // и строка ничего не изменила — сообщаем об этом.
        var existed = _entries.Any(e => e.EventId == ev.Id && e.RelayTeamId == relay.Id);
        // Snapshot of every counter this row can raise. If the sum is unchanged at the end, the
        // row changed nothing.
        var was = _report.EntriesAdded + _report.RelayLegsSet + _updatedEntries.Count +
                  _report.AthletesAdded + _updatedAthletes.Count;

        var entry = RelayEntry(r, ev, relay);
        if (entry is null) return false;

        // Legs follow list position: member i runs leg i+1. Members past the event's leg count are
        // dropped silently.
        for (var i = 0; i < r.RelayMembers.Count && i < ev.RelayLegs; i++)
        {
            var p = r.RelayMembers[i];
            // A blank member still uses up its position, so the next member keeps its own leg
            // number.
            if (p.LastName.Trim().Length == 0) continue;

            // A member without their own gender inherits the team's. In a mixed event that is
            // Mixed, which is warned about and skipped below.
            var g = RecordFields.ParseGender(p.Gender) ?? gender;
            if (g is null or Gender.Mixed)
            {
                Warning(r, ImportIssueCode.BadGender, p.Gender);
                continue;
            }
            // A member of the other gender does not run in a single-gender relay; skipped too.
            if (ev.Gender != Gender.Mixed && g != ev.Gender)
            {
                _report.Add(r.Line, ImportSeverity.Warning, new RuleViolation(RuleCode.GenderMismatch));
                continue;
            }

            var athlete = FindOrCreateAthlete(r, p, g.Value, teamId);

            // Спортсмен уже стоит в составе этой команды — этап не переставляем.
            if (_members.Any(x => x.EntryId == entry.Id && x.AthleteId == athlete.Id)) continue;

            SetLeg(entry, i + 1, athlete.Id);
        }

        // Reported only for a team that was already entered and gained nothing new from this row.
        if (existed && was == _report.EntriesAdded + _report.RelayLegsSet + _updatedEntries.Count + _report.AthletesAdded + _updatedAthletes.Count)
            _report.Add(r.Line, ImportSeverity.Info, ImportIssueCode.AlreadyEntered);

        return true;
    }

    /// <summary>
    /// Finds or creates the entry for this relay team in this event. Returns null only when the
    /// competition rules refuse a new entry; an existing entry only gets empty marks filled.
    /// </summary>
    private Entry? RelayEntry(EntryRecord r, Event ev, RelayTeam relay)
    {
        var existing = _entries.FirstOrDefault(e => e.EventId == ev.Id && e.RelayTeamId == relay.Id);
        if (existing is null)
        {
            // Правила соревнований могут запретить и заявку команды.
            var violation = CompetitionRules.CanEnter(relay, ev, _entries);
            if (violation is not null)
            {
                Error(r, violation);
                return null;
            }

            existing = new Entry
            {
                EventId = ev.Id,
                RelayTeamId = relay.Id,
                OutOfCompetition = r.OutOfCompetition,
            };
            FillMarks(r, ev, existing);
            _w.InsertEntry(existing);
            _entries.Add(existing);
            _newEntries.Add(existing.Id);
            _report.EntriesAdded++;
        }
        else if (FillMarks(r, ev, existing))
        {
            _w.UpdateEntry(existing);
            _updatedEntries.Add(existing.Id);
        }

        return existing;
    }

    /// <summary>Этап целиком: состав команды очищается и записывается заново по этапам.</summary>
    private void SetLeg(Entry entry, int leg, long athleteId)
    {
        // Any athlete already on this leg is dropped first, so a leg never holds two members.
        _members.RemoveAll(m => m.EntryId == entry.Id && m.Leg == leg);
        var m = new RelayMember { EntryId = entry.Id, Leg = leg, AthleteId = athleteId };
        _members.Add(m);

        // The store's member list for the entry is cleared and rewritten in leg order from memory,
        // so the store always matches the in-memory legs for that entry.
        _w.SetRelayMembers(entry.Id, []);
        foreach (var x in _members.Where(x => x.EntryId == entry.Id).OrderBy(x => x.Leg))
            _w.InsertRelayMember(entry.Id, x.Leg, x.AthleteId);

        // Callers skip athletes already on the entry, so each call counts one real placement.
        _report.RelayLegsSet++;
    }

    private RelayTeam FindOrCreateRelayTeam(long teamId, string designation, Gender gender)
    {
        // Stored designations are trimmed before comparing, and case is ignored.
        var found = _relayTeams.FirstOrDefault(x => x.TeamId == teamId && x.Gender == gender &&
            string.Equals(x.Designation.Trim(), designation, StringComparison.CurrentCultureIgnoreCase));
        if (found is not null) return found;

        found = new RelayTeam { TeamId = teamId, Designation = designation, Gender = gender };
        _w.InsertRelayTeam(found);
        _relayTeams.Add(found);
        _report.RelayTeamsAdded++;
        return found;
    }

    /// <summary>
    /// Normalises a relay team designation. Blank becomes the first letter "А". A single Latin
    /// letter maps to the Cyrillic letter at the same position, so "b" becomes "B", which is index
    /// 1 and gives "Б". Anything else is returned upper-cased.
    /// </summary>
    private static string Designation(string text)
    {
        var t = text.Trim().ToUpperInvariant();
        if (t.Length == 0) return "А";
        if (t.Length == 1 && t[0] is >= 'A' and <= 'Z' && t[0] - 'A' < Letters.Length)
            return Letters[t[0] - 'A'].ToString();
        return t;
    }

    /// <summary>
    /// A missing team gives a null name, which concatenates as empty, so only " — " and the
    /// designation remain.
    /// </summary>
    private string RelayName(RelayTeam relay) =>
        _teams.FirstOrDefault(t => t.Id == relay.TeamId)?.Name + " — " + relay.Designation;

    /// <summary>Номер ИЛИ название, в пределах пола; нет — ошибка строки, разбор идёт дальше.</summary>
    private Resolution ResolveEvent(EntryRecord r, Gender? gender, int? birthYear)
    {
        EventMappingItem? decision = null;
        var text = r.Event.Trim();

        // A number path never consults the mapping. Text that is not plain digits, or a number no
        // event has, is an error.
        if (r.EventIsNumber)
        {
            // «Номер игнорируется, если задано название» — здесь названия нет, берём номер.
            if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                var e = _events.FirstOrDefault(x => x.Number == number);
                if (e is not null) return new Resolution(e);
            }

            Error(r, ImportIssueCode.EventNotFound, text);
            return Resolution.Failed;
        }
        else
        {
            decision = _mapping.Find(r);

            // An event mapped as Skip is not an error: the row is told to go on without an entry,
            // with only an Info notice.
            if (decision?.State == MappingState.Skip)
            {
                _report.Add(r.Line, ImportSeverity.Info, ImportIssueCode.EventSkipped, text);
                return Resolution.Skipped;
            }

            // A mapped id whose event is no longer loaded falls through to the ambiguity and error
            // handling below.
            if (decision?.EventId is { } id)
            {
                var found = _events.FirstOrDefault(e => e.Id == id);
                if (found is not null) return new Resolution(found);
            }

            // Неоднозначное сопоставление — уточняем по году рождения из строки.
            if (decision?.State == MappingState.Ambiguous && birthYear is not null)
            {
                // The matcher is asked again with the row's gender and birth year. Only a single
                // best match resolves the event.
                var match = _mapping.Matcher.Match(text, gender, birthYear);
                if (match.Best is not null) return new Resolution(match.Best);
            }
        }

        // When the name matches only events of the other gender, this is reported as a gender
        // mismatch rather than a missing event.
        if (decision?.OtherGenderOnly == true)
            Error(r, new RuleViolation(RuleCode.GenderMismatch));
        else
            Error(r, decision?.State == MappingState.Ambiguous
                ? ImportIssueCode.EventAmbiguous : ImportIssueCode.EventNotFound, text);
        return Resolution.Failed;
    }

    /// <summary>
    /// Failed and Skipped both carry a null event and differ only by identity, which is why callers
    /// compare them with ReferenceEquals. Any other instance holds a resolved event.
    /// </summary>
    private sealed class Resolution
    {
        public static Resolution Failed { get; } = new(null);
        public static Resolution Skipped { get; } = new(null);
        public Resolution(Event? ev) { Event = ev; }
        public Event? Event { get; }
    }

    private static string? TeamName(string text)
    {
        var t = text.Trim();
        // Returns null for "no team"; for example, "Лично" is lower-cased to "лично" and matches
        // the list.
        return t.Length == 0 || Unattached.Contains(t.ToLowerInvariant()) ? null : t;
    }

    /// <summary>Команда ищется по названию; новая заводится с регионом с листа.</summary>
    private long? Team(string text, string region)
    {
        var name = TeamName(text);
        if (name is null) return null;

        // Names are matched trimmed and case-insensitively. The sheet's region is used only for a
        // new team and never updates an existing one.
        var found = _teams.FirstOrDefault(t => string.Equals(t.Name.Trim(), name, StringComparison.CurrentCultureIgnoreCase));
        if (found is not null)
            return found.Id;

        found = new Team { Name = name, Region = region.Trim() };
        _w.InsertTeam(found);
        _teams.Add(found);
        _report.TeamsAdded++;
        return found.Id;
    }

    /// <summary>
    /// Спортсмен ищется по фамилии, имени, полу, году и команде; среди подходящих предпочитается
    /// совпавший номер, затем та же команда. Не нашёлся — заводится новый; нашёлся — дополняется пустое.
    /// </summary>
    private Athlete FindOrCreateAthlete(EntryRecord r, PersonRecord p, Gender gender, long? teamId)
    {
        // A bad birth value only warns; whatever date or year did parse is still used.
        if (!RecordFields.TryParseBirth(p.Birth, out var birthDate, out var parsedYear))
            Warning(r, ImportIssueCode.BadBirth, p.Birth);

        var year = birthDate?.Year ?? parsedYear;
        var bib = p.Bib.Trim();

        // A field that is unknown on either side does not rule a candidate out, so an athlete
        // without a team or year can match a row that has one.
        var candidates = _athletes.Where(a =>
            Same(a.LastName, p.LastName) && Same(a.FirstName, p.FirstName) && a.Gender == gender &&
            (a.MiddleName.Trim().Length == 0 || p.MiddleName.Trim().Length == 0 || Same(a.MiddleName, p.MiddleName)) &&
            (a.EffectiveBirthYear is null || year is null || a.EffectiveBirthYear == year) &&
            (teamId is null || a.TeamId is null || a.TeamId == teamId)).ToList();

        // Preference order: the same bib, then the same team (both teamless also counts), then the
        // first candidate.
        var athlete = candidates.FirstOrDefault(a => bib.Length > 0 &&
            string.Equals(a.Bib.Trim(), bib, StringComparison.OrdinalIgnoreCase))
            ?? candidates.FirstOrDefault(a => a.TeamId == teamId)
            ?? candidates.FirstOrDefault();

        // athlete is non-null whenever there are candidates. No warning is given when the choice
        // rested on a bib match.
        if (candidates.Count > 1 && !(bib.Length > 0 && athlete!.Bib.Trim() == bib))
            Warning(r, ImportIssueCode.AthleteAmbiguous, $"{p.LastName} {p.FirstName}".Trim());

        // Номер уже занят другим спортсменом — дубль не заводим, спортсмен остаётся без номера.
        if (bib.Length > 0)
        {
            // Cleared here, the bib affects both a new athlete and the fill of an existing one.
            var taken = _athletes.FirstOrDefault(a =>
                a != athlete && string.Equals(a.Bib.Trim(), bib, StringComparison.OrdinalIgnoreCase));
            if (taken is not null)
            {
                Warning(r, ImportIssueCode.BibTaken, bib, $"{taken.LastName} {taken.FirstName}".Trim());
                bib = "";
            }
        }

        // Тёзка из той же команды с другим годом рождения — заводим нового, но предупреждаем.
        var namesake = athlete is null && year is not null
            ? _athletes.FirstOrDefault(a => Same(a.LastName, p.LastName) && Same(a.FirstName, p.FirstName) &&
                a.Gender == gender && a.TeamId == teamId && a.EffectiveBirthYear is { } y && y != year)
            : null;
        if (namesake is not null)
            Warning(r, ImportIssueCode.AthleteConflict,
                $"{namesake.LastName} {namesake.FirstName}".Trim(), namesake.EffectiveBirthYear);

        if (athlete is null)
        {
            athlete = new Athlete
            {
                Bib = bib,
                LastName = p.LastName.Trim(),
                FirstName = p.FirstName.Trim(),
                MiddleName = p.MiddleName.Trim(),
                Gender = gender,
                BirthYear = birthDate is null ? year : null,
                BirthDate = birthDate,
                TeamId = teamId,
                License = p.License.Trim(),
                Coach = p.Coach.Trim(),
                City = p.City.Trim(),
                Region = p.Region.Trim(),
                Note = p.Note.Trim(),
            };
            EntryOperations.SaveAthlete(_w, athlete);
            _athletes.Add(athlete);
            // Recorded so that later rows filling this new athlete do not count it as updated.
            _created.Add(athlete.Id);
            _report.AthletesAdded++;
            return athlete;
        }

        // Кандидат подошёл — переписываем только пустое. Ручную правку не стираем.
        var changed = false;
        // Writes a trimmed value only into a blank field, so data already stored is never
        // replaced. Last name, first name and gender are never changed here.
        void Fill(Func<Athlete, string> get, Action<Athlete, string> set, string value)
        {
            if (get(athlete).Trim().Length > 0 || value.Trim().Length == 0) return;
            set(athlete, value.Trim());
            changed = true;
        }

        Fill(a => a.Bib, (a, v) => a.Bib = v, bib);
        Fill(a => a.MiddleName, (a, v) => a.MiddleName = v, p.MiddleName);
        Fill(a => a.License, (a, v) => a.License = v, p.License);
        Fill(a => a.Coach, (a, v) => a.Coach = v, p.Coach);
        Fill(a => a.City, (a, v) => a.City = v, p.City);
        Fill(a => a.Region, (a, v) => a.Region = v, p.Region);
        Fill(a => a.Note, (a, v) => a.Note = v, p.Note);

        // A full date takes over from a year-only birth and clears BirthYear; a bare year only
        // fills a missing year.
        if (athlete.BirthDate is null && birthDate is not null)
        {
            athlete.BirthDate = birthDate;
            athlete.BirthYear = null;
            changed = true;
        }
        else if (athlete.EffectiveBirthYear is null && parsedYear is not null)
        {
            athlete.BirthYear = parsedYear;
            changed = true;
        }

        if (athlete.TeamId is null && teamId is not null)
        {
            athlete.TeamId = teamId;
            changed = true;
        }

        if (changed)
        {
            _w.UpdateAthlete(athlete);
            if (!_created.Contains(athlete.Id))
                _updatedAthletes.Add(athlete.Id);
        }

        return athlete;
    }

    /// <summary>
    /// Trims, ignores case and treats ё as е, so "Сёмин" and " семин" match.
    /// </summary>
    private static bool Same(string a, string b) =>
        string.Equals(a.Trim().Replace('ё', 'е').Replace('Ё', 'Е'),
                      b.Trim().Replace('ё', 'е').Replace('Ё', 'Е'), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// Заявочный, сезонный и личный результаты разбираются по виду результата дисциплины;
    /// заполняются только пустые. Возвращает: проставлено ли что-то.
    /// </summary>
    private bool FillMarks(EntryRecord r, Event ev, Entry entry)
    {
        Mark? Parse(string text, string field)
        {
            // Empty mark text is silently absent, with no warning.
            if (MarkText.IsEmpty(text)) return null;

            // Marks are read in the unit kind of the event, with the row's imperial flag.
            if (MarkText.TryParse(text, ev.MarkKind, r.Imperial, out var mark))
                return mark;

            Warning(r, ImportIssueCode.BadMark, text.Trim(), field);
            return null;
        }

        var changed = false;

        // Because of the &&, a mark already stored is never parsed again, so bad text for it
        // produces no warning.
        if (entry.SeedMark is null &&
            Parse(r.SeedMark, "seed") is { } seed) { entry.SeedMark = seed; changed = true; }
        if (entry.SeasonBest is null &&
            Parse(r.SeasonBest, "sb") is { } sb) { entry.SeasonBest = sb; changed = true; }
        if (entry.PersonalBest is null &&
            Parse(r.PersonalBest, "pb") is { } pb) { entry.PersonalBest = pb; changed = true; }

        return changed;
    }

    // ---- сообщения -------------------------------------------------------

    private void Error(EntryRecord r, ImportIssueCode code, params object[] args) =>
        _report.Add(r.Line, ImportSeverity.Error, code, args);

    /// <summary>
    /// Every issue carries the row's line, which Run later sorts on. Error severity is what Row
    /// counts as a skipped row.
    /// </summary>
    private void Error(EntryRecord r, RuleViolation rule) =>
        _report.Add(r.Line, ImportSeverity.Error, rule);

    private void Warning(EntryRecord r, ImportIssueCode code, params object[] args) =>
        _report.Add(r.Line, ImportSeverity.Warning, code, args);
}
