using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Field;

/// <summary>A height with its attempts: <c>O</c> cleared, <c>X</c> failed, <c>-</c> passed.</summary>
public readonly record struct VerticalHeight(Mark Height, string Symbols);

/// <summary>A competitor's attempts in a high jump or pole vault, validated as a whole.</summary>
public class VerticalSeries
{
    /// <exception cref="FormatException">
    /// A height given twice, a symbol other than <c>O X -</c>, more than three at a height, or an
    /// attempt after a clearance, a pass or three failures in a row.
    /// </exception>
    public VerticalSeries(IEnumerable<(Mark Mark, string Text)> heights)
    {
        var list = heights.Select(h => new VerticalHeight(h.Mark, Normalize(h.Text)))
                          .Where(h => h.Symbols.Length > 0)
                          .OrderBy(h => h.Height.Value).ToList();
        int failures = 0;                 // in a row, across heights; a pass does not end the run
        for (int i = 0; i < list.Count; i++)
        {
            var h = list[i];
            string at = MarkFormat.Format(h.Height, MarkFormatOptions.Russian);
            if (i > 0 && list[i - 1].Height.Value == h.Height.Value)
                throw new FormatException($"Высота {at} указана дважды.");
            if (h.Symbols.Length > 3 || h.Symbols.Any(c => c is not ('O' or 'X' or '-')))
                throw new FormatException($"Высота {at}: «{h.Symbols}» — не более трёх знаков O, X или -.");
            for (int k = 0; k < h.Symbols.Length; k++)
            {
                if (failures >= 3)
                    throw new FormatException($"Высота {at}: попытка после трёх неудачных подряд.");
                if (k > 0 && h.Symbols[k - 1] is 'O' or '-')
                    throw new FormatException(h.Symbols[k - 1] == 'O'
                        ? $"Высота {at}: попытка после взятия высоты."
                        : $"Высота {at}: попытка после пропуска высоты.");
                if (h.Symbols[k] == 'X') failures++;
                else if (h.Symbols[k] == 'O') failures = 0;
            }
        }
        Heights = list;
    }

    /// <summary>Heights with attempts, ascending.</summary>
    public IReadOnlyList<VerticalHeight> Heights { get; }

    /// <summary>
    /// Upper case without spaces, look-alikes mapped (<c>o 0 О</c> → <c>O</c>, <c>x х Х</c> → <c>X</c>,
    /// dashes → <c>-</c>); empty means no attempt.
    /// </summary>
    public static string Normalize(string text)
    {
        var sb = new System.Text.StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (char.IsWhiteSpace(c)) continue;
            sb.Append(c switch
            {
                'o' or 'O' or '0' or 'о' or 'О' => 'O',
                'x' or 'X' or 'х' or 'Х' or '×' => 'X',
                '–' or '—' or '‐' or '‑' or '−' or '-' => '-',
                _ => char.ToUpperInvariant(c),
            });
        }
        return sb.ToString();
    }
}
