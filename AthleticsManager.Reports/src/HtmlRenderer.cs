/*
 * Builds a standalone HTML document from a Report and can write it to disk as UTF-8 without a BOM.
 * Render emits a fixed head with an embedded stylesheet, then one section per report part holding
 * that part's blocks, followed by the brand footer when the report has a brand. Write picks the
 * markup by block type and recurses into column layouts, so columns can contain any block kind,
 * including further columns. Css maps alignment onto the stylesheet's c and r classes, and Encode
 * escapes the user text passed through it before it enters markup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace AthleticsManager.Reports
{
    /// <summary>
    /// Печатный вид отчёта в HTML.
    /// </summary>
    public static class HtmlRenderer
    {
        public static string Render(Report report)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html lang=\"ru\"><head><meta charset=\"utf-8\">");
            sb.Append("<title>").Append(Encode(report.Title)).AppendLine("</title>");
            // The page-break after each section starts every part on a new printed page, and a
            // flex-basis of 0 on column divs makes their widths depend only on their flex-grow
            // weights.
            sb.AppendLine("<style>"
                + "body{font-family:Arial,sans-serif;font-size:10pt}"
                + "table{border-collapse:collapse;margin:4pt 0 8pt}"
                + "table.b th,table.b td{border:1px solid #555;padding:1px 4px}"
                + "th{font-weight:normal;font-size:8pt}"
                + ".r{text-align:right}.c{text-align:center}"
                + "section{page-break-after:always;margin-bottom:24pt}"
                + ".cols{display:flex;gap:8pt}.cols>div{flex-basis:0}"
                + "p{margin:0 0 2pt}</style>");
            sb.AppendLine("</head><body>");
            foreach (ReportPart part in report.Parts)
            {
                sb.AppendLine("<section>");
                foreach (ReportBlock block in part.Blocks)
                    Write(sb, block);
                // Брендовый подвал в конце каждой части отчёта.
                ReportBrand brand = report.Brand;
                if (brand != null)
                {
                    sb.Append("<footer style=\"margin-top:12pt;font-size:7pt;color:#666;"
                        + "display:flex;flex-direction:column;align-items:flex-start;gap:3pt\">");
                    byte[] logo = brand.Logo;
                    // The logo is optional; without it the footer still holds the encoded brand
                    // text.
                    if (logo != null)
                        sb.Append("<img style=\"height:7mm\" alt=\"\" src=\"data:image/png;base64,")
                          .Append(Convert.ToBase64String(logo)).Append("\">");
                    sb.Append("<span>").Append(Encode(brand.Text)).AppendLine("</span></footer>");
                }
                sb.AppendLine("</section>");
            }
            sb.AppendLine("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// Renders the whole document in memory first, then replaces any existing file at the path.
        /// </summary>
        public static void Save(Report report, string path)
        {
            // UTF-8 без BOM.
            File.WriteAllText(path, Render(report), new UTF8Encoding(false));
        }

        /// <summary>
        /// Tests the block against each known type in turn; a block that matches none of them adds
        /// nothing to the output.
        /// </summary>
        private static void Write(StringBuilder sb, ReportBlock block)
        {
            TextBlock text = block as TextBlock;
            if (text != null)
            {
                sb.Append("<p").Append(Css(text.Align)).Append(" style=\"")
                    .Append(text.Bold ? "font-weight:bold;" : "")
                    .Append(text.Italic ? "font-style:italic;" : "");
                // Invariant culture keeps a dot as the decimal separator, so a size of 10.5
                // becomes 10.5pt even under a culture that would print 10,5.
                if (text.Size.HasValue)
                    sb.Append("font-size:")
                        .Append(text.Size.GetValueOrDefault().ToString(CultureInfo.InvariantCulture)).Append("pt;");
                // Newlines are replaced after encoding, so the inserted br tags are not themselves
                // escaped.
                sb.Append("\">").Append(Encode(text.Text).Replace("\n", "<br>")).AppendLine("</p>");
                return;
            }

            ImageBlock image = block as ImageBlock;
            if (image != null)
            {
                // Centimetres become whole millimetres, so a height of 2.54 cm gives 25.4, written
                // as 25mm.
                sb.Append("<p").Append(Css(image.Align)).Append("><img style=\"height:")
                    .Append((image.HeightCm * 10).ToString("0", CultureInfo.InvariantCulture))
                    .Append("mm\" src=\"data:image;base64,")
                    .Append(Convert.ToBase64String(image.Data)).AppendLine("\"></p>");
                return;
            }

            SpacerBlock spacer = block as SpacerBlock;
            if (spacer != null)
            {
                // The point height is rounded to a whole number before it is written.
                sb.Append("<div style=\"height:")
                    .Append(spacer.HeightPt.ToString("0", CultureInfo.InvariantCulture)).AppendLine("pt\"></div>");
                return;
            }

            ColumnsBlock columns = block as ColumnsBlock;
            if (columns != null)
            {
                sb.AppendLine("<div class=\"cols\">");
                foreach (LayoutColumn col in columns.Columns)
                {
                    // Weights act as shares of the row width; weights 1 and 2 give one third and
                    // two thirds.
                    sb.Append("<div style=\"flex-grow:")
                        .Append(col.Weight.ToString(CultureInfo.InvariantCulture)).AppendLine("\">");
                    foreach (ReportBlock inner in col.Blocks)
                        Write(sb, inner);
                    sb.AppendLine("</div>");
                }
                sb.AppendLine("</div>");
                return;
            }

            ReportTable table = block as ReportTable;
            if (table != null)
            {
                sb.Append("<table").Append(table.Borders ? " class=\"b\"" : "").AppendLine(">");
                if (table.ShowHeader)
                {
                    sb.Append("<thead><tr>");
                    foreach (ReportColumn column in table.Columns)
                        sb.Append("<th>").Append(Encode(column.Header)).Append("</th>");
                    sb.AppendLine("</tr></thead>");
                }
                sb.AppendLine("<tbody>");
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    sb.Append("<tr").Append(table.Rows[r].Bold ? " style=\"font-weight:bold\"" : "").Append('>');
                    // Layout returns one entry per column position for row r; a null entry marks a
                    // position covered by a rowspan cell from an earlier row. Its index c is also
                    // used to look up table.Columns, so the array must not be longer than the
                    // column list.
                    ReportCell[] layout = table.Layout(r);
                    for (int c = 0; c < layout.Length; c++)
                    {
                        ReportCell cell = layout[c];
                        if (cell == null)
                            continue;   // ячейка объединена с верхней — у неё есть своя
                        // A cell's own alignment wins; a null alignment falls back to its
                        // column's.
                        sb.Append("<td").Append(Css(cell.Align ?? table.Columns[c].Align));
                        // The rowspan attribute is written only for spans above 1, since 1 is the
                        // HTML default.
                        if (cell.RowSpan > 1)
                            sb.Append(" rowspan=\"").Append(cell.RowSpan).Append('"');
                        sb.Append('>').Append(Encode(cell.Text)).Append("</td>");
                    }
                    sb.AppendLine("</tr>");
                }
                sb.AppendLine("</tbody></table>");
            }
        }

        /// <summary>
        /// Left alignment, or any value other than Center and Right, adds no class and leaves the
        /// browser default.
        /// </summary>
        private static string Css(ColumnAlign align)
        {
            switch (align)
            {
                case ColumnAlign.Center: return " class=\"c\"";
                case ColumnAlign.Right: return " class=\"r\"";
                default: return "";
            }
        }

        /// <summary>
        /// Escapes the five markup characters, quotes included, so the result fits both element
        /// text and quoted attribute values; for example A&amp;B becomes A&amp;amp;B. The argument
        /// must not be null, because its Length is read first.
        /// </summary>
        private static string Encode(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }
    }
}
