using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Exchange.Text;

namespace AthleticsManager.Exchange.Entries;

/// <summary>An entry file opened for importing.
/// Holds the sheet's rows, the dialog's edits over them, and which rows of
/// the sheet are being compared. The rows are rebuilt after every change, so
/// Parse always reads the sheet as edited.
/// The sheet first chosen is the one that reads best as entries; the sheet
/// drop-down changes which one this is.
/// </summary>
public sealed class EntrySource
{
    /// <summary>The rows being compared: the sheet as edited, minus the rows
    /// marked out of consideration.</summary>
    public IReadOnlyList<CsvLine> Lines { get; private set; } = Array.Empty<CsvLine>();

    public IReadOnlyList<SpreadsheetSheet> Sheets { get; }

    public bool IsWorkbook => Sheets.Count > 1 || (Sheets.Count == 1 && Sheets[0].Name.Length > 0);

    public int SheetIndex { get; private set; }

    /// <summary>The rows as the workbook has them: every cell exactly as it
    /// reads, with no edit and no <see cref="Exclude"/>. <see cref="Revert"/>
    /// goes back to these.</summary>
    public IReadOnlyList<CsvLine> OriginalLines { get; private set; } = Array.Empty<CsvLine>();

    public EntryFormat Format { get; set; }

    /// <summary>Null when no head line is taken: the table is then read
    /// without one.</summary>
    public int? HeaderLine { get; set; }

    /// <summary>One per column of the widest row: what each column is taken to be.</summary>
    public List<EntryColumn> Columns { get; } = new();

    /// <summary>
    /// The widest row sets the width, since rows of a sheet can differ in field count.
    /// </summary>
    public int Width => OriginalLines.Count == 0 ? 0 : OriginalLines.Max(l => l.Fields.Count);

    private readonly Dictionary<(int Line, int Column), string> _edits = new();
    private readonly HashSet<int> _excluded = new();

    public string Cell(int line, int column)
        => _edits.TryGetValue((line, column), out var value)
            ? value : OriginalLines.FirstOrDefault(l => l.Number == line)?[column] ?? "";

    public bool IsEdited(int line, int column) => _edits.ContainsKey((line, column));

    public bool IsLineEdited(int line) => _edits.Keys.Any(k => k.Line == line);

    public bool IsExcluded(int line) => _excluded.Contains(line);

    public bool HasEdits => _edits.Count > 0 || _excluded.Count > 0;

    public void SetCell(int line, int column, string value)
    {
        var original = OriginalLines.FirstOrDefault(l => l.Number == line)?[column] ?? "";
        // An edit equal to the original, after trimming, is dropped rather than stored, so
        // HasEdits and IsEdited stay false for a cell typed back to its old value.
        if (value.Trim() == original)
            _edits.Remove((line, column));
        else
            _edits[(line, column)] = value.Trim();
        // Lines is rebuilt on every change so Parse never sees a stale view.
        Apply();
    }

    public void Exclude(int line, bool excluded)
    {
        if (excluded)
            _excluded.Add(line);
        else
            _excluded.Remove(line);
        Apply();
    }

    /// <summary>Put the row back the way it read: no edits, no exclusion.</summary>
    public void Revert(int line)
    {
        foreach (var key in _edits.Keys.Where(k => k.Line == line).ToList())
            _edits.Remove(key);
        _excluded.Remove(line);
        Apply();
    }

    private void Apply()
    {
        // Excluded rows vanish from Lines but stay in OriginalLines, so Revert and Exclude(false)
        // can bring them back.
        Lines = OriginalLines
            .Where(l => !_excluded.Contains(l.Number))
            .Select(l =>
            {
                var edits = _edits.Where(e => e.Key.Line == l.Number).ToList();
                // Unedited rows are passed through as the same object.
                if (edits.Count == 0)
                    return l;
                var fields = l.Fields.ToList();
                foreach (var e in edits)
                {
                    // An edit past the end of a short row pads it with empty fields first, so the
                    // index is always valid.
                    while (fields.Count <= e.Key.Column)
                        fields.Add("");
                    fields[e.Key.Column] = e.Value;
                }
                return new CsvLine(l.Number, fields);
            })
            .ToList();
    }

    private EntrySource(IReadOnlyList<SpreadsheetSheet> sheets)
    {
        Sheets = sheets;
        // The constructor reads the best sheet at once, so Lines, Format and Columns are set
        // before any caller sees the object.
        SelectSheet(BestSheet(sheets));
    }

    public static EntrySource FromFile(string path)
        => Spreadsheet.IsSpreadsheet(path)
            ? new EntrySource(Spreadsheet.Read(path))
            : FromText(TextFile.Read(path));

    public static EntrySource FromText(string text) => new(new[] { new SpreadsheetSheet("", Csv.Parse(text)) });

    /// <summary>Moves to another sheet: its rows, its own edits, and the
    /// columns and head line read off it afresh.</summary>
    public void SelectSheet(int index)
    {
        // The index is clamped into range; with no sheets it is 0 and the rows are empty.
        SheetIndex = Sheets.Count == 0 ? 0 : Math.Max(0, Math.Min(index, Sheets.Count - 1));
        OriginalLines = Sheets.Count == 0 ? Array.Empty<CsvLine>() : Sheets[SheetIndex].Lines;
        // Edits are keyed by line and column only, not by sheet, so they must be cleared when the
        // sheet changes or they would land on another sheet's rows.
        _edits.Clear();
        _excluded.Clear();
        Apply();

        Columns.Clear();
        // LynxPad is recognized on the rows as edited; it has no head line and no column list.
        if (LynxPadEntries.Recognize(Lines))
        {
            Format = EntryFormat.LynxPad;
            HeaderLine = null;
            return;
        }
        Format = EntryFormat.Table;
        var header = EntryTable.FindHeader(Lines);
        HeaderLine = header?.Line;
        Columns.AddRange(header?.Columns ?? EntryTable.HeaderlessColumns.ToList());
        // The header may name fewer or more columns than the widest row; FitColumns makes one
        // column per field.
        FitColumns();
    }

    /// <summary>Moves the head line: the given line (or none at all) is the
    /// head, whatever the reading did. The columns are read afresh off what
    /// that line says.</summary>
    public void SetHeaderLine(int? line)
    {
        HeaderLine = line;
        Columns.Clear();
        var head = line == null ? null : Lines.FirstOrDefault(l => l.Number == line.Value);
        Columns.AddRange(head == null
            ? EntryTable.HeaderlessColumns.ToList()
            : EntryTable.FromHeader(head) ?? head.Fields.Select(EntryTable.Recognize).Select(c => c ?? EntryColumn.Skip).ToList());
        FitColumns();
    }

    private void FitColumns()
    {
        var width = Width;
        // Columns past the header's reach are skipped; columns beyond the width are dropped.
        while (Columns.Count < width)
            Columns.Add(EntryColumn.Skip);
        if (Columns.Count > width)
            Columns.RemoveRange(width, Columns.Count - width);
    }

    /// <summary>The sheet the file is meant by: the LynxPad shape wins; else
    /// the one scoring highest on recognized head columns and the filled rows
    /// after its head line.</summary>
    private static int BestSheet(IReadOnlyList<SpreadsheetSheet> sheets)
    {
        var best = 0;
        var bestScore = -1;
        for (var i = 0; i < sheets.Count; i++)
        {
            var lines = sheets[i].Lines;
            int score;
            if (LynxPadEntries.Recognize(lines))
                score = 1000 + lines.Count;
            else
            {
                var header = EntryTable.FindHeader(lines);
                score = header == null
                    ? 0
                    : header.Value.Columns.Count(c => c != EntryColumn.Skip) * 10
                      + lines.Count(l => l.Number > header.Value.Line && !l.IsBlank);
            }
            // Strictly greater keeps the first sheet on a tie; bestScore starts at -1 so sheet 0
            // is taken even when every sheet scores 0.
            if (score > bestScore)
            {
                best = i;
                bestScore = score;
            }
        }
        return best;
    }

    public EntryFile Parse() => Format == EntryFormat.LynxPad
        ? LynxPadEntries.Parse(Lines)
        : EntryTable.Parse(Lines, Columns, HeaderLine);
}
