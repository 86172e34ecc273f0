using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AthleticsManager.Core.Events;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;

namespace AthleticsManager.Exchange.Entries
{
    /// <summary>
    /// Splits a cell that holds several events. Separators: line breaks, <c>;</c>,
    /// <c>/</c>, <c>+</c>, a comma that is not a decimal separator, and a free-standing
    /// <c>и</c>. Nothing inside parentheses is split.
    ///
    /// A slash stays when a letter stands before it and a single letter follows it,
    /// spaces allowed, as in an abbreviation.
    /// </summary>
    public static class EventListSplitter
    {
        public static List<string> Split(string? cell)
        {
            string s = (cell ?? "").Trim();
            if (s.Length == 0) return new();

            // A cell made only of three or more numbers joined by plus signs, such as
            // "100+200+300+400 м", names one medley relay and is kept whole instead of being split
            // at each plus.
            if (Regex.IsMatch(s, @"^\s*\d+(\s*\+\s*\d+){2,}\s*(м|m)?\s*$"))
                return new() { s };

            var parts = new List<string>();
            var current = new StringBuilder();
            void Flush() { parts.Add(current.ToString()); current.Clear(); }

            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // A space stands in for the missing neighbour at either end, so a leading or
                // trailing comma counts as a separator and a free-standing letter at the edges
                // behaves as if spaced.
                char prev = i > 0 ? s[i - 1] : ' ';
                char next = i + 1 < s.Length ? s[i + 1] : ' ';

                // Parentheses are tracked before the switch, so separators inside them are
                // appended as text; an unmatched closing parenthesis leaves the depth at zero
                // rather than going negative.
                if (c == '(') depth++;
                else if (c == ')' && depth > 0) depth--;

                if (depth == 0)
                {
                    switch (c)
                    {
                        case '\n':
                        case '\r':
                        case ';':
                            Flush();
                            continue;
                        case '/':
                            // "ж/д" stays one piece, while "100м/200м" splits because more than
                            // one letter follows the slash.
                            if (!IsShortAbbreviation(s, i)) { Flush(); continue; }
                            break;
                        case '+':
                            Flush();
                            continue;
                        case ',':
                            // A comma splits unless it sits between digits as a decimal separator.
                            if (!char.IsDigit(prev) || !char.IsDigit(next) || !IsDecimal(s, i)) { Flush(); continue; }
                            break;
                        case '\u0438':
                        case '\u0418':
                            // 'и' with a space on both sides joins two events ('2x150 и 4x200').
                            if (prev == ' ' && next == ' ') { Flush(); continue; }
                            break;
                    }
                }
                current.Append(c);
            }
            Flush();

            // Empty pieces from doubled separators and lone dashes used as placeholders are
            // dropped.
            return parts.Select(p => p.Trim()).Where(p => p.Length > 0 && p is not ("-" or "—")).ToList();
        }

        /// <summary>
        /// Splits a cell of values, one per event; here the slash always separates.
        /// </summary>
        public static List<string> SplitValues(string? cell)
        {
            string s = (cell ?? "").Trim();
            if (s.Length == 0) return new();
            // A comma followed by a digit and preceded by a digit is kept, so "12,5" survives, and
            // two or more spaces also separate.
            return Regex.Split(s, @"[;\n/]|,(?!\d)|(?<!\d),|\s{2,}")
                        .Select(p => p.Trim())
                        .Where(p => p.Length > 0)
                        .ToList();
        }

        private static bool IsShortAbbreviation(string s, int slash)
        {
            if (slash == 0 || !char.IsLetter(s[slash - 1])) return false;
            int j = slash + 1;
            while (j < s.Length && s[j] == ' ') j++;
            int letters = 0;
            while (j < s.Length && char.IsLetter(s[j])) { letters++; j++; }
            // Letters are counted only up to the next non-letter, so "м/с 100" still counts as a
            // single letter after the slash.
            return letters == 1;
        }

        /// <summary>
        /// A comma with one to three digits on each side is a decimal separator,
        /// unless it stands between two known distances.
        /// </summary>
        private static bool IsDecimal(string s, int comma)
        {
            string left  = new string(s.Substring(0, comma).Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            string right = new string(s.Substring(comma + 1).TakeWhile(char.IsDigit).ToArray());
            // These are the positions just outside the digit runs; for "100,200" they fall before
            // the start and past the end, leaving nothing attached.
            int before = comma - left.Length - 1, after = comma + right.Length + 1;
            bool beforeIsNumber = before >= 0 && char.IsLetterOrDigit(s[before]);
            bool afterIsWord    = after < s.Length && char.IsLetter(s[after]);

            // Two distances with nothing attached on either side are a list, not a number.
            if (Distances.Contains(left) && Distances.Contains(right) && !beforeIsNumber && !afterIsWord
                && right.Length >= 2)
                return false;
            // Runs longer than three digits, such as "1500,3000", never count as decimals and so
            // split.
            return left.Length is >= 1 and <= 3 && right.Length is >= 1 and <= 3;
        }

        private static readonly HashSet<string> Distances = new HashSet<string>
            { "30", "50", "60", "80", "100", "110", "150", "200", "300", "400",
              "500", "600", "800", "1000", "1500", "2000", "3000", "5000", "10000" };
    }
}
