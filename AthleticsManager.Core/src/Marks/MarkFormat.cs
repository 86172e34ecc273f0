/*
 * Converts marks to and from text under a MarkFormatOptions. Format sends times through
 * FormatTime, which rounds up to the shown decimals and splits into hours, minutes and seconds; it
 * writes lengths and heights as metres with two decimals and anything else as a plain integer.
 * TryParse reverses this, with TryParseTime for times, and it checks every numeric piece with
 * TryDigits.
 */
using System.Globalization;
using System.Text;

namespace AthleticsManager.Core.Marks;

/// <summary>Writes and reads marks: times as [h:]m:ss,ff, lengths and heights in metres, points whole.</summary>
public static class MarkFormat
{
    public static string Format(Mark mark, MarkFormatOptions options)
    {
        switch (mark.Kind)
        {
            case MarkKind.Time:
                return FormatTime(mark.Value, options);
            case MarkKind.Distance:
            case MarkKind.Height:
                // Lengths are measured down to the whole centimetre.
                var cm = mark.Value / 10;
                // Truncates to centimetres rather than rounding, then pads them to two digits:
                // 4079 mm gives 407 cm and is written as "4,07".
                return (cm / 100).ToString(CultureInfo.InvariantCulture) + options.DecimalSeparator
                    + (cm % 100).ToString("00", CultureInfo.InvariantCulture);
            default:
                return mark.Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    private static string FormatTime(long ms, MarkFormatOptions options)
    {
        // Out-of-range settings are clamped, so 0 acts as 1 and 5 as 3; unit is the milliseconds
        // in one shown decimal.
        var decimals = Math.Clamp(options.TimeDecimals, 1, 3);
        var unit = decimals switch { 1 => 100, 2 => 10, _ => 1 };
        // Times are rounded up to the next shown unit (10.521 → 10,53).
        var units = (ms + unit - 1) / unit;
        // With 2 decimals, 10521 ms becomes 1053 units, and perSecond 100 splits that into 10 s
        // with fraction 53.
        var perSecond = 1000 / unit;
        var fraction = units % perSecond;
        var seconds = units / perSecond;
        var sb = new StringBuilder();
        var h = seconds / 3600;
        var m = seconds / 60 % 60;
        var s = seconds % 60;
        // Minutes and seconds are zero-padded only after a higher unit: with Russian options,
        // 144480 ms gives "2.24,48" and 3723000 ms gives "1.02.03,00".
        if (h > 0)
            sb.Append(h).Append(options.MinuteSeparator).Append(m.ToString("00")).Append(options.MinuteSeparator).Append(s.ToString("00"));
        else if (m > 0)
            sb.Append(m).Append(options.MinuteSeparator).Append(s.ToString("00"));
        else
            sb.Append(s);
        sb.Append(options.DecimalSeparator).Append(fraction.ToString(new string('0', decimals), CultureInfo.InvariantCulture));
        return sb.ToString();
    }

    /// <summary>
    /// Reads a mark of the given kind. Either separator is accepted: "10,52", "10.52", "2.24,48",
    /// "2:24.48", "1:02:03"; metres "6,02" or "6.02"; points as an integer. False on anything else.
    /// </summary>
    public static bool TryParse(string text, MarkKind kind, out Mark mark)
    {
        mark = default;
        // A null or blank text fails here, before any kind-specific reading.
        var s = text?.Trim() ?? "";
        if (s.Length == 0) return false;
        long value;
        switch (kind)
        {
            case MarkKind.Time:
                if (!TryParseTime(s, out value)) return false;
                break;
            case MarkKind.Distance:
            case MarkKind.Height:
            {
                var parts = s.Split(',', '.');
                if (parts.Length > 2 || !TryDigits(parts[0], 1, 3, out var metres)) return false;
                long mm = 0;
                if (parts.Length == 2)
                {
                    if (!TryDigits(parts[1], 1, 3, out var frac)) return false;
                    // A shorter fraction is scaled to millimetres, so "6,2" gives 6200 and "6,02"
                    // gives 6020.
                    mm = frac * (long)Math.Pow(10, 3 - parts[1].Length);
                }
                value = metres * 1000 + mm;
                break;
            }
            default:
                // Points take no separator or sign, only 1 to 6 digits.
                if (!TryDigits(s, 1, 6, out value)) return false;
                break;
        }
        mark = new Mark(kind, value);
        return true;
    }

    private static bool TryParseTime(string s, out long ms)
    {
        ms = 0;
        string whole, fraction = "";
        // Without a comma, a dot is the decimal point only after the last colon: "1.02.03" reads
        // as 62 s and 30 ms, while "1:02:03" has no fraction.
        var comma = s.LastIndexOf(',');
        var colon = s.LastIndexOf(':');
        var dot = s.LastIndexOf('.');
        if (comma >= 0)
        {
            // Russian: the comma marks the decimals, dots or colons split the rest.
            whole = s[..comma];
            fraction = s[(comma + 1)..];
        }
        else if (dot > colon)
        {
            // International "2:24.48" or plain "10.52": the last dot marks the decimals.
            whole = s[..dot];
            fraction = s[(dot + 1)..];
        }
        else whole = s;

        // A comma must be followed by decimals, so "10," fails.
        if (comma >= 0 && fraction.Length == 0) return false;
        long fracMs = 0;
        if (fraction.Length > 0)
        {
            if (!TryDigits(fraction, 1, 3, out var f)) return false;
            fracMs = f * (long)Math.Pow(10, 3 - fraction.Length);
        }

        var parts = whole.Split(':', '.');
        if (parts.Length > 3) return false;
        long seconds = 0;
        for (var i = 0; i < parts.Length; i++)
        {
            // The first part may be any length; minutes and seconds after it have two digits.
            if (!TryDigits(parts[i], i == 0 ? 1 : 2, i == 0 ? 6 : 2, out var n)) return false;
            if (i > 0 && n >= 60) return false;
            // Parts accumulate in base 60, so "2:24" gives 144 s; a fourth part fails.
            seconds = seconds * 60 + n;
        }
        ms = seconds * 1000 + fracMs;
        return true;
    }

    private static bool TryDigits(string s, int min, int max, out long value)
    {
        value = 0;
        // Only ASCII 0 to 9 count, so a sign or an inner space fails, and the length cap keeps the
        // value well inside a long.
        if (s.Length < min || s.Length > max) return false;
        foreach (var c in s)
        {
            if (c is < '0' or > '9') return false;
            value = value * 10 + (c - '0');
        }
        return true;
    }
}
