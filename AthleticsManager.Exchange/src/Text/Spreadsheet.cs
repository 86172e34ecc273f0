/*
 * Turns an Excel workbook into plain text rows. Each visible sheet becomes a SpreadsheetSheet of
 * CsvLine records. Read walks the sheets with ExcelDataReader, converts each cell through
 * CellText, fills merged ranges, trims trailing empty cells and drops blank lines. CellText picks
 * the text form by value type and number format, so times read as race results, dates as
 * day.month.year and numbers print without float noise. IsSpreadsheet is a cheap header check that
 * callers can run before Read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDataReader;

namespace AthleticsManager.Exchange.Text;

public static class Spreadsheet {
    /// <summary>
    /// Caps per sheet: rows past MaxRows are never kept, and cells past MaxColumns in a row are
    /// ignored.
    /// </summary>
    public const int MaxRows = 20_000;
    public const int MaxColumns = 100;

    // ExcelDataReader needs code page 1251 and the other legacy code pages for .xls files.
    static Spreadsheet() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public static bool IsSpreadsheet(string path) {
        var header = new byte[8];
        using (var stream = File.OpenRead(path)) {
            if (stream.Read(header, 0, header.Length) < 4) return false;
        }
        // The first four bytes are matched against the ZIP and OLE compound-file signatures, the
        // containers of .xlsx and .xls workbooks, so any other ZIP file also passes.
        var zip = header[0] == 0x50 && header[1] == 0x4b && header[2] == 0x03 && header[3] == 0x04;
        var ole = header[0] == 0xd0 && header[1] == 0xcf && header[2] == 0x11 && header[3] == 0xe0;
        return zip || ole;
    }

    public static IReadOnlyList<SpreadsheetSheet> Read(string path) {
        try {
            using var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var reader = ExcelReaderFactory.CreateReader(stream);
            var sheets = new List<SpreadsheetSheet>();
            do {
                // Hidden sheets are still read through, but they are not added to the result.
                var visible = string.IsNullOrEmpty(reader.VisibleState) || reader.VisibleState == "visible";
                var rows = new List<string[]>();
                // The count test comes after Read, so the row that would pass MaxRows is read and
                // discarded.
                while (reader.Read() && rows.Count < MaxRows) {
                    var width = Math.Min(reader.FieldCount, MaxColumns);
                    var cells = new string[width];
                    for (var i = 0; i < width; i++) cells[i] = CellText(reader, i);
                    rows.Add(cells);
                }
                if (visible) {
                    ApplyMerges(rows, reader.MergeCells);
                    // Row numbers are given before blank lines are filtered out, so each line
                    // keeps its 1-based position in the sheet.
                    var lines = rows.Select((cells, i) => new CsvLine(i + 1, TrimEnd(cells))).Where(l => !l.IsBlank).ToList();
                    sheets.Add(new SpreadsheetSheet(reader.Name ?? "", lines));
                }
            } while (reader.NextResult());
            return sheets;
        } catch (Exception ex) when (ex is not IOException && ex is not UnauthorizedAccessException) {
            throw new SpreadsheetException(ex.Message, ex);
        }
    }

    private static string[] TrimEnd(string[] cells) {
        // Returns the same array when nothing trails; otherwise it returns a shorter copy, e.g.
        // ["a","","b","",""] becomes ["a","","b"].
        var n = cells.Length;
        while (n > 0 && cells[n - 1].Length == 0) n--;
        return n == cells.Length ? cells : cells.Take(n).ToArray();
    }

    // A merged cell's text lives only at the top-left; copy it down the first column
    // of the range into the cells left empty.
    private static void ApplyMerges(List<string[]> rows, IEnumerable<CellRange>? merges) {
        if (merges is null) return;
        foreach (var range in merges) {
            // Only the range's first column is filled, and only in cells that exist and are empty.
            // Ranges that start beyond the rows read are skipped.
            if (range.FromRow >= rows.Count || range.FromColumn >= rows[range.FromRow].Length) continue;
            var text = rows[range.FromRow][range.FromColumn];
            for (var r = range.FromRow + 1; r <= range.ToRow && r < rows.Count; r++) {
                if (range.FromColumn >= rows[r].Length) continue;
                if (rows[r][range.FromColumn].Length == 0) rows[r][range.FromColumn] = text;
            }
        }
    }

    private static string CellText(IExcelDataReader reader, int i) {
        object? value;
        try { value = reader.GetValue(i); }
        catch (Exception) { return ""; }
        var format = "";
        // A missing or failing format string counts as none, so doubles fall back to plain
        // numbers.
        try { format = reader.GetNumberFormatString(i) ?? ""; } catch (Exception) { }
        switch (value) {
            case null:
                return "";
            case string s:
                return s.Trim();
            case bool b:
                // True becomes a fixed word, and false reads the same as an empty cell.
                return b ? "да" : "";
            // A date in 1900 or earlier is taken as a bare time, and only its time of day is kept.
            case DateTime dt when dt.Year <= 1900:
                return TimeText(dt.TimeOfDay.TotalSeconds);
            case DateTime dt:
                return dt.TimeOfDay == TimeSpan.Zero
                    ? dt.ToString("dd.MM.yyyy", Inv)
                    : dt.ToString("dd.MM.yyyy HH:mm", Inv);
            case TimeSpan ts:
                return TimeText(ts.TotalSeconds);
            case double d when IsTimeFormat(format):
                // A day fraction becomes seconds: 0.00075 days is 64.8 s, printed as 1:04.80.
                return TimeText(d * 86400);
            case double d:
                return Number(d);
            case IConvertible c:
                return Convert.ToString(c, Inv)?.Trim() ?? "";
            default:
                return value.ToString()?.Trim() ?? "";
        }
    }

    // Time is stored as a day fraction with a time format. A plain double without one is
    // written as a number.
    private static bool IsTimeFormat(string format) {
        var f = format.ToLowerInvariant();
        // A bare mm could mean month, so it counts as minutes only when a colon is also present.
        return f.Contains("ss") || (f.Contains("mm") && f.Contains(":")) || f.Contains("[h]") || f.Contains("[m]");
    }

    private static string Number(double v) {
        if (double.IsNaN(v) || double.IsInfinity(v)) return "";
        // Rounding to nine places and printing through decimal avoids float noise and exponent
        // form: 0.30000000000000004 prints as 0.3, and 1E-05 prints as 0.00001.
        return ((decimal)Math.Round(v, 9)).ToString("0.#########", Inv);
    }

    private static string TimeText(double seconds) {
        // Works in whole hundredths and leaves out leading zero units: 3725.5 s gives 1:02:05.50,
        // 65.43 s gives 1:05.43 and 9.5 s gives 9.50.
        var hundredths = (long)Math.Round(seconds * 100);
        var h = hundredths / 360000;
        var m = hundredths / 6000 % 60;
        var s = hundredths / 100 % 60;
        var cs = hundredths % 100;
        return h > 0
            ? string.Format(Inv, "{0}:{1:00}:{2:00}.{3:00}", h, m, s, cs)
            : m > 0
                ? string.Format(Inv, "{0}:{1:00}.{2:00}", m, s, cs)
                : string.Format(Inv, "{0}.{1:00}", s, cs);
    }

    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
}
