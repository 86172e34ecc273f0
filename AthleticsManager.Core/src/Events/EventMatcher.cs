using System.Text;
using System.Text.RegularExpressions;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Events;

/// <summary>
/// Finds the programme's event for an event text of an entry list ("Бег 100м", "100 м с/б",
/// "эстафета 4х100"): by name first, then by discipline and distance; the gender filters,
/// the birth year narrows by age group.
/// </summary>
public partial class EventMatcher(IReadOnlyList<Event> events)
{
    /// <param name="code">Remembered alias key (<see cref="KeyOf"/>); tried before the text.</param>
    public EventMatch Match(string text, Gender? gender = null, int? birthYear = null, string? code = null)
    {
        var pool = events.Where(e => gender is null || e.Gender == gender || e.Gender == Gender.Mixed).ToList();
        if (code is not null)
        {
            var remembered = pool.Where(e => KeyOf(e) == code).ToList();
            if (remembered.Count > 0) return Result(remembered, MatchConfidence.Exact, birthYear);
        }

        var t = Normalize(text);
        if (t.Length == 0) return EventMatch.NoMatch;
        var exact = pool.Where(e => Normalize(e.Name) == t || Normalize(e.Name + " " + e.AgeGroup) == t).ToList();
        if (exact.Count > 0) return Result(exact, MatchConfidence.Exact, birthYear);

        var sig = Signature.Of(t);
        if (sig.Discipline is null) return EventMatch.NoMatch;
        var fitting = pool.Where(e => sig.Fits(e)).ToList();
        return fitting.Count > 0 ? Result(fitting, MatchConfidence.Number, birthYear) : EventMatch.NoMatch;
    }

    /// <summary>Key of an event that stays the same from meet to meet: its name, age group and gender.</summary>
    public string KeyOf(Event ev) => $"{Normalize(ev.Name)}|{Normalize(ev.AgeGroup)}|{ev.Gender}";

    /// <summary>One event is the match; several are narrowed by the age group that holds the birth year.</summary>
    private static EventMatch Result(List<Event> found, MatchConfidence confidence, int? birthYear)
    {
        if (found.Count == 1) return new EventMatch(found[0], found, confidence);
        if (birthYear is { } year && found.Where(e => AgeGroupHolds(e.AgeGroup, year)).ToList() is [var only])
            return new EventMatch(only, found, confidence);
        return new EventMatch(null, found, MatchConfidence.Ambiguous);
    }

    /// <summary>"2008–2009 г.р.", "2010 г.р. и моложе", "2005 и старше", "2007".</summary>
    private static bool AgeGroupHolds(string ageGroup, int year)
    {
        var years = Year().Matches(ageGroup).Select(m => int.Parse(m.Value)).ToList();
        if (years.Count == 0) return false;
        var g = ageGroup.ToLowerInvariant();
        if (years.Count >= 2) return year >= years.Min() && year <= years.Max();
        if (g.Contains("моложе") || g.Contains("младше")) return year >= years[0];
        if (g.Contains("старше")) return year <= years[0];
        return year == years[0];
    }

    /// <summary>
    /// Lower case, "ё" as "е", "метров"/"m" as "м", "с/б" as "сб", "х"/"×" between numbers as "x",
    /// numbers apart from their units, no punctuation, single spaces.
    /// </summary>
    internal static string Normalize(string text)
    {
        var s = (text ?? "").ToLowerInvariant().Replace('ё', 'е');
        s = Relay().Replace(s, "$1x$2");
        s = s.Replace("с/б", " сб ").Replace("с/п", " сп ");
        var sb = new StringBuilder();
        foreach (var c in s)
            sb.Append(char.IsLetterOrDigit(c) ? c : ' ');
        s = UnitSplit().Replace(sb.ToString(), "$1 $2");
        var words = s.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(w => w is "m" or "метров" or "метра" or "метр" ? "м" : w is "km" ? "км" : w);
        return string.Join(" ", words);
    }

    /// <summary>What a text says: discipline, distance, relay, hurdles or steeplechase or walk.</summary>
    private sealed record Signature(Discipline? Discipline, int? Distance, int? Legs, string Kind)
    {
        private static readonly (string Stem, Discipline Discipline)[] Field =
        {
            ("тройн", Model.Discipline.TripleJump), ("длин", Model.Discipline.LongJump),
            ("высот", Model.Discipline.HighJump), ("шест", Model.Discipline.PoleVault),
            ("ядр", Model.Discipline.ShotPut), ("толкан", Model.Discipline.ShotPut),
            ("диск", Model.Discipline.DiscusThrow), ("молот", Model.Discipline.HammerThrow),
            ("копь", Model.Discipline.JavelinThrow),
            ("кросс", Model.Discipline.CrossCountry), ("многобор", Model.Discipline.Combined),
            ("десятибор", Model.Discipline.Combined), ("семибор", Model.Discipline.Combined),
            ("пятибор", Model.Discipline.Combined),
        };

        public static Signature Of(string normalized)
        {
            var words = normalized.Split(' ');
            Discipline? discipline = Field.Where(f => words.Any(w => w.StartsWith(f.Stem, StringComparison.Ordinal)))
                .Select(f => (Discipline?)f.Discipline).FirstOrDefault();
            int? legs = null, distance = null;
            if (RelayWord().Match(normalized) is { Success: true } r)
            {
                legs = int.Parse(r.Groups[1].Value);
                distance = int.Parse(r.Groups[2].Value);
            }
            else
            {
                for (var i = 0; i < words.Length && distance is null; i++)
                {
                    if (!int.TryParse(words[i], out var n)) continue;
                    var unit = i + 1 < words.Length ? words[i + 1] : "";
                    if (unit is "кг" or "г" or "см" or "гр") continue;
                    distance = unit == "км" ? n * 1000 : n;
                }
            }
            var kind = words.Contains("сб") || words.Any(w => w.StartsWith("барьер", StringComparison.Ordinal)) ? "сб"
                : words.Contains("сп") || words.Any(w => w.StartsWith("препятств", StringComparison.Ordinal)) ? "сп"
                : words.Any(w => w.StartsWith("ходьб", StringComparison.Ordinal)) ? "ходьба" : "";
            if (discipline is null && (distance is not null || legs is not null))
                discipline = kind == "ходьба" ? Model.Discipline.Other : Model.Discipline.Track;
            return new Signature(discipline, distance, legs, kind);
        }

        public bool Fits(Event ev)
        {
            if (ev.Discipline != Discipline || ev.IsRelay != Legs is not null) return false;
            var own = Of(Normalize(ev.Name));
            if (own.Kind != Kind) return false;
            if (Legs is not null && ev.RelayLegs > 0 && ev.RelayLegs != Legs) return false;
            // Distance tells runs apart; a field event's text may carry a weight instead.
            // A relay's distance may be kept per leg or in total.
            return Disciplines.IsField(ev.Discipline) || (ev.Distance ?? own.Distance) == Distance
                || Legs is not null && (own.Distance == Distance || ev.Distance == Legs * Distance);
        }
    }

    [GeneratedRegex(@"(?:19|20)\d\d")]
    private static partial Regex Year();

    [GeneratedRegex(@"(\d)\s*[xх×]\s*(\d)")]
    private static partial Regex Relay();

    [GeneratedRegex(@"(\d+)x(\d+)")]
    private static partial Regex RelayWord();

    [GeneratedRegex(@"(\d)(?!x\d)(\p{L})")]
    private static partial Regex UnitSplit();
}
