using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;
using AthleticsManager.Exchange.Entries;
using Col = AthleticsManager.Exchange.Entries.EntryColumn;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Тексты экранов из ресурсов: названия значений, имена участников, результаты и их разбор,
/// сводки отказов и импорта.
/// </summary>
public static class Texts
{
    private static CultureInfo Culture => CultureInfo.CurrentCulture;

    /// <summary>The resource text of a key, or null when the resources lack it.</summary>
    private static string? Lookup(string key) => Strings.ResourceManager.GetString(key, Strings.Culture);

    /// <summary>Name of an enum value: the resource <c>{Type}_{Value}</c>, else the value itself.</summary>
    public static string Enum<T>(T value) where T : struct
        => Lookup($"{typeof(T).Name}_{value}") ?? value.ToString()!;

    public static string Gender(Gender gender) => Enum(gender);

    public static string GenderShort(Gender gender) => Lookup($"Gender_{gender}Short") ?? gender.ToString();

    public static string Discipline(Discipline discipline) => Enum(discipline);

    /// <summary>Role of an import column; the column titles serve as role names.</summary>
    public static string EntryColumn(EntryColumn column) => column switch
    {
        Col.Bib => Strings.Column_Bib,
        Col.LastName => Strings.Column_LastName,
        Col.FirstName => Strings.Column_FirstName,
        Col.MiddleName => Strings.Column_MiddleName,
        Col.FullName => Strings.Column_Name,
        Col.Gender => Strings.Column_Gender,
        Col.Birth => Strings.Column_Birth,
        Col.Team => Strings.Column_Team,
        Col.Region => Strings.Column_Region,
        Col.City => Strings.Column_City,
        Col.SportsRank => Strings.Column_Rank,
        Col.Coach => Strings.Column_Coach,
        Col.License => Strings.Column_License,
        Col.Note => Strings.Column_Note,
        Col.EventNumber => Strings.Editor_Number,
        Col.EventName => Strings.Column_Event,
        Col.SeedMark => Strings.Column_SeedMark,
        Col.SeasonBest => Strings.Column_SeasonBest,
        Col.PersonalBest => Strings.Column_PersonalBest,
        Col.OutOfCompetition => Strings.Column_OutOfCompetition,
        Col.RelayDesignation => Strings.Athletes_RelayDesignation,
        Col.RelayLeg => Strings.Column_Legs,
        _ => Strings.Import_ColumnSkip,
    };

    /// <summary>Text of a refusal: <c>Rule_{Code}</c> filled with its arguments.</summary>
    public static string Rule(RuleViolation violation)
        => Lookup($"Rule_{violation.Code}") is { } text
            ? string.Format(Culture, text, violation.Args)
            : violation.ToString();

    /// <summary>Short status word; empty for OK.</summary>
    public static string Status(ResultStatus status)
        => status == ResultStatus.OK ? "" : Lookup($"Status_{status}") ?? status.ToString();

    /// <summary>
    /// A status typed into a mark cell: one of the words of <see cref="InputMasks.StatusCodes"/>
    /// (the shown status texts are among them); null for anything else.
    /// </summary>
    public static ResultStatus? ParseStatus(string text) => text.Trim().ToLowerInvariant() switch
    {
        "ня" or "н/я" or "dns" => ResultStatus.DNS,
        "сош" or "dnf" => ResultStatus.DNF,
        "дк" or "dq" => ResultStatus.DQ,
        "бр" or "б/р" or "nm" or "nh" => ResultStatus.NM,
        "снят" or "scr" => ResultStatus.SCR,
        _ => null,
    };

    /// <summary>"Q" by place, "q" by mark, empty when not through.</summary>
    public static string Qualification(Core.Rounds.Qualification? qualification) => qualification switch
    {
        Core.Rounds.Qualification.ByPlace => "Q",
        Core.Rounds.Qualification.ByMark => "q",
        _ => "",
    };

    /// <summary>Фамилия и имя.</summary>
    public static string Name(Athlete athlete) => (athlete.LastName + " " + athlete.FirstName).Trim();

    /// <summary>Дата рождения (дд.мм.гггг) или год.</summary>
    public static string BirthText(Athlete athlete)
        => athlete.BirthDate is { } date ? date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)
            : athlete.BirthYear?.ToString(CultureInfo.InvariantCulture) ?? "";

    /// <summary>
    /// Reads a birth cell: empty, a year (yyyy) or a date (dd.mm.yyyy). A date leaves the year null.
    /// </summary>
    public static bool TryParseBirth(string text, out DateTime? date, out int? year)
    {
        date = null;
        year = null;
        var s = text.Trim();
        if (s.Length == 0) return true;
        var today = DateTime.Today;
        if (s.Length == 4 && s.All(char.IsDigit))
        {
            var y = int.Parse(s, CultureInfo.InvariantCulture);
            if (y < 1900 || y > today.Year) return false;
            year = y;
            return true;
        }
        if (!DateTime.TryParseExact(s, new[] { "dd.MM.yyyy", "d.M.yyyy" }, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var d) || d.Year < 1900 || d > today)
            return false;
        date = d;
        return true;
    }

    /// <summary>Номер участника или эстафетной команды.</summary>
    public static string Bib(CompetitionData d, Entry entry)
    {
        if (entry.AthleteId is { } athleteId)
            return d.Athletes.FirstOrDefault(a => a.Id == athleteId)?.Bib ?? "";
        if (entry.RelayTeamId is { } relayId)
            return d.RelayTeams.FirstOrDefault(r => r.Id == relayId)?.Bib ?? "";
        return "";
    }

    /// <summary>Sort key of a bib: its leading number; bibs without one sort last.</summary>
    public static int BibKey(string bib)
    {
        var digits = new string(bib.Trim().TakeWhile(char.IsDigit).ToArray());
        return digits.Length > 0 && int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out var n)
            ? n : int.MaxValue;
    }

    /// <summary>Участник заявки: фамилия и имя или название эстафетной команды.</summary>
    public static string Participant(CompetitionData d, Entry entry)
    {
        if (entry.AthleteId is { } athleteId)
            return d.Athletes.FirstOrDefault(a => a.Id == athleteId) is { } a ? Name(a) : "";
        if (entry.RelayTeamId is { } relayId)
            return d.RelayTeams.FirstOrDefault(r => r.Id == relayId) is { } r ? RelayName(d, r) : "";
        return "";
    }

    /// <summary>Команда заявки; без команды — «лично».</summary>
    public static string TeamOf(CompetitionData d, Entry entry)
        => d.TeamOf(RoundQueries.TeamOf(d, entry))?.Name ?? Strings.Team_Unattached;

    /// <summary>Команда и обозначение эстафеты: «Москва А».</summary>
    public static string RelayName(CompetitionData d, RelayTeam relay)
        => ((d.TeamOf(relay.TeamId)?.Name ?? "") + " " + relay.Designation).Trim();

    /// <summary>Разряд спортсмена: первый указанный в его заявках.</summary>
    public static string AthleteRank(CompetitionData d, long athleteId)
        => d.Entries.Where(e => e.AthleteId == athleteId).Select(e => e.SportsRank.Trim())
            .FirstOrDefault(r => r.Length > 0) ?? "";

    /// <summary>Разряд в заявке, иначе разряд спортсмена.</summary>
    public static string RankOf(CompetitionData d, Entry entry, Athlete? athlete)
        => entry.SportsRank.Trim().Length > 0 ? entry.SportsRank.Trim()
            : athlete is null ? "" : AthleteRank(d, athlete.Id);

    public static string Mark(Mark? mark, MarkFormatOptions format)
        => mark is { } m ? MarkFormat.Format(m, format) : "";

    /// <summary>Sort key of a mark, best first; <see cref="long.MaxValue"/> when there is none.</summary>
    public static long MarkKey(Mark? mark)
        => mark is not { } m ? long.MaxValue : m.LowerIsBetter ? m.Value : -m.Value;

    /// <summary>What to type for a mark of this kind.</summary>
    public static string MarkHint(MarkKind kind) => kind switch
    {
        MarkKind.Time => Strings.Hint_Time,
        MarkKind.Points => Strings.Hint_Points,
        _ => Strings.Hint_Metres,
    };

    /// <summary>A horizontal attempt: the mark, X for a foul, – for a pass.</summary>
    public static string Attempt(HorizontalAttempt attempt, MarkFormatOptions format) => attempt.Outcome switch
    {
        AttemptOutcome.Valid => Mark(attempt.Mark, format),
        AttemptOutcome.Foul => "X",
        _ => "–",
    };

    /// <summary>Reads an attempt cell: a mark, a foul (X) or a pass (–); empty gives null.</summary>
    public static bool TryParseAttempt(string text, MarkKind kind, out HorizontalAttempt? attempt)
    {
        attempt = null;
        var s = text.Trim().ToUpperInvariant();
        switch (s)
        {
            case "":
                return true;
            case "X" or "×" or "Х" or "F" or "Ч":
                attempt = HorizontalAttempt.Foul;
                return true;
            case "-" or "–" or "—" or "P" or "П" or "З":
                attempt = HorizontalAttempt.Pass;
                return true;
        }
        if (!MarkFormat.TryParse(s, kind, out var mark)) return false;
        attempt = HorizontalAttempt.Valid(mark, null);
        return true;
    }

    /// <summary>Ветер со знаком и одним знаком после запятой: «+1,2»; пусто, если нет.</summary>
    public static string Wind(decimal? wind, MarkFormatOptions format)
    {
        if (wind is not { } w) return "";
        var text = Math.Abs(w).ToString("0.0", CultureInfo.InvariantCulture).Replace('.', format.DecimalSeparator);
        return (w < 0 ? "-" : "+") + text;
    }

    /// <summary>Reads wind in m/s with at most one decimal; empty gives null.</summary>
    public static bool TryParseWind(string text, out decimal? wind)
    {
        wind = null;
        var s = text.Trim().Replace(',', '.').Replace('\u2212', '-').Replace('–', '-');
        if (s.Length == 0) return true;
        if (!decimal.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out var w) || Math.Abs(w) >= 100 || decimal.Round(w, 1) != w)
            return false;
        wind = w;
        return true;
    }

    /// <summary>Время реакции в секундах с тремя знаками: «0,153».</summary>
    public static string Reaction(long? ms)
        => ms is { } v
            ? (v / 1000m).ToString("0.000", CultureInfo.InvariantCulture).Replace('.', InputMasks.Format.DecimalSeparator)
            : "";

    /// <summary>Reads a reaction time in seconds (up to three decimals); empty gives null.</summary>
    public static bool TryParseReaction(string text, out long? ms)
    {
        ms = null;
        var s = text.Trim().Replace(',', '.');
        if (s.Length == 0) return true;
        if (!decimal.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var seconds)
            || seconds >= 10 || decimal.Round(seconds, 3) != seconds)
            return false;
        ms = (long)(seconds * 1000);
        return true;
    }

    /// <summary>Очки командного зачёта; дробные при делёжке мест.</summary>
    public static string Points(decimal points) => points.ToString("0.##", Culture);

    /// <summary>
    /// Итог действия над набором записей с отказами: сколько сделано, затем отказы — запись и
    /// причина (не больше десяти строк).
    /// </summary>
    public static string Batch(string description, BatchResult result, Func<long, string> describe)
    {
        const int shown = 10;
        var lines = new List<string>
        {
            string.Format(Strings.Batch_Done, description, result.Done),
            Strings.Batch_Skipped,
        };
        foreach (var (id, reason) in result.Skipped.Take(shown))
        {
            var who = describe(id);
            lines.Add(who.Length > 0 ? who + " — " + Rule(reason) : Rule(reason));
        }
        if (result.Skipped.Count > shown)
            lines.Add(Strings.Batch_More + " " + (result.Skipped.Count - shown).ToString(Culture));
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>Text of an import issue: <c>ImportIssue_{Code}</c> with its arguments, or the rule text.</summary>
    public static string ImportIssue(ImportIssue issue)
    {
        if (issue.Code == ImportIssueCode.Rule)
            return issue.Rule is { } rule ? Rule(rule) : "";
        var args = issue.Args.ToArray();
        // A bad mark names its field by a code: seed, sb or pb.
        if (issue.Code == ImportIssueCode.BadMark && args.Length > 1)
            args[1] = args[1] switch
            {
                "sb" => Strings.Import_FieldSeasonBest,
                "pb" => Strings.Import_FieldPersonalBest,
                _ => Strings.Import_FieldSeed,
            };
        return Lookup($"ImportIssue_{issue.Code}") is { } text
            ? string.Format(Culture, text, args)
            : issue.Code.ToString();
    }

    /// <summary>Что даст импорт: ненулевые счётчики через запятую.</summary>
    public static string ImportSummary(ImportReport report)
    {
        var parts = new (string Label, int Count)[]
        {
            (Strings.Import_TeamsAdded, report.TeamsAdded),
            (Strings.Import_AthletesAdded, report.AthletesAdded),
            (Strings.Import_AthletesUpdated, report.AthletesUpdated),
            (Strings.Import_RelayTeamsAdded, report.RelayTeamsAdded),
            (Strings.Import_EntriesAdded, report.EntriesAdded),
            (Strings.Import_EntriesUpdated, report.EntriesUpdated),
            (Strings.Import_RelayLegsSet, report.RelayLegsSet),
        }.Where(p => p.Count > 0).Select(p => p.Label + ": " + p.Count.ToString(Culture)).ToList();
        return parts.Count == 0 ? Strings.Import_NothingToDo : string.Join(", ", parts);
    }
}
