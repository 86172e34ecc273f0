/*
 * Turns a Report into a MigraDoc Document and saves it as PDF or RTF. Build makes one A4 section
 * per report part, with that part's orientation, margins and footer. AddBlock then places each
 * block in the section. Columns and tables recurse into their cells, and each level passes down
 * its share of the text width. A per-part Context carries the part's font size and whether images
 * are embedded. Images go in as base64 strings, and the RTF path builds the document with images
 * turned off.
 */
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using MigraDoc.RtfRendering;
using System;
using System.IO;
using System.Linq;

namespace AthleticsManager.Reports;

/// <summary>
/// Рисует отчёт на MigraDoc и сохраняет в PDF и RTF. Картинки попадают в
/// документ закодированными в base64. Тот же документ для просмотра в WPF
/// рендерит <see cref="WpfPageRenderer"/>.
/// </summary>
public static class MigraDocRenderer
{
    /// <summary>Шрифт стиля Normal.</summary>
    private const string FontName = "Arial";

    /// <summary>Поля страницы, см.</summary>
    private const double MarginCm = 1.2;

    /// <summary>
    /// With withImages false, image blocks are skipped and the footer shows no logo. Everything
    /// else is built the same way.
    /// </summary>
    public static Document Build(Report report, bool withImages = true)
    {
        var document = new Document();
        document.Info.Title = report.Title;

        // Sets the base style. Text blocks and tables still set their own size from Context, so
        // this mainly affects the footer and unsized text.
        var normal = document.Styles["Normal"];
        normal.Font.Name = FontName;
        normal.Font.Size = 9;
        normal.ParagraphFormat.SpaceAfter = 0;

        foreach (var part in report.Parts)
        {
            var section = document.AddSection();
            var page = section.PageSetup;
            page.PageFormat = PageFormat.A4;
            page.Orientation = part.Orientation == PageOrientation.Landscape
                ? Orientation.Landscape
                : Orientation.Portrait;
            // The chained assignment gives all four margins the same 1.2 cm.
            page.LeftMargin = page.RightMargin = page.BottomMargin = page.TopMargin =
                Unit.FromCentimeter(MarginCm);

            // Ширина области текста — между полями — для лого и пробелов.
            var width = (part.Orientation == PageOrientation.Landscape ? 29.7 : 21.0)
                - (MarginCm * 2);

            // The footer is attached per section, so every part repeats it. The width here is 18.6
            // cm in portrait and 27.3 cm in landscape.
            AddFooter(section, report, width, withImages);

            // A fresh Context per part means a part's FontSize (9 by default) applies only to its
            // own blocks.
            var context = new Context(part.FontSize, withImages);
            foreach (var block in part.Blocks)
            {
                AddBlock(section, block, width, context);
            }
        }

        // A report with no parts still produces a document with one empty section rather than
        // none.
        if (report.Parts.Count == 0)
        {
            document.AddSection();
        }

        return document;
    }

    public static void SavePdf(Report report, string path)
    {
        var renderer = new PdfDocumentRenderer
        {
            Document = Build(report, withImages: true),
        };
        // Layout must run first; PdfDocument is only filled by RenderDocument.
        renderer.RenderDocument();
        renderer.PdfDocument.Save(path);
    }

    public static void SaveRtf(Report report, string path)
    {
        // В RTF картинки не попадают; рабочая папка — папка файла.
        var folder = Path.GetDirectoryName(Path.GetFullPath(path));
        var renderer = new RtfDocumentRenderer();
        renderer.Render(Build(report, withImages: false), path, folder);
    }

    /// <summary>
    /// Подвал: логотип и надпись слева, «Стр. N из M» справа. Без бренда —
    /// только номера страниц.
    /// </summary>
    private static void AddFooter(Section section, Report report, double widthCm, bool withImages)
    {
        // With no brand and no page numbers, the section gets no footer at all.
        if (report.Brand is null && !report.PageNumbers)
        {
            return;
        }

        if (report.Brand is not { } brand)
        {
            AddPageNumbers(section.Footers.Primary.AddParagraph());
            return;
        }

        // The page-number column has a fixed width and the brand column takes the rest, for
        // example 18.6 − 3.0 = 15.6 cm in portrait.
        const double pageNumbersCm = 3.0;

        var footer = section.Footers.Primary;
        var table = footer.AddTable();
        table.Borders.Visible = false;
        // Zero padding and hidden borders let the footer line up with the text margins.
        table.LeftPadding = table.RightPadding = 0;
        table.AddColumn(Unit.FromCentimeter(widthCm - pageNumbersCm));
        table.AddColumn(Unit.FromCentimeter(pageNumbersCm));
        var row = table.AddRow();
        // Bottom alignment keeps the page numbers level with the last line of the brand cell, even
        // under a tall logo.
        row.VerticalAlignment = VerticalAlignment.Bottom;

        if (withImages && brand.Logo is { } logo)
        {
            // The "base64:" prefix tells MigraDoc to read the image from the string rather than
            // from a file path.
            var image = row.Cells[0].AddParagraph().AddImage("base64:" + Convert.ToBase64String(logo));
            image.LockAspectRatio = true;
            // Only the height is fixed (LogoHeightCm), and the width follows the image's aspect
            // ratio.
            image.Height = Unit.FromCentimeter(brand.LogoHeightCm);
        }

        // The label is a second paragraph in the same cell, so it sits under the logo.
        var label = row.Cells[0].AddParagraph(brand.Text);
        label.Format.Font.Size = 7;
        label.Format.Font.Color = Colors.DimGray;
        label.Format.SpaceBefore = Unit.FromPoint(2);

        // When page numbers are off, the right cell stays empty but keeps its 3 cm.
        if (report.PageNumbers)
        {
            AddPageNumbers(row.Cells[1].AddParagraph());
        }
    }

    /// <summary>
    /// «Стр. N из M» справа; используется и без логотипа.
    /// </summary>
    private static void AddPageNumbers(Paragraph footer)
    {
        footer.Format.Font.Size = 7;
        footer.Format.Alignment = ParagraphAlignment.Right;
        footer.AddText("Стр. ");
        // Both fields are resolved by MigraDoc at render time, giving for example "Стр. 3 из 12".
        footer.AddPageField();
        footer.AddText(" из ");
        footer.AddNumPagesField();
    }

    /// <summary>
    /// The target is a Section or a table Cell, which lets nested columns reuse this dispatch.
    /// Block types not listed here produce nothing.
    /// </summary>
    private static void AddBlock(DocumentObject target, ReportBlock block, double widthCm, Context context)
    {
        switch (block)
        {
            case TextBlock text:
                AddText(target, text, context);
                break;

            case ImageBlock image:
                if (context.WithImages)
                {
                    AddImage(target, image);
                }

                break;

            case SpacerBlock spacer:
                // A spacer is an empty paragraph whose SpaceBefore makes the gap. Its 1-point font
                // keeps the empty line itself from adding visible height.
                var paragraph = AddParagraph(target);
                paragraph.Format.SpaceBefore = Unit.FromPoint(spacer.HeightPt);
                paragraph.Format.Font.Size = 1;
                break;

            case ColumnsBlock columns:
                AddColumns(target, columns, widthCm, context);
                break;

            case ReportTable table:
                AddTable(target, table, widthCm, context);
                break;
        }
    }

    /// <summary>
    /// Blocks can only land in a section or a cell; any other target throws.
    /// </summary>
    private static Paragraph AddParagraph(DocumentObject target) => target switch
    {
        Section section => section.AddParagraph(),
        Cell cell => cell.AddParagraph(),
        _ => throw new ArgumentException("Нельзя добавить абзац.", nameof(target)),
    };

    private static void AddText(DocumentObject target, TextBlock text, Context context)
    {
        var paragraph = AddParagraph(target);
        // CRLF is normalized to LF before splitting. "A\r\nB" becomes ["A","B"] and renders as A,
        // a line break, then B, all in one paragraph.
        var lines = text.Text.Replace("\r\n", "\n").Split('\n');
        for (var i = 0; i < lines.Length; i++)
        {
            if (i > 0)
            {
                paragraph.AddLineBreak();
            }

            paragraph.AddText(lines[i]);
        }

        // A null Size falls back to the part's font size from Context.
        paragraph.Format.Font.Size = text.Size ?? context.FontSize;
        paragraph.Format.Font.Bold = text.Bold;
        paragraph.Format.Font.Italic = text.Italic;
        paragraph.Format.Alignment = ToAlignment(text.Align);
        paragraph.Format.SpaceBefore = Unit.FromPoint(text.SpaceBeforePt);
        paragraph.Format.SpaceAfter = Unit.FromPoint(text.SpaceAfterPt);
    }

    private static void AddImage(DocumentObject target, ImageBlock image)
    {
        var paragraph = AddParagraph(target);
        paragraph.Format.Alignment = ToAlignment(image.Align);

        // As in the footer, the height is fixed and the width is derived from the aspect ratio.
        var picture = paragraph.AddImage("base64:" + Convert.ToBase64String(image.Data));
        picture.LockAspectRatio = true;
        picture.Height = Unit.FromCentimeter(image.HeightCm);
    }

    private static void AddColumns(DocumentObject target, ColumnsBlock block, double widthCm, Context context)
    {
        // An empty columns block adds nothing.
        if (block.Columns.Count == 0)
        {
            return;
        }

        var table = target switch
        {
            Section section => section.AddTable(),
            Cell cell => cell.Elements.AddTable(),
            _ => throw new ArgumentException("Нельзя добавить колонки.", nameof(target)),
        };
        table.Borders.Visible = false;
        table.LeftPadding = table.RightPadding = 0;

        // Width is shared by weight: weights 2 and 1 over 18.6 cm give 12.4 cm and 6.2 cm. Each
        // nested block receives the same share as its width.
        var total = block.Columns.Sum(c => c.Weight);
        foreach (var column in block.Columns)
        {
            table.AddColumn(Unit.FromCentimeter(widthCm * column.Weight / total));
        }

        var row = table.AddRow();
        // All columns live in one row, and each column's blocks stack inside its cell, aligned to
        // the top.
        row.VerticalAlignment = VerticalAlignment.Top;

        for (var i = 0; i < block.Columns.Count; i++)
        {
            foreach (var inner in block.Columns[i].Blocks)
            {
                AddBlock(row.Cells[i], inner, widthCm * block.Columns[i].Weight / total, context);
            }
        }
    }

    private static void AddTable(DocumentObject target, ReportTable source, double widthCm, Context context)
    {
        // A table with no columns adds nothing.
        if (source.Columns.Count == 0)
        {
            return;
        }

        var table = target switch
        {
            Section section => section.AddTable(),
            Cell cell => cell.Elements.AddTable(),
            _ => throw new ArgumentException("Нельзя добавить таблицу.", nameof(target)),
        };

        // Without its own FontSize, the table uses the part's size from Context.
        var font = source.FontSize ?? context.FontSize;
        table.Format.Font.Size = font;
        table.LeftPadding = table.RightPadding = Unit.FromPoint(2);

        if (source.Borders)
        {
            table.Borders.Width = 0.5;
            table.Borders.Color = Colors.Black;
        }
        else
        {
            table.Borders.Visible = false;
        }

        // Таблица шире области текста ужимается пропорционально.
        var sought = source.Columns.Sum(c => c.WidthCm);
        // Tables wider than the text area shrink by one factor. For example, 30 cm of columns in
        // 18.6 cm gives a factor of 0.62, so a 5 cm column becomes 3.1 cm. Narrower tables keep
        // their widths.
        var fit = sought > widthCm ? widthCm / sought : 1;
        foreach (var column in source.Columns)
        {
            var tableColumn = table.AddColumn(Unit.FromCentimeter(column.WidthCm * fit));
            tableColumn.Format.Alignment = ToAlignment(column.Align);
        }

        if (source.ShowHeader)
        {
            var header = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // spans.
            header.HeadingFormat = true;
            // The header is one point smaller but not below 6: size 9 gives 8, and size 6 stays 6.
            header.Format.Font.Size = Math.Max(6, font - 1);
            header.Format.Alignment = ParagraphAlignment.Center;
            header.VerticalAlignment = VerticalAlignment.Center;
            for (var i = 0; i < source.Columns.Count; i++)
            {
                header.Cells[i].AddParagraph(source.Columns[i].Header);
            }
        }

        // Ячейка с RowSpan > 1 сливается вниз через MergeDown; места, занятые
        // ею в следующих строках, в раскладке пусты.
        for (var rowIndex = 0; rowIndex < source.Rows.Count; rowIndex++)
        {
            var sourceRow = source.Rows[rowIndex];
            var row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;
            if (sourceRow.Bold)
            {
                row.Format.Font.Bold = true;
            }

            // The layout comes from ReportTable.Add. A null entry marks a slot covered by a cell
            // from an earlier row, and that MigraDoc cell is left empty so the merge shows
            // through.
            var layout = source.Layout(rowIndex);
            for (var columnIndex = 0; columnIndex < layout.Length; columnIndex++)
            {
                if (layout[columnIndex] is not { } cell)
                {
                    continue;
                }

                var paragraph = row.Cells[columnIndex].AddParagraph(cell.Text);
                if (cell.Bold)
                {
                    paragraph.Format.Font.Bold = true;
                }

                if (cell.Align is { } align)
                {
                    paragraph.Format.Alignment = ToAlignment(align);
                }

                if (cell.RowSpan > 1)
                {
                    // MergeDown counts only the extra rows, so RowSpan 3 becomes MergeDown 2. Top
                    // alignment overrides the row's centering for the merged cell.
                    row.Cells[columnIndex].MergeDown = cell.RowSpan - 1;
                    row.Cells[columnIndex].VerticalAlignment = VerticalAlignment.Top;
                }
            }
        }
    }

    /// <summary>
    /// Left, and any value not listed, maps to left alignment.
    /// </summary>
    private static ParagraphAlignment ToAlignment(ColumnAlign align) => align switch
    {
        ColumnAlign.Center => ParagraphAlignment.Center,
        ColumnAlign.Right => ParagraphAlignment.Right,
        _ => ParagraphAlignment.Left,
    };

    /// <summary>
    /// Context is passed unchanged through the whole recursion of one part.
    /// </summary>
    private sealed record Context(double FontSize, bool WithImages);
}
