using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AthleticsManager.Exchange.Text;

/// <summary>One row of a table: its line number in the file (from 1) and its trimmed fields.</summary>
public sealed class CsvLine(int number, IReadOnlyList<string> fields) {
    public int Number { get; } = number;

    public IReadOnlyList<string> Fields { get; } = fields;

    public bool IsBlank => Fields.All(f => f.Trim().Length == 0);

    /// <summary>A field past the end of a short row reads as empty.</summary>
    public string this[int index] => index >= 0 && index < Fields.Count ? Fields[index] : "";
}

/// <summary>One sheet of a workbook; a text file reads as one sheet without a name.</summary>
public sealed class SpreadsheetSheet(string name, IReadOnlyList<CsvLine> lines) {
    public string Name { get; } = name;

    public IReadOnlyList<CsvLine> Lines { get; } = lines;
}

/// <summary>A workbook that could not be read.</summary>
public class SpreadsheetException(string message, Exception inner) : Exception(message, inner) {
}

/// <summary>
/// Delimited text: the delimiter (';', tab or ',') is the one met most often outside quotes;
/// quoted fields may hold delimiters, doubled quotes and line breaks.
/// </summary>
public static class Csv {
    private static readonly char[] Delimiters = [';', '\t', ','];

    /// <summary>
    /// Rows numbered by the file line they start on; blank rows are dropped, their numbers kept.
    /// </summary>
    public static IReadOnlyList<CsvLine> Parse(string text) {
        var delimiter = Sniff(text);
        var lines = new List<CsvLine>();
        var fields = new List<string>();
        var field = new StringBuilder();
        int line = 1, start = 1, i = 0;
        bool quoted = false, inQuotes = false;

        void EndField() {
            fields.Add(field.ToString().Trim());
            field.Clear();
            quoted = false;
        }

        void EndRow() {
            EndField();
            var row = new CsvLine(start, fields.ToArray());
            if (!row.IsBlank) lines.Add(row);
            fields.Clear();
        }

        while (i < text.Length) {
            var c = text[i++];
            if (inQuotes) {
                if (c == '"' && i < text.Length && text[i] == '"') { field.Append('"'); i++; }
                else if (c == '"') inQuotes = false;
                else {
                    if (c == '\n' || (c == '\r' && (i >= text.Length || text[i] != '\n'))) line++;
                    field.Append(c);
                }
            } else if (c == '"' && field.ToString().Trim().Length == 0 && !quoted) {
                // Only a quote that opens the field quotes it; one inside a field is plain text.
                field.Clear();
                quoted = inQuotes = true;
            } else if (c == delimiter) {
                EndField();
            } else if (c == '\r' || c == '\n') {
                if (c == '\r' && i < text.Length && text[i] == '\n') i++;
                EndRow();
                start = ++line;
            } else {
                field.Append(c);
            }
        }
        EndRow();
        return lines;
    }

    /// <summary>Fields joined by the delimiter; a field holding it, a quote or a line break is quoted.</summary>
    public static string Join(IEnumerable<string> fields, char delimiter) =>
        string.Join(delimiter, fields.Select(f => f.IndexOfAny([delimiter, '"', '\r', '\n']) >= 0
            ? "\"" + f.Replace("\"", "\"\"") + "\""
            : f));

    private static char Sniff(string text) {
        var counts = new int[Delimiters.Length];
        var inQuotes = false;
        foreach (var c in text) {
            if (c == '"') inQuotes = !inQuotes;
            else if (!inQuotes && Array.IndexOf(Delimiters, c) is var k and >= 0) counts[k]++;
        }
        // The most frequent wins; on a tie the earlier of ';', tab, ','.
        var best = 0;
        for (var k = 1; k < counts.Length; k++) if (counts[k] > counts[best]) best = k;
        return Delimiters[best];
    }
}
