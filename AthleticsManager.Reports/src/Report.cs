using System;
using System.Collections.Generic;
using System.Linq;

namespace AthleticsManager.Reports;

/// <summary>
/// Логотип <see cref="ReportBrand.Logo"/> и надпись <see cref="ReportBrand.Text"/>
/// в подвале каждой страницы.
/// </summary>
public sealed class ReportBrand(byte[] logo, string text)
{
    public byte[] Logo { get; } = logo;

    public string Text { get; } = text;

    /// <summary>Высота логотипа, см.</summary>
    public double LogoHeightCm { get; set; } = 0.75;
}

/// <summary>
/// Один отчёт целиком: заголовок, подвал и набор частей; у каждой части своя
/// ориентация страницы.
/// </summary>
public sealed class Report
{
    public string Title { get; set; } = "";

    /// <summary>Если указана — на каждой странице подвал с логотипом.</summary>
    public ReportBrand? Brand { get; set; }

    /// <summary>Показывать «Стр. X из Y» в подвале.</summary>
    public bool PageNumbers { get; set; } = true;

    public List<ReportPart> Parts { get; } = [];

    public DateTime PrintedAt { get; set; } = DateTime.Now;

    public ReportPart AddPart(string title = "", PageOrientation orientation = PageOrientation.Portrait)
    {
        var part = new ReportPart { Title = title, Orientation = orientation };
        Parts.Add(part);
        return part;
    }

    /// <summary>Все таблицы отчёта, включая вложенные в колонки.</summary>
    public IEnumerable<ReportTable> Tables =>
        Parts.SelectMany(p => Flatten(p.Blocks)).OfType<ReportTable>();

    /// <summary>
    /// Walks depth first, yielding each ColumnsBlock before its inner blocks, so tables nested at
    /// any depth in columns are reached.
    /// </summary>
    internal static IEnumerable<ReportBlock> Flatten(IEnumerable<ReportBlock> blocks)
    {
        foreach (var block in blocks)
        {
            yield return block;
            if (block is ColumnsBlock columns)
            {
                foreach (var inner in Flatten(columns.Columns.SelectMany(c => c.Blocks)))
                {
                    yield return inner;
                }
            }
        }
    }
}
