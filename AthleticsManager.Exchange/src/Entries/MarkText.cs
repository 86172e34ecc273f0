using System;
using System.Globalization;
using System.Linq;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Exchange.Entries
{
    /// <summary>
    /// Marks as the entry lists write them.
    /// <see cref="IsEmpty"/> covers the usual spellings of "no mark"
    /// ("NT", "NM", "ND", "-", ...) so such a cell counts as empty, not as an error.
    /// </summary>
    public static class MarkText
    {
        /// <summary>Anything of this kind means the athlete left the cell empty.</summary>
        private static readonly string[] NoMark = { "NT", "NM", "ND", "NH", "-", "—", "б/р", "нет" };

        public static bool IsEmpty(string? text)
        {
            var t = text?.Trim() ?? "";
            // Matching ignores case, so "nt" and "Nm" also count as empty.
            return t.Length == 0 || NoMark.Any(n => string.Equals(n, t, StringComparison.OrdinalIgnoreCase));
        }

        public static bool TryParse(string? text, MarkKind kind, bool imperial, out Mark mark)
        {
            mark = default;
            var s = text?.Trim() ?? "";
            if (imperial && kind is MarkKind.Distance or MarkKind.Height)
            {
                // Feet-inches, e.g. "14-06.75".
                int dash = s.IndexOf('-');
                if (dash <= 0) return false;
                if (!int.TryParse(s.Substring(0, dash), NumberStyles.None, CultureInfo.InvariantCulture, out var feet)) return false;
                if (!decimal.TryParse(s.Substring(dash + 1).Replace(',', '.'),
                    NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var inches)) return false;
                // Inches must be below twelve, otherwise the text is rejected rather than carried
                // into feet.
                if (inches >= 12) return false;
                // "14-06.75" gives (168 + 6.75) × 25.4 = 4438.65, floored to 4438 mm.
                long mm = (long)Math.Floor(((feet * 12) + inches) * 25.4m);
                // Round to the centimetre like the rest of the engine.
                mm = (mm / 10) * 10;
                mark = new Mark(kind, mm);
                return true;
            }
            return MarkFormat.TryParse(s, kind, out mark);
        }

        public static string Format(Mark mark) =>
            MarkFormat.Format(mark, new MarkFormatOptions { DecimalSeparator = '.', MinuteSeparator = ':', TimeDecimals = TimeDecimals(mark) });

        /// <summary>
        /// Times stored with a non-zero last digit keep three decimals; others are written with
        /// two.
        /// </summary>
        private static int TimeDecimals(Mark mark) => mark.Kind == MarkKind.Time && mark.Value % 10 != 0 ? 3 : 2;
    }
}
