/*
 * Builds one two-part report and saves it through the PDF, RTF, XLSX and HTML renderers. Each test
 * then reads the saved file back. The first part is a portrait table whose first cell spans two
 * rows; the second is a landscape part with two columns of judge tables. Each test checks the
 * layout features its format should keep and that every expected word survives.
 */
using System.Text;
using System.Text.RegularExpressions;
using AthleticsManager.Reports;
using ClosedXML.Excel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace AthleticsManager.Tests.Reports;

public class ReportExportTests
{
    // 1×1 PNG
    private static readonly byte[] Logo = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    /// <summary>
    /// Every entry occurs somewhere in the report, including the brand text, which is checked
    /// through "Атлетика".
    /// </summary>
    private static readonly string[] Words = ["Бег 100 м", "Иванов", "Петров", "10,52", "Главный судья", "Секретарь", "Атлетика"];

    /// <summary>
    /// One temporary directory per run; each format writes to its own extension, so the files do
    /// not overwrite each other.
    /// </summary>
    private static readonly string Dir = Directory.CreateTempSubdirectory().FullName;

    private static string Save(Action<Report, string> save, string ext)
    {
        var report = new Report { Title = "Протокол", Brand = new ReportBrand(Logo, "Атлетика 1.0") };
        // Column widths 1.5, 6 and 3; only the result column is right-aligned.
        var table = new ReportTable().Column("Место", 1.5).Column("Участник", 6).Column("Результат", 3, ColumnAlign.Right);
        // The place cell spans into the next row, so the second row gives only the participant and
        // the result.
        table.Add(new ReportRow([new ReportCell("1") { RowSpan = 2 }, "Иванов", "10,52"])).Row("Петров", "10,52");
        report.AddPart("Забег 1").Text("Бег 100 м", bold: true).Add(table);
        // The second part is landscape, and its two column groups are weighted 2 to 1.
        report.AddPart("Итоги", PageOrientation.Landscape)
            .Add(new ColumnsBlock().Column(2, new TextBlock("Главный судья"), Judge("Сидоров", "ВК", "Москва"))
                .Column(1, new TextBlock("Секретарь"), Judge("Кузнецов", "1К", "Тула")));
        var path = Path.Combine(Dir, "report." + ext);
        save(report, path);
        return path;
    }

    private static ReportTable Judge(params string[] cells) =>
        new ReportTable().Column("Судья", 3).Column("Категория", 1).Column("Город", 2).Row(cells);

    private static void AssertWords(string text)
    {
        foreach (var word in Words) Assert.Contains(word, text);
    }

    [Fact]
    public void Pdf_HasPortraitAndLandscapePagesWithTheText()
    {
        // This setting is process-wide and must be in place before rendering, so PdfSharp has a
        // font to fall back to.
        PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        using var pdf = PdfReader.Open(Save(MigraDocRenderer.SavePdf, "pdf"), PdfDocumentOpenMode.Import);

        Assert.Equal("Протокол", pdf.Info.Title);
        // There is one page per part: the first is portrait and the second landscape.
        Assert.Equal(2, pdf.PageCount);
        Assert.True(pdf.Pages[0].Width < pdf.Pages[0].Height);
        Assert.True(pdf.Pages[1].Width > pdf.Pages[1].Height);
        AssertWords(string.Join(" ", pdf.Pages.Cast<PdfPage>().Select(PageText)));
    }

    // Glyphs are written as hex glyph ids; each font's ToUnicode map turns them back into text.
    internal static string PageText(PdfPage page)
    {
        // Font keys keep their leading slash, which is dropped so they match the names in Tf
        // operators.
        var fonts = page.Resources.Elements.GetDictionary("/Font")!;
        // Only the first and third hex groups of each <a><b><c> entry are used. Fonts without a
        // ToUnicode map get an empty map.
        var maps = fonts.Elements.Keys.ToDictionary(k => k[1..], k =>
            fonts.Elements.GetDictionary(k)!.Elements.GetDictionary("/ToUnicode") is { } cmap
                ? Regex.Matches(Encoding.ASCII.GetString(cmap.Stream.UnfilteredValue), "<(\\w{4})><\\w{4}><(\\w{4})>")
                    .ToDictionary(m => m.Groups[1].Value, m => (char)Convert.ToInt32(m.Groups[2].Value, 16))
                : []);
        // Content streams may be held as references, which are resolved before their decoded bytes
        // are joined.
        var content = string.Concat(page.Contents.Elements.Select(e => Encoding.ASCII.GetString(
            ((PdfDictionary)(e is PdfSharp.Pdf.Advanced.PdfReference r ? r.Value : e)).Stream.UnfilteredValue)));
        var font = "";
        var text = new StringBuilder();
        // A Tf operator switches the current font. A hex Tj string is split into 4-digit glyph
        // ids, each looked up in that font's map. A literal Tj string is taken as written.
        foreach (Match m in Regex.Matches(content, @"/(\w+) [\d.]+ Tf|<(\w+)> Tj|\((.*?)\) Tj"))
        {
            if (m.Groups[1].Success) font = m.Groups[1].Value;
            else text.Append(' ').Append(m.Groups[3].Success ? m.Groups[3].Value
                : string.Concat(m.Groups[2].Value.Chunk(4).Select(g => maps[font][new string(g)])));
        }
        return text.ToString();
    }

    [Fact]
    public void Rtf_HoldsTheTextAndMergedCell()
    {
        var rtf = File.ReadAllText(Save(MigraDocRenderer.SaveRtf, "rtf"));

        // \clvmgf begins a vertically merged cell range, and \lndscpsxn marks a landscape section.
        Assert.Contains("\\clvmgf", rtf);
        Assert.Contains("\\lndscpsxn", rtf);
        AssertWords(Regex.Replace(rtf, @"\\u(\d+)\?", m => ((char)int.Parse(m.Groups[1].Value)).ToString()));
    }

    [Fact]
    public void Xlsx_HasASheetPerPartWithTheText()
    {
        using var book = new XLWorkbook(Save(XlsxRenderer.Save, "xlsx"));

        // Each sheet is named after its part.
        Assert.Equal(["Забег 1", "Итоги"], book.Worksheets.Select(s => s.Name));
        // The spanned place cell becomes a merge across rows 3 and 4.
        Assert.Contains(book.Worksheet(1).MergedRanges, r => r.RangeAddress.ToString() == "A3:A4");
        // Each column group is as wide as its table, so the second table starts past the first.
        Assert.Equal(["Сидоров", "ВК", "Москва", "Кузнецов", "1К", "Тула"], book.Worksheet(2).Row(3).CellsUsed().Select(c => c.GetString()));
        AssertWords(string.Join(" ", book.Worksheets.SelectMany(s => s.CellsUsed()).Select(c => c.GetString())));
    }

    [Fact]
    public void Html_HoldsTheTextRowSpanAndFooter()
    {
        var html = File.ReadAllText(Save(HtmlRenderer.Save, "html"));

        Assert.Contains("<td rowspan=\"2\">1</td>", html);
        // The count of two equals the number of parts.
        Assert.Equal(2, Regex.Matches(html, "<footer").Count);
        AssertWords(html);
    }
}
