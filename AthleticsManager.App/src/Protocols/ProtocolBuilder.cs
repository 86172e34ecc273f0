/*
 * Turns a protocol template and the competition data into a printable Report. Build picks one
 * builder per protocol kind. Each builder turns the template's visible column keys into table
 * columns with value functions and fills a ReportTable. It then opens a section through NewPart,
 * fills the title block with Header, adds the table and ends with Footer. Every builder reads the
 * same competition data, mark format, Russian culture and Today value, and none of them changes
 * that data. A section must exist before anything is added to it, so the width-based orientation
 * is known only once the columns are settled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using AthleticsManager.Reports;
using Mark = AthleticsManager.Core.Marks.Mark;

namespace AthleticsManager.App.Protocols;

/// <summary>
/// Строит отчёты-протоколы по шаблону <see cref="ProtocolTemplate"/> и данным соревнований.
/// </summary>
public sealed class ProtocolBuilder(CompetitionData d, MarkFormatOptions format)
{
    /// <summary>Ширина печатной колонки портретной страницы, см.</summary>
    private const double PortraitWidthCm = 18.6;

    /// <summary>Дата формирования — для подвала отчёта.</summary>
    public DateTime Today { get; init; } = DateTime.Today;

    /// <summary>
    /// Russian culture used for dates, numbers, upper- and lower-casing and sorting, so the output
    /// does not depend on the machine's culture; only reaction times use the invariant culture.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Ru =
        System.Globalization.CultureInfo.GetCultureInfo("ru-RU");

    /// <summary>Отчёт по шаблону для выбранных событий или раундов.</summary>
    public Report Build(ProtocolTemplate t, IReadOnlyList<long> ids)
    {
        // The report title always comes from the template, whatever the protocol kind.
        var report = new Report { Title = t.Title };
        // The program brand footer is attached for built-in templates, or for custom ones that
        // turn on the program info.
        if (t.BuiltIn || t.ShowProgramInfo) report.Brand = Brand.Footer();
        switch (t.Kind)
        {
            case ProtocolKind.Results:
                // For results protocols the ids are event ids. Events come out in the order of the
                // event list, not the order of ids, and ids that match no event are skipped.
                foreach (var ev in d.Events.Where(e => ids.Contains(e.Id))) Results(report, t, ev);
                break;
            case ProtocolKind.StartList:
            case ProtocolKind.RoundResults:
                // For start lists and round results the ids are round ids, processed in the order
                // given; an id with no round yields null and OfType drops it.
                foreach (var r in ids.Select(id => d.Rounds.FirstOrDefault(x => x.Id == id))
                             .OfType<Round>()) RoundProtocol(report, t, r);
                break;
            // These kinds ignore the ids and cover the whole competition; a kind not listed here
            // leaves a report with only its title and, possibly, the brand.
            case ProtocolKind.Participants: Participants(report, t); break;
            case ProtocolKind.Judges: Judges(report, t); break;
            case ProtocolKind.Regions: Regions(report, t); break;
            case ProtocolKind.TeamScores: TeamScores(report, t); break;
            case ProtocolKind.Schedule: Schedule(report, t); break;
        }
        return report;
    }

    /// <summary>Очередная секция отчёта: альбомная, если таблица не помещается на портретную страницу.</summary>
    private ReportPart NewPart(Report report, ProtocolTemplate t, string title, double tableWidth)
    {
        // An explicit portrait or landscape choice in the template wins. Otherwise the table width
        // decides: columns summing to 22 cm go landscape, while the 18.6 cm fixed width gives
        // portrait.
        var orientation = t.Orientation switch
        {
            OrientationChoice.Portrait => PageOrientation.Portrait,
            OrientationChoice.Landscape => PageOrientation.Landscape,
            _ => tableWidth > 21.39
                ? PageOrientation.Landscape : PageOrientation.Portrait
        };
        // Every call adds a new section, so each event, round or list starts on its own part of
        // the report.
        var part = report.AddPart(title, orientation);
        part.FontSize = t.FontSize;
        return part;
    }

    // ---------- титул и подвал страницы ----------

    /// <summary>
    /// Титул страницы: по краям — логотипы, между ними — организаторы; место, название,
    /// участники, даты и номер ЕКП; затем строки заголовка, слева — рекорды,
    /// справа — этапы и погода.
    /// </summary>
    private void Header(ReportPart part, ProtocolTemplate t, IReadOnlyList<string> titleLines,
        Event? ev, IReadOnlyList<Round> stages)
    {
        var c = d.Competition;
        // Secondary text is 1.5 points below the template size but never under 6.5: size 9 gives
        // 7.5, size 7 gives 6.5.
        var small = Math.Max(6.5, t.FontSize - 1.5);
        // A logo column gets an image only when logos are enabled and the competition has that
        // logo; otherwise it stays an empty column.
        ReportBlock[] left = t.ShowLogos && c.LogoLeft is { } logoL
            ? [new ImageBlock(logoL)] : [];
        ReportBlock[] right = t.ShowLogos && c.LogoRight is { } logoR
            ? [new ImageBlock(logoR) { Align = ColumnAlign.Right }] : [];
        // Organizer text is trimmed and upper-cased with Russian rules; blank text leaves the
        // middle column empty.
        ReportBlock[] organizers = t.ShowOrganizers && c.Organizers.Trim().Length > 0
            ? [new TextBlock(c.Organizers.Trim().ToUpper(Ru)) { Size = small, Bold = true, Align = ColumnAlign.Center }]
            : [];
        // The logo strip is added only when at least one of its three columns has content; the
        // 1:4:1 ratio keeps the organizers centered between the logos.
        if (left.Length + right.Length + organizers.Length > 0)
            part.Add(new ColumnsBlock()
                    .Column(1, left).Column(4, organizers).Column(1, right))
                .Add(new SpacerBlock(4));
        // Location and venue go on separate lines, skipping blank ones; when the template hides
        // the venue the left column still exists but holds empty text.
        var venue = t.ShowVenue ? string.Join("\n",
            new[] { c.Location, c.Venue }.Where(s => s.Trim().Length > 0)) : "";
        var dates = new List<string>();
        // DatesText yields an empty string when no start date is set, and then no date line is
        // added.
        var dateText = DatesText();
        if (dateText is { Length: > 0 }) dates.Add(dateText);
        // The EKP number line is added only when the template enables it and the number is not
        // blank.
        if (t.ShowEkp && c.EkpNumber.Trim().Length > 0)
            dates.Add(string.Format(Ru, Strings.Protocol_Ekp, c.EkpNumber.Trim()));
        var middle = new List<ReportBlock>
        {
            new TextBlock(c.Name.Length > 0 ? c.Name : " ")
            {
                // The competition name is the largest text on the page, three points above the
                // template size.
                Size = t.FontSize + 3, Bold = true, Italic = true, Align = ColumnAlign.Center
            }
        };
        if (c.Participants.Trim().Length > 0)
            middle.Add(new TextBlock(c.Participants.Trim())
            {
                Size = t.FontSize + 1, Italic = true, Bold = true, Align = ColumnAlign.Center
            });
        // This row is always added: venue on the left, name and participants in the center, dates
        // and EKP number on the right, in a 1.3:3:1.3 ratio.
        part.Add(new ColumnsBlock()
            .Column(1.3, new TextBlock(venue) { Size = small })
            .Column(3, middle.ToArray())
            .Column(1.3, new TextBlock(string.Join("\n", dates))
                { Size = small, Align = ColumnAlign.Right }));
        part.Add(new SpacerBlock(4));
        var center = new List<ReportBlock>();
        // The first title line is two points above the template size, and every later line is one
        // point above it.
        for (var l = 0; l < titleLines.Count; l++)
            center.Add(new TextBlock(titleLines[l])
            {
                Size = l == 0 ? t.FontSize + 2 : t.FontSize + 1, Bold = true,
                Align = ColumnAlign.Center
            });
        // The timing note appears only for time-measured events that are not combined events; hand
        // timing gets its own text, and any other timing value prints the automatic-timing text.
        if (ev != null && t.ShowTiming && ev.MarkKind == MarkKind.Time && ev.Discipline != Discipline.Combined)
            center.Add(new TextBlock(
                ev.Timing == Timing.Hand ? Strings.Protocol_HandTiming : Strings.Protocol_AutoTiming)
            {
                Size = small + 0.5, Bold = true, Align = ColumnAlign.Center
            });
        var lowerLeft = new List<ReportBlock>();
        if (t.ShowRecords && ev != null)
        {
            // Each record becomes "code  mark  holder" with two spaces between the parts, trimmed
            // so that missing parts leave no trailing gap.
            var records = d.RecordsOf(ev).Select(r =>
                $"{r.Code}  {Texts.Mark(r.Mark, format)}  {r.Holder}".Trim()).ToList();
            if (records.Count > 0)
                lowerLeft.Add(new TextBlock(string.Join("\n", records)) { Size = small });
        }
        var lowerRight = new List<ReportBlock>();
        if (t.ShowStages && stages.Count > 0)
        {
            // A borderless stage table at the small size: stage, date and time columns of 2.2, 1.8
            // and 1.1 cm.
            var table = new ReportTable { Borders = false, FontSize = small }
                .Column(Strings.Protocol_Stage, 2.2, ColumnAlign.Center)
                .Column(Strings.Protocol_StageDate, 1.8, ColumnAlign.Center)
                .Column(Strings.Protocol_StageTime, 1.1, ColumnAlign.Center);
            // Stage names are lower-cased. The date prints whenever a start time exists, but the
            // time only when it is past midnight, so 10:30 prints "10:30" and 00:00 prints
            // nothing.
            foreach (var s in stages)
                table.Row(s.Name.ToLower(Ru), s.StartTime?.ToString("dd.MM.yyyy", Ru) ?? "",
                    s.StartTime is { TimeOfDay.TotalMinutes: > 0 } st ? st.ToString("H:mm", Ru) : "");
            lowerRight.Add(table);
        }
        if (t.ShowWeather)
        {
            // Weather texts are taken from the shown stages only, trimmed and de-duplicated by
            // exact text, then joined with semicolons.
            var weather = stages.Where(r => r.Weather.Trim().Length > 0).Select(r => r.Weather.Trim())
                .Distinct().ToList();
            if (weather.Count > 0)
                lowerRight.Add(new TextBlock(string.Join("; ", weather))
                    { Size = small, Align = ColumnAlign.Right });
        }
        // The bottom row puts records on the left, title lines in the center and stages with
        // weather on the right; it is added even when the side columns are empty.
        part.Add(new ColumnsBlock()
            .Column(1.3, lowerLeft.ToArray()).Column(3, center.ToArray()).Column(1.3, lowerRight.ToArray()));
        part.Add(new SpacerBlock(4));
    }

    /// <summary>Период проведения: «15.06–16.06.2025 г.» или одна дата.</summary>
    private string DatesText()
    {
        var c = d.Competition;
        // Without a start date no period is printed at all.
        if (c.StartDate is not { } start) return "";
        // A missing end date, or an end on the same day, gives a single full date followed by
        // "г.".
        if (c.EndDate is not { } end || end.Date == start.Date)
            return start.ToString("dd.MM.yyyy", Ru) + " г.";
        // A start in the same year as the end drops its year, giving dd.MM–dd.MM.yyyy г.; across
        // years both dates are written in full.
        return start.ToString(start.Year == end.Year ? "dd.MM" : "dd.MM.yyyy", Ru) + "–" +
               end.ToString("dd.MM.yyyy", Ru) + " г.";
    }

    /// <summary>
    /// Подвал: примечания, главный судья и главный секретарь с местом для подписи,
    /// дата формирования и число участников.
    /// </summary>
    private void Footer(ReportPart part, ProtocolTemplate t, IReadOnlyList<string> notes,
        int? participants)
    {
        // Joins the non-blank parts with commas: a name with a blank category and a region prints
        // as "name, region".
        string Person(string name, string category, string region) =>
            string.Join(", ", new[] { name, category, region }.Where(s => s.Trim().Length > 0));
        var c = d.Competition;
        part.Add(new SpacerBlock(6));
        // Notes are joined by line breaks, so only the first note follows the label on its line.
        if (t.ShowRuleNotes && notes.Count > 0)
            part.Add(new TextBlock(Strings.Protocol_Notes + " " + string.Join("\n", notes))
                { SpaceAfterPt = 6 });
        if (t.ShowSignatures)
        {
            // Two borderless columns of 6 and 12.6 cm; together they match the 18.6 cm portrait
            // width.
            var signatures = new ReportTable { Borders = false, ShowHeader = false }
                .Column("", 6);
            signatures.Column("", 12.6);
            signatures.Row(Strings.Protocol_ChiefJudge,
                Person(c.ChiefJudge, c.ChiefJudgeCategory, c.ChiefJudgeRegion));
            signatures.Row("", ""); // место для подписи
            signatures.Row(Strings.Protocol_ChiefSecretary,
                Person(c.ChiefSecretary, c.ChiefSecretaryCategory, c.ChiefSecretaryRegion));
            part.Add(signatures).Add(new SpacerBlock(6));
        }
        // The date comes from Today, so setting Today at construction changes the printed date.
        var dated = t.ShowDateFormed
            ? string.Format(Ru, Strings.Protocol_DateFormed, Today) : "";
        // The participant count prints only when the template asks for it and the caller passes a
        // number; the judges, regions, team score and schedule lists pass null.
        var count = t.ShowParticipantCount && participants is { } p
            ? string.Format(Ru, Strings.Protocol_ParticipantCount, p) : "";
        // The date-and-count row is omitted when both texts are empty.
        if (dated.Length + count.Length > 0)
            part.Add(new ColumnsBlock()
                .Column(1, new TextBlock(dated))
                .Column(1, new TextBlock(count) { Align = ColumnAlign.Right }));
    }

    /// <summary>Имя участника в формате шаблона: полное, с инициалами или фамилия и имя.</summary>
    private string PersonName(Athlete a, ProtocolTemplate t) => t.NameStyle switch
    {
        NameStyle.Full => string.Join(" ", new[] { a.LastName, a.FirstName, a.MiddleName }
            .Where(s => s.Length > 0)),
        NameStyle.Initials => (a.LastName + " " + Initial(a.FirstName) + Initial(a.MiddleName)).Trim(),
        _ => (a.LastName + " " + a.FirstName).Trim()
    };

    /// <summary>
    /// Takes the first character and adds ". ", so the Initials style gives "Surname A. B." after
    /// the trailing space is trimmed; an empty part adds nothing.
    /// </summary>
    private static string Initial(string s) => s.Length > 0 ? s[..1] + ". " : "";

    /// <summary>Дата рождения по формату шаблона, иначе — год рождения.</summary>
    private static string Birth(Athlete a, ProtocolTemplate t) =>
        t.BirthStyle == BirthStyle.Date && a.BirthDate is { } b
            ? b.ToString("dd.MM.yyyy", Ru)
            : a.EffectiveBirthYear?.ToString(Ru) ?? "";

    /// <summary>
    /// An unknown or null team id falls back to the resource text for athletes without a team.
    /// </summary>
    private string TeamName(long? teamId) => d.TeamOf(teamId)?.Name ?? Strings.Team_Unattached;

    /// <summary>
    /// The athlete's own region wins; otherwise the team's region is used, and an empty string when
    /// neither exists.
    /// </summary>
    private string RegionOf(Athlete a) => a.Region.Length > 0 ? a.Region : d.TeamOf(a.TeamId)?.Region ?? "";

    /// <summary>
    /// Relay entries have no athlete id and give null here; callers then show entry-level text or
    /// relay members.
    /// </summary>
    private Athlete? AthleteOf(Entry e) => e.AthleteId is { } id ? d.Athletes.FirstOrDefault(a => a.Id == id) : null;

    /// <summary>
    /// Members are ordered by leg; a member whose athlete record is missing is dropped by OfType,
    /// so a relay may list fewer rows.
    /// </summary>
    private IReadOnlyList<Athlete> MembersOf(Entry e) => d.RelayMembers.Where(m => m.EntryId == e.Id)
        .OrderBy(m => m.Leg).Select(m => d.Athletes.FirstOrDefault(a => a.Id == m.AthleteId))
        .OfType<Athlete>().ToList();

    /// <summary>Краткий код статуса результата.</summary>
    private static string StatusCode(ResultStatus s) => s switch
    {
        ResultStatus.DNS => "DNS",
        ResultStatus.DNF => "DNF",
        ResultStatus.DQ => "DQ",
        ResultStatus.NM => "NM",
        ResultStatus.SCR => "SCR",
        _ => ""
    };

    /// <summary>Номер правила — часть текста до первого тире.</summary>
    private static string RuleCode(string rule)
    {
        // The rule code is the text before the first " - " (hyphen) and, failing that, before the
        // first " – " (en dash): "X.1 - text" gives "X.1".
        var cut = rule.IndexOf(" - ", StringComparison.Ordinal);
        if (cut < 0) cut = rule.IndexOf(" – ", StringComparison.Ordinal);
        // Text with neither separator is kept whole, only trimmed.
        return (cut < 0 ? rule : rule[..cut]).Trim();
    }

    /// <summary>Результат строки протокола: отметка (с очками многоборья) или статус с номером правила.</summary>
    private string LineResult(StandingLine? line, bool withPoints = false)
    {
        // A missing standing line gives an empty cell, as with an entry that did not take part in
        // that round.
        if (line == null) return "";
        var p = line.Performance;
        // A non-OK status prints its code and the rule code, such as "DQ X.1"; with no rule text
        // the trim leaves just "DQ", and an unknown status with no rule leaves an empty cell.
        if (line.Status != ResultStatus.OK) return (StatusCode(line.Status) + " " + RuleCode(p.StatusRule)).Trim();
        var mark = Texts.Mark(line.Mark, format);
        // Combined-event cells append the discipline points in parentheses, such as "mark (812)";
        // lines without points keep just the mark.
        if (withPoints && line.CombinedPoints is { } points) mark += " (" + points.ToString(Ru) + ")";
        return mark;
    }

    /// <summary>
    /// Примечания: коды статусов с полным текстом правила, без повторов, по алфавиту.
    /// </summary>
    private static IReadOnlyList<string> RuleNotes(IEnumerable<Performance> performances) =>
        performances.Where(p => p is { Status: not ResultStatus.OK } && p.StatusRule.Trim().Length > 0)
            .Select(p => (StatusCode(p.Status) + " " + p.StatusRule.Trim()).Trim())
            .Distinct().OrderBy(s => s, StringComparer.CurrentCulture).ToList();

    /// <summary>Разряд, норматив которого выполнен отметкой.</summary>
    private static string AchievedRank(Event ev, Mark? mark) =>
        mark is not { } m ? "" : ev.RankNorms.FirstOrDefault(n => n.Mark.Kind == m.Kind && !n.Mark.IsBetterThan(m))?.Rank ?? "";

    /// <summary>
    /// True for every event measured in time, whatever its discipline; the reaction column adds its
    /// own check for track.
    /// </summary>
    private static bool IsTrackTime(Event ev) => ev.MarkKind == MarkKind.Time;

    /// <summary>Учитывается ли ветер в раунде: бег до 200 м без эстафет и виды с ветром.</summary>
    private static bool HasWind(Event ev, Round round)
    {
        // A round of a combined event is judged by the discipline of its combined code, not by the
        // event's own discipline.
        var discipline = ev.Discipline == Discipline.Combined && round.CombinedDiscipline is { } code
            ? Disciplines.FromCombinedCode(code) : ev.Discipline;
        // For combined rounds the distance is the leading digits of the code, so "100m" gives 100
        // and a code with no leading digits gives 0; other rounds use the event distance, or 0
        // when it is not set.
        var distance = round.CombinedDiscipline is { } c
            ? int.TryParse(new string(c.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : 0
            : ev.Distance ?? 0;
        // Wind counts for runs (hurdles included) of 1–200 m that are not relays, and for the
        // long and triple jump.
        return discipline == Discipline.Track && !ev.IsRelay && distance is > 0 and <= 200
               || discipline is Discipline.LongJump or Discipline.TripleJump;
    }

    /// <summary>
    /// A round whose standings cannot be computed under the rules is treated as having none;
    /// callers then show empty result cells.
    /// </summary>
    private RoundStandings? SafeStandings(Round round)
    {
        try { return RoundQueries.Standings(d, round); }
        catch (RuleException) { return null; }
    }

    /// <summary>
    /// Общий зачёт события по всем раундам: выбывшие раньше стоят ниже,
    /// строки без места — в конце, по лучшей отметке.
    /// </summary>
    private List<ResultLine> OverallLines(Event ev, IReadOnlyList<Round> rounds)
    {
        // One aggregate line per entry across all rounds, keyed by entry id.
        var lines = new Dictionary<long, ResultLine>();
        // Standings are computed once per round and reused by both passes below; a RuleException
        // turns into null. Round ids must be distinct or ToDictionary throws.
        var standings = rounds.ToDictionary(r => r.Id, r =>
        {
            try { return RoundQueries.Standings(d, r); }
            catch (RuleException) { return null; }
        });
        foreach (var r in rounds)
        {
            var s = standings[r.Id];
            if (s == null) continue;
            foreach (var l in s.Lines)
            {
                // An entry's line is created the first time it appears in any round; First throws
                // if the entry id has no entry.
                if (!lines.TryGetValue(l.Performance.EntryId, out var line))
                    lines[l.Performance.EntryId] = line = new ResultLine(
                        d.Entries.First(e => e.Id == l.Performance.EntryId));
                line.Rounds[r.Id] = l;
                // Only OK results with a mark compete for Best, and IsBetterThan decides which
                // mark wins.
                if (l.Status != ResultStatus.OK || l.Mark is not { } m) continue;
                if (line.Best is not { } best || m.IsBetterThan(best)) line.Best = m;
            }
        }
        var result = new List<ResultLine>();
        var unplaced = new List<ResultLine>();
        var done = new HashSet<long>();
        var place = 0;
        // Rounds are walked from last to first and place keeps counting, so entries eliminated in
        // a later round rank above those eliminated earlier.
        for (var i = rounds.Count - 1; i >= 0; i--)
        {
            if (standings[rounds[i].Id] is not { } s) continue;
            var next = i + 1 < rounds.Count ? rounds[i + 1] : null;
            // An entry is ranked in round i only if it has not been ranked yet and has no
            // performance in the next round, that is, it went out here; in the last round everyone
            // left qualifies.
            var roundLines = s.Lines.Where(l => !done.Contains(l.Performance.EntryId) &&
                (next == null || !d.PerformancesOf(next).Any(p => p.EntryId == l.Performance.EntryId)))
                .ToList();
            var placed = roundLines.Where(l => l.Place != null).ToList();
            for (var k = 0; k < placed.Count; k++)
            {
                // A tie takes the position of the first line with the same round place. It relies
                // on the standings listing lines in place order: with 8 places already given and
                // round places 1, 2, 2, 4, the overall places are 9, 10, 10, 12.
                var first = placed.FindIndex(x => x.Place == placed[k].Place);
                var line = lines[placed[k].Performance.EntryId];
                line.Place = place + first + 1;
                result.Add(line);
            }
            // The counter moves on by the whole group, so the next earlier round starts after all
            // of these entries.
            place += placed.Count;
            // Unplaced lines from every round are held back and appended after all placed ones.
            unplaced.AddRange(roundLines.Where(l => l.Place == null).Select(l => lines[l.Performance.EntryId]));
            foreach (var x in roundLines) done.Add(x.Performance.EntryId);
        }
        // Unplaced lines with a best mark come first, best first: lower-is-better marks by
        // ascending value, others by descending value through negation. Lines without a mark
        // follow in their collected order, since OrderBy is stable.
        result.AddRange(unplaced.OrderBy(l => l.Best == null ? 1 : 0).ThenBy(l =>
            l.Best is not { } m ? 0 : m.LowerIsBetter ? m.Value : -m.Value));
        return result;
    }

    /// <summary>
    /// One entry's aggregate across rounds: its overall place, its standing line per round id and
    /// its best OK mark.
    /// </summary>
    private sealed class ResultLine(Entry entry)
    {
        public Entry Entry { get; } = entry;
        public int? Place { get; set; }
        public Dictionary<long, StandingLine> Rounds { get; } = new();
        public Mark? Best { get; set; }
    }

    /// <summary>
    /// Протокол результатов события по всем раундам: место в общем зачёте, результаты раундов,
    /// серия попыток или высоты последнего раунда.
    /// </summary>
    private void Results(Report report, ProtocolTemplate t, Event ev)
    {
        var rounds = d.RoundsOf(ev).ToList();
        // An event with no rounds adds no section to the report.
        if (rounds.Count == 0) return;
        // Combined events get their own layout and skip the per-round columns below.
        if (RoundQueries.IsCombined(ev)) { Combined(report, t, ev, rounds); return; }
        var overall = OverallLines(ev, rounds);
        var last = rounds[^1];
        // FinalOnly shows only the final round. Otherwise every round that has performances gets
        // its own result column; with none, the last round stands alone.
        var stages = t.Rounds == RoundsLayout.FinalOnly
            ? new List<Round>(1) { last }
            : rounds.Where(r => d.PerformancesOf(r).Any()).ToList();
        // If no round has any performances yet, the last round still gets a result column.
        if (stages.Count == 0) stages = [last];
        var field = Disciplines.IsField(ev.Discipline);
        var vertical = Disciplines.IsVertical(ev.Discipline);
        // Points are fetched only when team scoring is on and the event counts toward it;
        // otherwise an empty map leaves the points cells blank.
        var points = d.Competition.TeamScoring && ev.IsScored
            ? SafePoints(ev) : new Dictionary<long, decimal>();
        // высоты и число попыток последнего раунда — для колонок серии
        var heights = vertical ? RoundQueries.Heights(d, last) : Array.Empty<long>();
        // The number of attempt columns is the larger of the configured attempts and the longest
        // recorded series: with 3 configured and one series of 6, six columns appear.
        var attempts = field && !vertical
            ? Math.Max(last.Attempts, d.PerformancesOf(last).Select(p => p.HorizontalAttempts.Count).DefaultIfEmpty(0).Max()) : 0;
        // Each column has its definition and a value function of the line and an athlete. The
        // athlete is null for a relay team's own cells. The flag marks values that belong to the
        // entry as a whole; in relays those cells span all member rows.
        var columns = new List<(ReportColumn, Func<ResultLine, Athlete?, string>, bool group)>();
        // Columns follow the template's order of visible columns; a key not handled below adds no
        // column.
        foreach (var c in t.Columns.Where(c => c.Visible))
            switch (c.Key)
            {
                case "place":
                    // Out-of-competition entries show the out-of-competition marker instead of a
                    // place.
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, _) => l.Entry.OutOfCompetition ? Strings.Standings_OutOfCompetition
                            : l.Place?.ToString(Ru) ?? "", true));
                    break;
                case "bib":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, a) => a?.Bib ?? Texts.Bib(d, l.Entry), !ev.IsRelay));
                    break;
                case "name":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (l, a) => a != null ? PersonName(a, t) : Texts.Participant(d, l.Entry), !ev.IsRelay));
                    break;
                case "birth":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, a) => a == null ? "" : Birth(a, t), !ev.IsRelay));
                    break;
                case "rank":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, a) => Texts.RankOf(d, l.Entry, a), !ev.IsRelay));
                    break;
                case "region":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (l, a) => a != null ? RegionOf(a) : d.TeamOf(RoundQueries.TeamOf(d, l.Entry))?.Region ?? "", !ev.IsRelay));
                    break;
                case "team":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (l, a) => ev.IsRelay ? Texts.Participant(d, l.Entry) : Texts.TeamOf(d, l.Entry), true));
                    break;
                case "coach":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (l, a) => a?.Coach ?? "", !ev.IsRelay));
                    break;
                case "result":
                    // Track events and field events with more than one stage get one result column
                    // per stage; a single-stage field event shows its result under "best" instead.
                    if (!field || stages.Count > 1)
                        foreach (var round in stages)
                        {
                            // Earlier stages get 0.3 cm extra width and append the qualification
                            // mark after the result; with several stages the header carries the
                            // round name on a second line.
                            var early = stages.Count > 1 && round.Id != last.Id;
                            var title = stages.Count > 1 ? c.Header + "\n" + round.Name.ToLower(Ru) : c.Header;
                            columns.Add((new(title, early ? c.Width + 0.3 : c.Width, ColumnAlign.Right),
                                (l, _) => l.Rounds.TryGetValue(round.Id, out var s)
                                    ? early && s.Qualification is { } q
                                        ? LineResult(s) + " " + Texts.Qualification(q)
                                        : LineResult(s)
                                    : "", true));
                            // A reaction column follows each stage's result only for track events
                            // timed in time. Milliseconds become seconds with three decimals, so
                            // 145 prints "0.145".
                            if (t.Shows("reaction") && IsTrackTime(ev) && ev.Discipline == Discipline.Track
                                && t.Column("reaction") is { } rt)
                                columns.Add((new(rt.Header, rt.Width, ColumnAlign.Right),
                                    (l, _) => l.Rounds.TryGetValue(round.Id, out var s) &&
                                        s.Performance.ReactionTimeMs is { } rms
                                            ? (rms / 1000m).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)
                                            : "", true));
                            // A wind column follows each stage only where HasWind holds and the
                            // event is not a field event; jumps show wind next to "best" instead.
                            if (t.Shows("wind") && HasWind(ev, round) && !field
                                && t.Column("wind") is { } wind)
                                columns.Add((new(wind.Header, wind.Width, ColumnAlign.Right),
                                    (l, _) => l.Rounds.TryGetValue(round.Id, out var s)
                                        ? LineWind(s) : "", true));
                        }
                    break;
                case "series":
                    // Horizontal field events get one column per attempt of the last round. With
                    // more than three attempts a visible "after3" column is inserted after the
                    // third: 6 attempts give 1, 2, 3, after3, 4, 5, 6.
                    if (field && !vertical)
                        for (var i = 0; i < attempts; i++)
                        {
                            // The loop variable is shared by all iterations, so each closure
                            // captures its own copy of the attempt index.
                            var index = i;
                            columns.Add((new((i + 1).ToString(Ru), c.Width, ColumnAlign.Right),
                                (l, _) => Attempt(l, last, index), true));
                            if (i == 2 && attempts > 3 && t.Column("after3") is { Visible: true } a)
                                columns.Add((new(a.Header, a.Width, ColumnAlign.Right),
                                    (l, _) => After3(l, last), true));
                        }
                    // Vertical events get one column per height of the last round, at 80% of the
                    // column width. A height with no attempts recorded for the athlete leaves the
                    // cell empty.
                    if (vertical)
                        foreach (var height in heights)
                            columns.Add((new(new Mark(MarkKind.Height, height).Format(format),
                                c.Width * 0.8, ColumnAlign.Center),
                                (l, _) => l.Rounds.TryGetValue(last.Id, out var s)
                                    ? s.Performance.VerticalAttempts.FirstOrDefault(v => v.Item1.Value == height).Item2 ?? ""
                                    : "", true));
                    break;
                case "best":
                    // "best" is a field-only column, and it reads the last round only.
                    if (!field) break;
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (l, _) => l.Rounds.TryGetValue(last.Id, out var s)
                            ? LineResult(s) : "", true));
                    // Jumps with wind show the wind of the best attempt next to it, using the last
                    // round.
                    if (t.Shows("wind") && HasWind(ev, last) && t.Column("wind") is { } bestWind)
                        columns.Add((new(bestWind.Header, bestWind.Width, ColumnAlign.Right),
                            (l, _) => l.Rounds.TryGetValue(last.Id, out var s)
                                ? LineWind(s) : "", true));
                    break;
                case "achieved":
                    // The achieved rank compares the best mark across all rounds with the event's
                    // rank norms.
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, _) => AchievedRank(ev, l.Best), true));
                    break;
                case "points":
                    // Without team scoring for this event the points column is left out. Entries
                    // with no points show the personal marker when out of competition or without a
                    // team, and stay blank otherwise.
                    if (!d.Competition.TeamScoring || !ev.IsScored) break;
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (l, _) => points.TryGetValue(l.Entry.Id, out var v)
                            ? Texts.Points(v) : l.Entry.OutOfCompetition || RoundQueries.TeamOf(d, l.Entry) == null
                                ? Strings.Protocol_Personal : "", true));
                    break;
                case "note":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (l, _) => l.Rounds.Values.Select(x => x.Performance.StatusRule).FirstOrDefault(s => s.Length > 0) ?? "", true));
                    break;
            }
        var table = new ReportTable();
        // The table takes the column definitions in the same order as the value functions, so
        // cells line up with headers.
        foreach (var col in columns) table.Columns.Add(col.Item1);
        foreach (var line in overall)
            if (ev.IsRelay)
            {
                // A relay gets one row per member, at least one. Entry-level cells sit in the
                // first row and span them all; member cells repeat per member. Four members give
                // one full row plus three member-only rows.
                var members = MembersOf(line.Entry);
                var span = Math.Max(1, members.Count);
                table.Add(new ReportRow(columns.Select(c => c.group
                    ? new ReportCell(c.Item2(line, null)) { RowSpan = span }
                    : new ReportCell(c.Item2(line, members.FirstOrDefault())))));
                foreach (var m in members.Skip(1))
                    table.Add(new ReportRow(columns.Where(c => !c.group).Select(c => new ReportCell(c.Item2(line, m)))));
            }
            else table.Add(new ReportRow(columns.Select(c => new ReportCell(c.Item2(line, AthleteOf(line.Entry))))));
        // The section is created only after the columns are known, so their total width can choose
        // the orientation.
        var part = NewPart(report, t, ev.Name, columns.Sum(c => c.Item1.WidthCm));
        // The header lists every round with performances as a stage, even when the table shows
        // only the final.
        Header(part, t, EventTitle(t, ev), ev, rounds.Where(r => d.PerformancesOf(r).Any()).ToList());
        part.Add(table);
        // Notes come from all rounds' performances, and the participant count is the number of
        // overall lines.
        Footer(part, t, RuleNotes(overall.SelectMany(l => l.Rounds.Values.Select(s => s.Performance))),
            overall.Count);
    }

    /// <summary>
    /// A RuleException while scoring gives an empty map, so no entry gets points.
    /// </summary>
    private IReadOnlyDictionary<long, decimal> SafePoints(Event ev)
    {
        try { return ResultQueries.EventPoints(d, ev); }
        catch (RuleException) { return new Dictionary<long, decimal>(); }
    }

    /// <summary>Ветер строки: лучшей попытки, выступления или забега; только при наличии отметки.</summary>
    private string LineWind(StandingLine line)
    {
        var p = line.Performance;
        // Wind is taken from the best horizontal attempt first, then from the performance, then
        // from the heat it ran in.
        var wind = line.Horizontal?.BestAttempt?.Wind ?? p.Wind ??
            (p.HeatId is { } h ? d.Heats.FirstOrDefault(x => x.Id == h)?.Wind : null);
        // A line without a mark shows no wind even if one was recorded.
        return line.Mark is not null ? Texts.Wind(wind, format) : "";
    }

    private string Attempt(ResultLine l, Round round, int index)
    {
        // An empty cell when the entry has no result in that round or its series is shorter than
        // the attempt index.
        if (!l.Rounds.TryGetValue(round.Id, out var s) || index >= s.Performance.HorizontalAttempts.Count)
            return "";
        return Texts.Attempt(s.Performance.HorizontalAttempts[index], format);
    }

    private string After3(ResultLine l, Round round)
    {
        if (!l.Rounds.TryGetValue(round.Id, out var s)) return "";
        // The best of the first three attempts, as printed in the "after3" column; no valid mark
        // among them gives an empty cell.
        var best = new HorizontalSeries(s.Performance.HorizontalAttempts.Take(3)).Best;
        return best is { } b ? Texts.Mark(b, format) : "";
    }

    /// <summary>
    /// Строки заголовка события: название шаблона, возрастная группа или пол,
    /// вид с подробностями и, для раунда, его название.
    /// </summary>
    private IReadOnlyList<string> EventTitle(ProtocolTemplate t, Event ev, Round? round = null) =>
    [
        t.Title.ToUpper(Ru),
        (ev.AgeGroup.Trim().Length > 0 ? ev.AgeGroup.Trim() : Texts.Gender(ev.Gender)).ToUpper(Ru),
        ev.Name + (ev.Details.Trim().Length > 0 ? ", " + ev.Details.Trim() : "") +
        (round == null ? "" : " — " + round.Name.ToLower(Ru))
    ];

    /// <summary>Итоговый протокол многоборья с результатами по видам.</summary>
    private void Combined(Report report, ProtocolTemplate t, Event ev, IReadOnlyList<Round> rounds)
    {
        // The combined standings supply each line's place, per-discipline results and total.
        var lines = ResultQueries.Combined(d, ev);
        var table = new ReportTable()
            .Column(Strings.Protocol_Place, 1.1, ColumnAlign.Center)
            .Column(Strings.Protocol_Name, 4.4, ColumnAlign.Left)
            .Column(Strings.Protocol_Birth, 1.9, ColumnAlign.Center)
            .Column(Strings.Protocol_Team, 3.4, ColumnAlign.Left);
        // Each round of the combined event gets its own 1.9 cm column, headed by the round name.
        foreach (var r in rounds) table.Column(r.Name, 1.9, ColumnAlign.Center);
        table.Column(Strings.Protocol_Total, 1.4, ColumnAlign.Right);
        // Shows() is taken to mean the "achieved" column exists in the template, hence the
        // null-forgiving access.
        if (t.Shows("achieved")) table.Column(t.Column("achieved")!.Header, 1.4, ColumnAlign.Center);
        foreach (var line in lines)
        {
            var athlete = AthleteOf(line.Entry);
            var row = new List<string>
            {
                line.Entry.OutOfCompetition ? Strings.Standings_OutOfCompetition : line.Place?.ToString(Ru) ?? "",
                athlete == null ? Texts.Participant(d, line.Entry) : PersonName(athlete, t),
                athlete == null ? "" : Birth(athlete, t), Texts.TeamOf(d, line.Entry)
            };
            // Each discipline cell carries its points in parentheses.
            row.AddRange(line.Disciplines.Select(l => LineResult(l, withPoints: true)));
            row.Add(line.Total.ToString(Ru));
            if (t.Shows("achieved"))
                row.Add(AchievedRank(ev, Mark.Points(line.Total)));
            table.Row(row.ToArray());
        }
        var part = NewPart(report, t, ev.Name, table.Columns.Sum(c => c.WidthCm));
        Header(part, t, EventTitle(t, ev), ev, rounds);
        part.Add(table);
        // Notes cover all rounds' performances, and the count is the number of combined lines.
        Footer(part, t, RuleNotes(rounds.SelectMany(d.PerformancesOf)), lines.Count);
    }

    /// <summary>Стартовый протокол или протокол результатов раунда, по забегам.</summary>
    private void RoundProtocol(Report report, ProtocolTemplate t, Round round)
    {
        var ev = d.EventOf(round);
        var start = t.Kind == ProtocolKind.StartList;
        // Start lists never compute standings. When the standings fail, the lookup stays empty, so
        // place, result and qualification cells come out blank.
        var standings = start ? null : SafeStandings(round);
        // Standing lines are keyed by performance id so each row finds its own result.
        var lines = standings?.Lines.ToDictionary(l => l.Performance.Id) ?? new();
        // A combined event's round is laid out by the discipline of its combined code, as in
        // HasWind.
        var discipline = ev.Discipline == Discipline.Combined && round.CombinedDiscipline is { } code
            ? Disciplines.FromCombinedCode(code) : ev.Discipline;
        var field = Disciplines.IsField(discipline);
        var vertical = Disciplines.IsVertical(discipline);
        // The attempt count follows the same rule as in Results, but for this round.
        var attempts = field && !vertical
            ? Math.Max(round.Attempts, d.PerformancesOf(round).Select(p => p.HorizontalAttempts.Count).DefaultIfEmpty(0).Max()) : 0;
        // The third item flags entry-level columns that span the member rows of a relay.
        var columns = new List<(ReportColumn, Func<Performance, Athlete?, string>, bool)>();
        foreach (var c in t.Columns.Where(c => c.Visible))
            switch (c.Key)
            {
                case "place":
                    // Field events use the round place and track events the heat place;
                    // out-of-competition entries get no place.
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (p, _) => lines.TryGetValue(p.Id, out var s) && !EntryOf(p).OutOfCompetition
                            ? (field ? s.Place : s.HeatPlace)?.ToString(Ru) ?? "" : "", true));
                    break;
                case "lane":
                    // For field events the lane number is printed under the order header.
                    columns.Add((new(field ? Strings.Protocol_Order : c.Header, c.Width, ColumnAlign.Center),
                        (p, _) => p.Lane?.ToString(Ru) ?? "", true));
                    break;
                case "bib":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (p, a) => a?.Bib ?? Texts.Bib(d, EntryOf(p)), !ev.IsRelay));
                    break;
                case "name":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (p, a) => a != null ? PersonName(a, t) : Texts.Participant(d, EntryOf(p)), !ev.IsRelay));
                    break;
                case "birth":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (p, a) => a == null ? "" : Birth(a, t), !ev.IsRelay));
                    break;
                case "region":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (p, a) => a != null ? RegionOf(a) : "", !ev.IsRelay));
                    break;
                case "team":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (p, _) => ev.IsRelay ? Texts.Participant(d, EntryOf(p)) : Texts.TeamOf(d, EntryOf(p)), true));
                    break;
                case "coach":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Left),
                        (p, a) => a?.Coach ?? "", !ev.IsRelay));
                    break;
                case "seed": // заявленный результат
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (p, _) => Texts.Mark(EntryOf(p).SeedMark, format), true));
                    break;
                case "sb": // сезонный лучший
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (p, _) => Texts.Mark(EntryOf(p).SeasonBest, format), true));
                    break;
                case "pb": // личный лучший
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (p, _) => Texts.Mark(EntryOf(p).PersonalBest, format), true));
                    break;
                case "result":
                    // Start lists always get the result column, left empty since there are no
                    // standings; field results use "best" instead.
                    if (start || !field) columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (p, _) => lines.TryGetValue(p.Id, out var s) ? LineResult(s) : "", true));
                    break;
                case "reaction":
                    // Reaction times appear only in track result protocols, in seconds with three
                    // decimals.
                    if (!start && !field && ev.Discipline == Discipline.Track)
                        columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                            (p, _) => p.ReactionTimeMs is { } ms
                                ? (ms / 1000m).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)
                                : "", true));
                    break;
                case "series":
                    // Attempt and height columns appear only in results, never in start lists.
                    if (!start && field && !vertical)
                        for (var i = 0; i < attempts; i++)
                        {
                            var index = i;
                            columns.Add((new((i + 1).ToString(Ru), c.Width, ColumnAlign.Right),
                                (p, _) => index < p.HorizontalAttempts.Count
                                    ? Texts.Attempt(p.HorizontalAttempts[index], format) : "", true));
                        }
                    if (!start && vertical)
                        foreach (var height in RoundQueries.Heights(d, round))
                            columns.Add((new(new Mark(MarkKind.Height, height).Format(format),
                                c.Width * 0.8, ColumnAlign.Center),
                                (p, _) => p.VerticalAttempts.FirstOrDefault(v => v.Item1.Value == height).Item2 ?? "", true));
                    break;
                case "rank":
                    columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                        (p, a) => Texts.RankOf(d, EntryOf(p), a), !ev.IsRelay));
                    break;
                case "best":
                    if (!start && field) columns.Add((new(c.Header, c.Width, ColumnAlign.Right),
                        (p, _) => lines.TryGetValue(p.Id, out var s) ? LineResult(s) : "", true));
                    break;
                case "q":
                    // The qualification column appears only when a next round exists and the event
                    // is not a combined event.
                    if (!start && RoundQueries.NextRound(d, round) != null && !RoundQueries.IsCombined(ev))
                        columns.Add((new(c.Header, c.Width, ColumnAlign.Center),
                            (p, _) => lines.TryGetValue(p.Id, out var s) ? Texts.Qualification(s.Qualification) : "", true));
                    break;
            }
        // The section title joins the event and round names.
        var part = NewPart(report, t, $"{ev.Name} {round.Name}", columns.Sum(c => c.Item1.WidthCm));
        // Only this round is listed as a stage in the header.
        Header(part, t, EventTitle(t, ev, round), ev, new[] { round });
        var heats = d.HeatsOf(round).ToList();
        var number = 0;
        foreach (var heat in heats)
        {
            // Performances of each heat are taken by lane, with unlaned ones last; performances
            // without a heat appear in no heat table.
            var performances = d.PerformancesOf(round).Where(p => p.HeatId == heat.Id)
                .OrderBy(p => p.Lane ?? int.MaxValue).ToList();
            // Empty heats are skipped entirely: no label, no table, no count.
            if (performances.Count == 0) continue;
            // The count sums performances over non-empty heats and becomes the footer's
            // participant count.
            number += performances.Count;
            // в результатах бега — по месту в забеге, затем по дорожке
            if (!start && !field) performances = performances
                .OrderBy(p => lines.TryGetValue(p.Id, out var s) ? s.HeatPlace ?? int.MaxValue : int.MaxValue)
                .ThenBy(p => p.Lane ?? int.MaxValue).ToList();
            // Field events label groups as flights and others as heats, each with its number.
            var label = string.Format(Ru, field ? Strings.Protocol_Flight : Strings.Protocol_Heat, heat.Number);
            // Results add the heat's wind to the label when one is recorded.
            if (!start && heat.Wind is { } wind) label += "    " + string.Format(Ru, Strings.Protocol_HeatWind, Texts.Wind(wind, format));
            // The label is omitted only for a start list with a single heat.
            if (heats.Count > 1 || !start) part.Add(new TextBlock(label) { Bold = true, SpaceBeforePt = 6, SpaceAfterPt = 2 });
            var table = new ReportTable();
            foreach (var col in columns) table.Columns.Add(col.Item1);
            foreach (var performance in performances)
            {
                var athlete = AthleteOf(EntryOf(performance));
                // Relay rows follow the same spanning scheme as in Results.
                if (ev.IsRelay)
                {
                    var members = MembersOf(EntryOf(performance));
                    var span = Math.Max(1, members.Count);
                    table.Add(new ReportRow(columns.Select(c => c.Item3
                        ? new ReportCell(c.Item2(performance, null)) { RowSpan = span }
                        : new ReportCell(c.Item2(performance, members.FirstOrDefault())))));
                    foreach (var m in members.Skip(1))
                        table.Add(new ReportRow(columns.Where(c => !c.Item3)
                            .Select(c => new ReportCell(c.Item2(performance, m)))));
                }
                else table.Add(new ReportRow(columns.Select(c => new ReportCell(c.Item2(performance, athlete)))));
            }
            part.Add(table);
        }
        // With a next round the protocol states how many advance. Field events give one combined
        // count: 2 by place and 2 by mark print as 4. Track events state both numbers separately.
        if (!start && RoundQueries.NextRound(d, round) is { } next && !RoundQueries.IsCombined(ev))
        {
            var adv = round.Advancement;
            part.Add(new TextBlock(field
                    ? string.Format(Ru, Strings.Protocol_AdvanceField, adv.ByMark + adv.ByPlace, next.Name.ToLower(Ru))
                    : string.Format(Ru, Strings.Protocol_Advance, adv.ByPlace, adv.ByMark, next.Name.ToLower(Ru)))
                { SpaceBeforePt = 4, Italic = true });
        }
        // Start lists have no rule notes; results collect them from every performance of the
        // round.
        Footer(part, t, start ? Array.Empty<string>() : RuleNotes(d.PerformancesOf(round)), number);
    }

    /// <summary>
    /// Throws when the performance's entry id has no matching entry.
    /// </summary>
    private Entry EntryOf(Performance p) => d.Entries.First(e => e.Id == p.EntryId);

    /// <summary>Список заявленных участников по алфавиту.</summary>
    private void Participants(Report report, ProtocolTemplate t)
    {
        // Entered athletes are those with an individual entry or a place in a relay team.
        var entered = new HashSet<long>(d.Entries.Select(e => e.AthleteId).OfType<long>()
            .Concat(d.RelayMembers.Select(m => m.AthleteId)));
        var coll = System.StringComparer.Create(Ru, ignoreCase: true);
        // When nobody is entered yet, every athlete is listed. Sorting is by last name, then first
        // name, with case-insensitive Russian collation.
        var athletes = d.Athletes.Where(a => entered.Count == 0 || entered.Contains(a.Id))
            .OrderBy(a => a.LastName, coll).ThenBy(a => a.FirstName, coll).ToList();
        // Events per athlete come from individual entries only; such entries are assumed to carry
        // an athlete id.
        var eventsOf = d.Entries.Where(e => e.Participation == Participation.Individual)
            .ToLookup(e => e.AthleteId!.Value, e => d.Events.First(x => x.Id == e.EventId));
        var table = new ReportTable();
        var visible = t.Columns.Where(c => c.Visible).ToList();
        // Short codes such as number, bib, birth, gender and rank are centered; the other columns
        // are left-aligned.
        foreach (var c in visible)
            table.Column(c.Header, c.Width, c.Key is "number" or "bib" or "birth" or "gender" or "rank"
                ? ColumnAlign.Center : ColumnAlign.Left);
        // The running number increases as each row's cells are built, giving 1, 2, 3 down the
        // list.
        var n = 1;
        foreach (var a in athletes)
            table.Row(visible.Select(c => c.Key switch
            {
                "number" => (n++).ToString(Ru),
                "bib" => a.Bib,
                "name" => PersonName(a, t),
                "birth" => Birth(a, t),
                "gender" => Texts.GenderShort(a.Gender),
                "rank" => Texts.AthleteRank(d, a.Id),
                "region" => RegionOf(a),
                "team" => a.TeamId == null ? "" : TeamName(a.TeamId),
                "city" => a.City,
                "coach" => a.Coach,
                "events" => string.Join(", ", eventsOf[a.Id].OrderBy(x => x.Number).Select(x => x.Name)),
                _ => ""
            }).ToArray());
        var part = NewPart(report, t, t.Title, table.Columns.Sum(c => c.WidthCm));
        Header(part, t, new[] { t.Title.ToUpper(Ru) }, null, Array.Empty<Round>());
        part.Add(table);
        // The footer count is the number of listed athletes.
        Footer(part, t, Array.Empty<string>(), athletes.Count);
    }

    /// <summary>Список главных судей и судейской коллегии.</summary>
    private void Judges(Report report, ProtocolTemplate t)
    {
        var c = d.Competition;
        // Four borderless columns without a header: role, name, category and region.
        var table = new ReportTable { Borders = false, ShowHeader = false }
            .Column("", 6).Column("", 4.4).Column("", 2).Column("", 6.2);
        // A chief judge or chief secretary row is added only when the name is not empty.
        if (c.ChiefJudge.Length > 0)
            table.Row(Strings.Protocol_ChiefJudge + ":", c.ChiefJudge, c.ChiefJudgeCategory, c.ChiefJudgeRegion);
        if (c.ChiefSecretary.Length > 0)
            table.Row(Strings.Protocol_ChiefSecretary + ":", c.ChiefSecretary, c.ChiefSecretaryCategory, c.ChiefSecretaryRegion);
        string? last = null;
        foreach (var j in c.Judges)
        {
            // A role is printed only for the first of consecutive judges sharing it, so judges
            // group together only if they are adjacent in the list.
            table.Row(j.Role == last ? "" : j.Role + ":", j.Name, j.Category, j.Region);
            last = j.Role;
        }
        // The fixed 18.6 cm width keeps this list portrait unless the template forces landscape.
        var part = NewPart(report, t, t.Title, PortraitWidthCm);
        Header(part, t, new[] { t.Title.ToUpper(Ru) }, null, Array.Empty<Round>());
        part.Add(table);
        Footer(part, t, Array.Empty<string>(), null);
    }

    /// <summary>Регионы заявленных участников, без повторов, по алфавиту.</summary>
    private IReadOnlyList<string> ParticipantRegions()
    {
        // Entered athletes are those with an individual entry or a relay place, as in the
        // participants list.
        var entered = new HashSet<long>(d.Entries.Select(e => e.AthleteId)
            .OfType<long>().Concat(d.RelayMembers.Select(m => m.AthleteId)));
        // Regions are trimmed of blanks, de-duplicated ignoring case and sorted with Russian
        // collation.
        return d.Athletes.Where(a => entered.Contains(a.Id)).Select(RegionOf)
            .Where(r => r.Trim().Length > 0).Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(r => r, StringComparer.Create(Ru, true)).ToList();
    }

    private void Regions(Report report, ProtocolTemplate t)
    {
        var regions = ParticipantRegions();
        var table = new ReportTable().Column(Strings.Protocol_Number, 1.2, ColumnAlign.Center)
            .Column(Strings.Protocol_Subject, 9, ColumnAlign.Left);
        // Regions are numbered from 1 in sorted order.
        for (var i = 0; i < regions.Count; i++) table.Row((i + 1).ToString(Ru), regions[i]);
        var part = NewPart(report, t, t.Title, PortraitWidthCm);
        Header(part, t, new[] { t.Title.ToUpper(Ru) }, null, Array.Empty<Round>());
        part.Add(table);
        Footer(part, t, Array.Empty<string>(), null);
        // The region count is added after the footer, so it appears below the date row.
        part.Add(new TextBlock(string.Format(Ru, Strings.Protocol_SubjectCount, regions.Count))
            { Align = ColumnAlign.Right, SpaceBeforePt = 4 });
    }

    /// <summary>Командный зачёт, отдельной таблицей для каждого пола.</summary>
    private void TeamScores(Report report, ProtocolTemplate t)
    {
        // The team standings are split into one table per gender.
        var scores = ResultQueries.TeamScores(d);
        var visible = t.Columns.Where(c => c.Visible).ToList();
        // Orientation is chosen from the visible columns' widths before any table exists.
        var part = NewPart(report, t, t.Title, visible.Sum(c => c.Width));
        Header(part, t, new[] { t.Title.ToUpper(Ru) }, null, Array.Empty<Round>());
        foreach (var section in scores.Tables)
        {
            part.Add(new TextBlock(Texts.Gender(section.Gender).ToUpper(Ru))
                { Bold = true, SpaceBeforePt = 6 });
            var table = new ReportTable();
            foreach (var c in visible)
                table.Column(c.Header, c.Width,
                    c.Key == "team" ? ColumnAlign.Left : ColumnAlign.Center);
            // Each row holds place, team name, points and the number of scored events, in the
            // template's column order.
            foreach (var l in section.Lines)
                table.Row(visible.Select(c => c.Key switch
                {
                    "place" => l.Place.ToString(Ru),
                    "team" => l.Team.Name,
                    "points" => Texts.Points(l.Points),
                    "events" => l.Events.ToString(Ru),
                    _ => ""
                }).ToArray());
            part.Add(table);
        }
        Footer(part, t, Array.Empty<string>(), null);
    }

    /// <summary>Расписание раундов по дням: время начала, вид, раунд и число выступающих.</summary>
    private void Schedule(Report report, ProtocolTemplate t)
    {
        var visible = t.Columns.Where(c => c.Visible).ToList();
        var part = NewPart(report, t, t.Title, visible.Sum(c => c.Width));
        Header(part, t, new[] { t.Title.ToUpper(Ru) }, null, Array.Empty<Round>());
        // by day of start
        foreach (var day in d.Rounds.Select(r => (r, e: d.EventOf(r)))
            .GroupBy(x => x.r.StartTime?.Date ?? DateTime.MaxValue).OrderBy(g => g.Key))
        {
            // Rounds without a start time fall under DateTime.MaxValue, so their group sorts last
            // and gets the no-date heading; dated groups show day, month name, year and weekday.
            part.Add(new TextBlock(day.Key == DateTime.MaxValue ? Strings.Protocol_NoDate
                : day.Key.ToString("d MMMM yyyy г., dddd", Ru))
            { Bold = true, SpaceBeforePt = 6 });
            var table = new ReportTable();
            foreach (var c in visible)
                table.Column(c.Header, c.Width,
                    c.Key is "time" or "eventNumber" or "count" ? ColumnAlign.Center : ColumnAlign.Left);
            // Within a day rounds are ordered by start time, then event number, then round number;
            // rounds with no time come last.
            foreach (var (r, ev) in day.OrderBy(x => x.r.StartTime ?? DateTime.MaxValue)
                .ThenBy(x => x.e.Number).ThenBy(x => x.r.Number))
            {
                // The count is the performances already assigned to a heat.
                var count = d.PerformancesOf(r).Count(p => p.HeatId is not null);
                if (count == 0 && r.Number == 1) count = d.EntriesOf(ev).Count(); // первый раунд — все заявленные
                table.Row(visible.Select(c => c.Key switch
                {
                    "time" => r.StartTime is { } st && st.TimeOfDay.TotalMinutes > 0 ? st.ToString("H:mm", Ru) : "",
                    "eventNumber" => ev.Number.ToString(Ru),
                    "event" => ev.Name + (ev.AgeGroup.Length > 0 ? ", " + ev.AgeGroup : ""),
                    "gender" => Texts.Gender(ev.Gender),
                    "round" => r.Name,
                    "count" => count > 0 ? count.ToString(Ru) : "",
                    _ => ""
                }).ToArray());
            }
            part.Add(table);
        }
        // Schedules pass no notes and no participant count to the footer.
        Footer(part, t, Array.Empty<string>(), null);
    }
}
