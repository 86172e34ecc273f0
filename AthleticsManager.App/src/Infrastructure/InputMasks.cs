/*
 * Filters and reformats what the user types according to the field's MaskKind, returning the text
 * to show or null when the input is not accepted. Apply tries attempt symbols first, then
 * status-code prefixes, then the digit rules of the kind. Backspace removes the last digit and
 * passes the rest back through Apply. Time and decimal results take their separators from Format,
 * which is per thread.
 */
using System;
using System.Linq;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.App.Infrastructure;

//input mask - accepts only what the field expects and inserts the separators on its own.
//the marks format is thread static.
public static class InputMasks
{
    /// <summary>
    /// A ThreadStatic field starts out null on every thread, so the getter falls back to the
    /// Russian options until this thread sets its own.
    /// </summary>
    [ThreadStatic] private static MarkFormatOptions _format;
    public static MarkFormatOptions Format { get => _format ?? MarkFormatOptions.Russian; set => _format = value; }

    //status codes; a typed prefix of one of them is accepted
    public static readonly string[] StatusCodes =
    {
        "ня", "н/я", "dns", "сош", "dnf", "дк", "dq", "бр", "б/р", "nm", "nh", "снят", "scr"
    };

    //high jump attempt symbols; Cyrillic look-alikes and keys at the same place on the keyboard map to O, X and -
    private static char? HeightSymbol(char c) => char.ToUpperInvariant(c) switch
    {
        '0' or 'O' or 'О' or 'Щ' => 'O',
        'X' or '×' or 'Х' or 'Ч' => 'X',
        '-' => '-',
        'P' or 'З' or 'П' or '–' or '—' => '-',
        _ => null,
    };

    //masks that insert separators themselves
    public static bool IsAutoFormatted(MaskKind kind) =>
        kind is MaskKind.Time or MaskKind.Metres or MaskKind.Reaction or MaskKind.Wind
             or MaskKind.ClockTime or MaskKind.DayMonth or MaskKind.Date or MaskKind.Birth;

    //attempt symbols and status codes are checked before the numeric mask
    public static string Apply(MaskKind kind, string raw, bool allowStatus = false, bool allowAttempt = false)
    {
        // Empty input returns at once, so the Wind branch can read raw[0] without a range check.
        if (raw.Length == 0) return "";

        // An attempt symbol overrides every mask kind, e.g. "x" gives "X" and "п" gives "–".
        if (allowAttempt &&
            AttemptSymbol(raw) is { } attempt)
        {
            return attempt;
        }

        // Any letter switches to status mode: the trimmed, lower-cased text is kept if it starts a
        // code, e.g. "Dn" becomes "dn" (the start of dns and dnf), while "dz" gives null.
        if (allowStatus && raw.Any(char.IsLetter))
        {
            var prefix = raw.Trim().ToLowerInvariant();
            return StatusCodes.Any(c => c.StartsWith(prefix, StringComparison.Ordinal)) ? prefix : null;
        }

        var digits = new string(raw.Where(char.IsDigit).ToArray());
        switch (kind)
        {
            case MaskKind.Integer or MaskKind.Points:
                // Only digits, up to six; a sign or separator rejects the input.
                return raw.All(char.IsDigit) && raw.Length <= 6 ? raw : null;
            case MaskKind.Time:
                if (!raw.All(c => char.IsDigit(c) || IsSeparator(c))) return null;
                // With two decimals up to 8 digits pass, e.g. "12345" becomes 1, minute separator,
                // 23, decimal separator, 45.
                return digits.Length > Format.TimeDecimals + 6 ? null : FormatTime(digits);
            case MaskKind.Metres:
                if (!raw.All(c => char.IsDigit(c) || IsSeparator(c))) return null;
                // Five digits at most with two decimals, e.g. "5" is padded to 005 and shown as 0,
                // separator, 05.
                return digits.Length > 5 ? null : FormatFixed(digits, 2);
            case MaskKind.Reaction:
                if (!raw.All(c => char.IsDigit(c) || IsSeparator(c))) return null;
                // Four digits at most with three decimals, e.g. "142" becomes 0, separator, 142.
                return digits.Length > 4 ? null : FormatFixed(digits, 3);
            case MaskKind.Wind:
                //wind keeps its sign even when it is the only character typed.
                var negative = raw[0] is '-' or '–' or '\u2212';
                // Only a leading sign is kept, and every dash variant becomes "-". A sign anywhere
                // else rejects the input.
                var sign = negative ? "-" : raw[0] == '+' ? "+" : "";
                var unsigned = sign.Length > 0 ? raw[1..] : raw;
                if (!unsigned.All(c => char.IsDigit(c) || IsSeparator(c)) || unsigned.Any(c => c is '+' or '-')) return null;
                // Three digits at most with one decimal, e.g. "-12" gives -1, separator, 2, and a
                // lone "+" stays "+".
                return digits.Length > 3 ? null : sign + (digits.Length == 0 ? "" : FormatFixed(digits, 1));
            case MaskKind.ClockTime:
                if (!raw.All(c => char.IsDigit(c) || c is '.' or ':')) return null;
                if (digits.Length > 4) return null;
                // The colon goes before the last two digits, e.g. "930" gives 9:30, while "12"
                // stays 12.
                return digits.Length > 2 ? digits[..^2] + ":" + digits[^2..] : digits;
            case MaskKind.DayMonth:
                if (!raw.All(c => char.IsDigit(c) || c == '.')) return null;
                return digits.Length > 4 ? null : Dotted(digits);
            case MaskKind.Date:
                if (!raw.All(c => char.IsDigit(c) || c == '.')) return null;
                return digits.Length > 8 ? null : Dotted(digits);
            case MaskKind.Birth:
                if (!raw.All(c => char.IsDigit(c) || c == '.')) return null;
                if (digits.Length > 8) return null;
                // Up to four digits that can start a year (a single 1 or 2, or 19… or 20…) stay as
                // typed, so a year alone can be entered. Other input is dotted like a date, e.g.
                // "0105" gives 01.05.
                return digits.Length <= 4 && (digits.StartsWith("19", StringComparison.Ordinal) || digits.StartsWith("20", StringComparison.Ordinal) || digits.Length == 1 && digits[0] is '1' or '2')
                    ? digits
                    : Dotted(digits);
            case MaskKind.Name:
                return raw.All(c => char.IsLetter(c) || c is ' ' or '\'' or '-' or '’' || c == '.') && raw.Length <= 60
                    ? raw
                    : null;
            case MaskKind.PointsTable:
                return raw.All(c => char.IsDigit(c) || c is ' ' or ',' or '-' or '.') ? raw : null;
            case MaskKind.LaneTable:
                return raw.All(c => char.IsDigit(c) || c is ' ' or ',') ? raw : null;
            case MaskKind.HeightAttempts:
            {
                var sb = new System.Text.StringBuilder();
                foreach (var c in raw)
                {
                    var symbol = HeightSymbol(c);
                    if (symbol == null) return null;
                    sb.Append(symbol.Value);
                }
                var s = sb.ToString();
                // The mapped symbols may be at most three, and an O only last, e.g. "XXO" passes
                // while "OX" and "XXXX" give null.
                if (s.Length > 3 || (s.IndexOf('O') is var pass && pass >= 0 && pass != s.Length - 1)) return null;
                return s;
            }
            default:
                // Kinds without a rule here keep the text unchanged.
                return raw;
        }
    }

    //removes the last typed digit and formats the rest again; status text loses its last letter.
    public static string Backspace(MaskKind kind, string text, bool allowStatus = false)
    {
        if (text.Length == 0) return "";
        // Attempt symbols and status text lose their last character. The field clears once no
        // letter is left, so "X" and "–" become empty and "dn" becomes "d".
        if (text is "X" or "–" || allowStatus && text.Any(char.IsLetter))
        {
            var cut = text[..^1];
            return cut.Any(char.IsLetter) ? cut : "";
        }

        var digits = new string(text.Where(char.IsDigit).ToArray());
        if (kind is MaskKind.Time or MaskKind.Metres or MaskKind.Reaction or MaskKind.Wind)
            digits = digits.TrimStart('0');
        // The Wind sign is carried over, e.g. -1,2 becomes -0,1.
        var sign = kind == MaskKind.Wind && text.Length > 0 && text[0] is '+' or '-' ? text[..1] : "";
        // Apply runs without allowAttempt, and a rejected result becomes empty text instead of
        // null.
        return digits.Length == 0 ? "" : Apply(kind, sign + digits[..^1], allowStatus) ?? "";
    }

    //separators accepted whatever the format - the user may type "9.85" or "9,85"
    private static bool IsSeparator(char c) => c is ',' or '.' or ':';

    //result fields follow the chosen mark separators.
    public static string FormatTime(string digits)
    {
        if (digits.Length == 0) return "";
        var f = Format;
        var decimals = Math.Max(0, Math.Min(3, f.TimeDecimals));
        //the last N digits are decimals
        var work = digits.Length <= decimals ? digits.PadLeft(decimals + 1, '0') : digits;
        var frac = work[^decimals..];
        var sec = work[..^decimals].TrimStart('0');
        if (sec.Length == 0) sec = "0";
        var sb = new System.Text.StringBuilder();
        var whole = new System.Collections.Generic.List<string>();
        // Whole seconds split into two-digit groups from the right, e.g. "1234567" with two
        // decimals gives 1, 23, 45 joined by the minute separator, then 67 after the decimal
        // separator.
        while (sec.Length > 2)
        {
            whole.Insert(0, sec[^2..]);
            sec = sec[..^2];
        }
        whole.Insert(0, sec);
        sb.Append(string.Join(f.MinuteSeparator.ToString(), whole));
        if (decimals > 0) sb.Append(f.DecimalSeparator).Append(frac);
        return sb.ToString();
    }

    //same for fixed decimals: 973 gives 9,73 or 9.73.
    private static string FormatFixed(string digits, int decimals)
    {
        if (digits.Length == 0) return "";
        var work = digits.Length <= decimals ? digits.PadLeft(decimals + 1, '0') : digits;
        var whole = work[..^decimals].TrimStart('0');
        return (whole.Length == 0 ? "0" : whole) + Format.DecimalSeparator + work[^decimals..];
    }

    private static string Dotted(string digits)
    {
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < digits.Length; i++)
        {
            // A dot goes before the third and fifth digits, e.g. "01052020" gives 01.05.2020.
            if (i is 2 or 4) sb.Append('.');
            sb.Append(digits[i]);
        }
        return sb.ToString();
    }

    //attempt symbols: X for a failure, – for a pass
    private static string AttemptSymbol(string raw) => raw.Trim().ToUpperInvariant() switch
    {
        "F" or "X" or "×" or "Х" or "Ч" => "X",
        "P" or "З" or "П" or "-" or "–" or "—" => "–",
        _ => null,
    };
}
