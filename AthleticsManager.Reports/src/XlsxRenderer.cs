/*
 * Writes a report to an Excel workbook with one worksheet per report part, or a single empty sheet
 * when there are no parts. Sheet names come from UniqueName, which shares one case-insensitive set
 * across the workbook. Blocks are placed top-down, and Write returns the next free row so that
 * each block starts below the previous one. Write recurses into column groups to place them side
 * by side and hands tables to WriteTable. After the blocks are written, the columns are
 * auto-fitted and the brand text goes under the content and into the page footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace AthleticsManager.Reports {

    /// <summary>Exports a <see cref="Report"/> as Excel sheets.</summary>
    public static class XlsxRenderer {

        public static void Save(Report report, string path) {
            using (var wb = new XLWorkbook()) {
                // Excel compares sheet names without regard to case, so duplicates are checked the
                // same way.
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var part in report.Parts) {
                    // A part with an empty title falls back to the report title, and a clash gets
                    // a numeric suffix.
                    var ws = wb.Worksheets.Add(UniqueName(part.Title.Length > 0 ? part.Title : report.Title, used));
                    int row = 1;
                    // The width is the column count of the widest table among the part's flattened
                    // blocks, so tables of 3 and 5 columns give 5. It is 1 when there are no
                    // tables, and never below 1.
                    int width = Math.Max(1, Report.Flatten(part.Blocks).OfType<ReportTable>()
                                                 .Select(t => t.Columns.Count).DefaultIfEmpty(1).Max());
                    foreach (var block in part.Blocks)
                        row = Write(ws, block, row, 1, width);
                    // Auto-fit only the rows written so far, with widths kept between 8 and 60, up to
                    // the last column used, which column groups can push past the width.
                    ws.Columns(1, Math.Max(width, ws.LastColumnUsed()?.ColumnNumber() ?? 1)).AdjustToContents(1, row, 8, 60);
                    var brand = report.Brand;
                    if (brand != null) {
                        // Row is the first free row, so row + 1 leaves one blank row between the
                        // content and the brand line. The footer copy shows the brand on printed
                        // pages.
                        ws.Cell(row + 1, 1).Value = brand.Text;
                        ws.Cell(row + 1, 1).Style.Font.FontSize = 7;
                        ws.Cell(row + 1, 1).Style.Font.FontColor = XLColor.Gray;
                        ws.PageSetup.Footer.Left.AddText(brand.Text);
                    }
                }
                // This keeps at least one sheet in the saved file even when the report has no
                // parts.
                if (report.Parts.Count == 0) wb.Worksheets.Add(UniqueName(report.Title, used));
                wb.SaveAs(path);
            }
        }

        /// <summary>Writes a block starting at the given cell and returns the
        /// first free row below it.</summary>
        private static int Write(IXLWorksheet sheet, ReportBlock block, int row, int column, int width) {
            // A block type not matched below writes nothing and returns the row unchanged.
            switch (block) {
                case TextBlock text:
                    // Windows line breaks are normalized first, so each text line takes its own
                    // row.
                    foreach (var line in text.Text.Replace("\r\n", "\n").Split('\n')) {
                        var cell = sheet.Cell(row, column);
                        cell.Value = line;
                        cell.Style.Font.Bold = text.Bold;
                        cell.Style.Font.Italic = text.Italic;
                        if (text.Size.HasValue) cell.Style.Font.FontSize = text.Size.Value;
                        // Centered or right-aligned text is merged across the whole width, so it
                        // aligns against the table span. For example, width 5 at column 1 merges
                        // columns A through E. Left-aligned text, or text at width 1, stays in a
                        // single cell.
                        if (width > 1 && text.Align != ColumnAlign.Left) {
                            sheet.Range(row, column, row, column + width - 1).Merge();
                            cell.Style.Alignment.Horizontal = ToAlignment(text.Align);
                        }
                        row++;
                    }
                    return row;
                case SpacerBlock _:
                    return row + 1;
                case ColumnsBlock split: {
                    // On a sheet the columns line up in visual blocks.
                    int rowEnd = row;
                    int col = column;
                    // Each group gets a share of the width by weight, e.g. width 6 with weights 1
                    // and 2 gives 2 and 4 columns, but no less than its widest table, so a table
                    // never runs into the next group. Rounding can make the shares sum to more or
                    // less than the width.
                    double total = split.Columns.Sum(c => c.Weight);
                    foreach (var part in split.Columns) {
                        int cellWidth = Math.Max(Math.Max(1, (int)Math.Round(width * part.Weight / total)),
                            Report.Flatten(part.Blocks).OfType<ReportTable>().Select(t => t.Columns.Count).DefaultIfEmpty(1).Max());
                        int r = row;
                        foreach (var inner in part.Blocks) r = Write(sheet, inner, r, col, cellWidth);
                        // The next block starts below the tallest group: groups ending at rows 7
                        // and 12 give 12.
                        rowEnd = Math.Max(rowEnd, r);
                        // The next group begins immediately to the right of this group's share.
                        col += cellWidth;
                    }
                    return rowEnd;
                }
                case ReportTable table:
                    return WriteTable(sheet, table, row, column);
            }
            return row;
        }

        /// <summary>
        /// The header, when shown, takes one row. The method returns the row after the last data
        /// row plus one blank row. For example, a header at row 1 with 3 rows of data fills rows 2
        /// to 4 and returns 6.
        /// </summary>
        private static int WriteTable(IXLWorksheet sheet, ReportTable table, int row, int column) {
            if (table.ShowHeader) {
                for (int c = 0; c < table.Columns.Count; c++) {
                    var cell = sheet.Cell(row, column + c);
                    cell.Value = table.Columns[c].Header;
                    cell.Style.Font.Bold = true;
                    cell.Style.Alignment.WrapText = true;
                    cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    if (table.Borders) cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                row++;
            }
            for (int r = 0; r < table.Rows.Count; r++) {
                var layout = table.Layout(r);
                for (int c = 0; c < layout.Length; c++) {
                    var cell = sheet.Cell(row + r, column + c);
                    if (table.Borders) cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    var data = layout[c];
                    // A null entry gets borders but no value, which keeps the grid outline
                    // complete.
                    if (data == null) continue;
                    cell.Value = data.Text;
                    // A cell is bold when either the cell itself or its whole row is bold.
                    cell.Style.Font.Bold = data.Bold || table.Rows[r].Bold;
                    // The cell's own alignment takes precedence over the column's alignment.
                    cell.Style.Alignment.Horizontal = ToAlignment(data.Align ?? table.Columns[c].Align);
                    // The merge extends downward, so RowSpan 3 at sheet row 5 covers rows 5 to 7.
                    // The border is reapplied to the outline of the merged range.
                    if (data.RowSpan > 1) {
                        var range = sheet.Range(row + r, column + c, row + r + data.RowSpan - 1, column + c);
                        range.Merge();
                        range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                        if (table.Borders) range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                }
            }
            return row + table.Rows.Count + 1;
        }

        private static XLAlignmentHorizontalValues ToAlignment(ColumnAlign align) {
            switch (align) {
                case ColumnAlign.Center: return XLAlignmentHorizontalValues.Center;
                case ColumnAlign.Right: return XLAlignmentHorizontalValues.Right;
                // Any value other than Center or Right maps to Left.
                default: return XLAlignmentHorizontalValues.Left;
            }
        }

        /// <summary>Sheet names are limited to 31 characters and must be
        /// unique within the workbook.</summary>
        private static string UniqueName(string title, HashSet<string> used) {
            // Remove the characters Excel forbids in sheet names.
            const string invalid = @":\/?*[]";
            string name = new string(title.Where(ch => !invalid.Contains(ch)).ToArray()).Trim();
            // A fixed default name is used when nothing remains after stripping.
            if (name.Length == 0) name = "Отчёт";
            // Truncating to 28 characters leaves room for a suffix: " 2" gives 30 characters and "
            // 99" gives 31.
            if (name.Length > 28) name = name.Substring(0, 28);
            string candidate = name;
            int n = 2;
            while (!used.Add(candidate)) candidate = name + " " + (n++);
            return candidate;
        }
    }
}
