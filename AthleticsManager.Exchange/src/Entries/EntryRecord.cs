using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Exchange.Entries;

/// <summary>What an entry file holds for one entry: the athlete fields it
/// carries, and the event and competition data beside them. A relay team is
/// the same record with no athlete but the team's own fields and its runners.
/// </summary>
public sealed class EntryRecord
{
    public int Line { get; set; }

    public string Team { get; set; } = "";

    public string TeamRegion { get; set; } = "";

    public PersonRecord? Athlete { get; set; }

    public bool IsRelayTeam => Athlete == null;

    public string Event { get; set; } = "";

    /// <summary>True when the file gives the event as a number rather than
    /// as text.</summary>
    public bool EventIsNumber { get; set; }

    public string SportsRank { get; set; } = "";

    public string SeedMark { get; set; } = "";

    public string SeasonBest { get; set; } = "";

    public string PersonalBest { get; set; } = "";

    public bool Imperial { get; set; }

    public bool OutOfCompetition { get; set; }

    /// <summary>Which relay the team (or its runner) is entered in. Empty for
    /// an individual entry.</summary>
    public string RelayDesignation { get; set; } = "";

    /// <summary>The relay's gender as the file gives it.</summary>
    public string RelayGender { get; set; } = "";

    /// <summary>Which position in the relay's order.</summary>
    public string RelayLeg { get; set; } = "";

    /// <summary>A team's runners, in the order the file gives them.</summary>
    public List<PersonRecord> RelayMembers { get; } = new();
}

/// <summary>One person as the entry file knows them: as an entry athlete, or
/// one of a team's runners.</summary>
public sealed class PersonRecord
{
    public string Bib { get; set; } = "";

    public string LastName { get; set; } = "";

    public string FirstName { get; set; } = "";

    public string MiddleName { get; set; } = "";

    /// <summary>The gender as the file writes it.</summary>
    public string Gender { get; set; } = "";

    public string Birth { get; set; } = "";

    public string License { get; set; } = "";

    /// <summary>The coach, for an athlete.</summary>
    public string Coach { get; set; } = "";

    public string City { get; set; } = "";

    public string Region { get; set; } = "";

    public string Note { get; set; } = "";
}

/// <summary>Values of an entry file that need reading: genders, birth dates,
/// names. Kept here so both formats read the same words.</summary>
public static class RecordFields
{
    /// <summary>A gender as the file writes it: as a word or its
    /// abbreviation, alone or inside an event name.</summary>
    public static Gender? ParseGender(string? text)
    {
        // The trailing dot is cut so abbreviations such as "муж." or "ж." read the same as their
        // bare form.
        var t = (text ?? "").Trim().ToLowerInvariant().TrimEnd('.');
        if (t.Length == 0)
            return null;
        // Mixed is tested before male because "смеш" and "см" are not covered by the male "м"
        // prefix, but "mix" would otherwise fall through; keep this check first.
        if (t is "x" or "mixed" or "mix" || t.StartsWith("смеш", StringComparison.Ordinal)
            || t == "см")
            return Gender.Mixed;
        // Any word starting with "м" reads as male, so the mixed check above must run before it.
        if (t is "m" or "male" or "men" or "man"
            || t.StartsWith("м", StringComparison.Ordinal) || t.StartsWith("юнош", StringComparison.Ordinal)
            || t.StartsWith("юниор", StringComparison.Ordinal) && !t.StartsWith("юниорк", StringComparison.Ordinal)
            || t == "ю" || t == "юн")
            return Gender.Male;
        if (t is "f" or "w" or "female" or "women" or "woman"
            || t.StartsWith("ж", StringComparison.Ordinal) || t.StartsWith("дев", StringComparison.Ordinal)
            || t.StartsWith("юниорк", StringComparison.Ordinal) || t == "д")
            return Gender.Female;
        // Unrecognized text gives null rather than a guess; callers decide what an unknown gender
        // means.
        return null;
    }

    /// <summary>The М / Ж / Смеш code the files carry.</summary>
    public static string GenderCode(Gender g) => g switch
    {
        Gender.Male => "М",
        Gender.Female => "Ж",
        _ => "Смеш"
    };

    /// <summary>A birth cell: a full date in any of the files' forms, or a
    /// year where the file keeps only that. Empty reads as no birth at all.
    /// </summary>
    public static bool TryParseBirth(string? text, out DateTime? date, out int? year)
    {
        date = null;
        year = null;
        var t = (text ?? "").Trim();
        // An empty cell is a success with both outputs null: no birth, not a bad one.
        if (t.Length == 0)
            return true;
        // Strips a trailing year marker such as "г.р." or "года", so "1998 г.р." reaches the year
        // check as "1998".
        t = Regex.Replace(t, @"\s*(г\.?\s*р\.?|г\.|года|год)\s*$", "");
        // A bare four-digit year in 1900..2100 yields only the year; the date stays null.
        if (t.Length == 4 && int.TryParse(t, out var y) && y is >= 1900 and <= 2100)
        {
            year = y;
            return true;
        }
        var formats = new[] { "dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd", "dd/MM/yyyy",
            "d/M/yyyy", "dd.MM.yy", "d.M.yy", "yyyy-MM-ddTHH:mm:ss" };
        if (DateTime.TryParseExact(t, formats, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var d) && d.Year is >= 1900 and <= 2100)
        {
            // Two-digit years can parse into the future, so "05.03.30" read as 2030 becomes 1930
            // once 2030 is past today's year.
            if (d.Year > DateTime.Today.Year)
                d = d.AddYears(-100);
            date = d.Date;
            return true;
        }
        return false;
    }

    /// <summary>"Прізвище Ім'я По батькові" -> person (LynxPad's Fullname).</summary>
    public static void SplitFullName(string text, PersonRecord person)
    {
        var parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        person.LastName = parts.Length > 0 ? parts[0] : "";
        person.FirstName = parts.Length > 1 ? parts[1] : "";
        // Everything after the second word joins into the middle name, so "A B C D" gives middle
        // name "C D"; one word leaves first and middle empty.
        person.MiddleName = parts.Length > 2 ? string.Join(" ", parts, 2, parts.Length - 2) : "";
    }
}
