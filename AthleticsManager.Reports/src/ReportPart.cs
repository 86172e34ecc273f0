using System;
using System.Collections.Generic;
using System.Linq;

namespace AthleticsManager.Reports;

/// <summary>
/// Часть отчёта: своя ориентация страницы, кегль и поток блоков.
/// </summary>
public sealed class ReportPart
{
    public string Title { get; set; } = "";

    public double FontSize { get; set; } = 9;

    public PageOrientation Orientation { get; set; }

    public List<ReportBlock> Blocks { get; } = [];

    public ReportPart Add(ReportBlock block)
    {
        Blocks.Add(block);
        return this;
    }

    /// <summary>
    /// The default left alignment and 2 pt space after come from TextBlock itself.
    /// </summary>
    public ReportPart Text(string text, double? size = null, bool bold = false,
        ColumnAlign align = ColumnAlign.Left, bool italic = false) =>
        Add(new TextBlock(text) { Size = size, Bold = bold, Align = align, Italic = italic });
}

/// <summary>
/// Один блок отчёта: текст, картинка, отступ, таблица или набор колонок.
/// Рисует <see cref="MigraDocRenderer"/>.
/// </summary>
public abstract class ReportBlock
{
}

/// <summary>
/// Текстовый блок, от заголовка до строки таблицы. Переносы «\n» сохраняются.
/// </summary>
public sealed class TextBlock(string text) : ReportBlock
{
    public string Text { get; } = text;

    /// <summary>Кегль; null — общий кегль части.</summary>
    public double? Size { get; set; }

    public bool Bold { get; set; }

    public bool Italic { get; set; }

    public ColumnAlign Align { get; set; }

    /// <summary>Отступ сверху, pt.</summary>
    public double SpaceBeforePt { get; set; }

    /// <summary>Отступ снизу, pt.</summary>
    public double SpaceAfterPt { get; set; } = 2;
}

/// <summary>
/// Картинка; высота в сантиметрах, пропорции сохраняются.
/// </summary>
public sealed class ImageBlock(byte[] data) : ReportBlock
{
    public byte[] Data { get; } = data;

    public double HeightCm { get; set; } = 1.8;

    public ColumnAlign Align { get; set; }
}

public sealed class ColumnsBlock : ReportBlock
{
    public List<LayoutColumn> Columns { get; } = [];

    public ColumnsBlock Column(double weight, params ReportBlock[] blocks)
    {
        var column = new LayoutColumn { Weight = weight };
        column.Blocks.AddRange(blocks);
        Columns.Add(column);
        return this;
    }
}

/// <summary>
/// Столбец <see cref="ColumnsBlock"/>: вес — его доля ширины, внутри столбца —
/// свой поток блоков.
/// </summary>
public sealed class LayoutColumn
{
    /// <summary>
    /// Weights are relative; only their ratio to the sum of all columns in the block matters.
    /// </summary>
    public double Weight { get; set; } = 1;

    public List<ReportBlock> Blocks { get; } = [];
}

/// <summary>Вертикальный отступ, pt.</summary>
public sealed class SpacerBlock(double heightPt) : ReportBlock
{
    public double HeightPt { get; } = heightPt;
}

public sealed class ReportColumn(string header, double widthCm, ColumnAlign align = ColumnAlign.Left)
{
    public string Header { get; } = header;

    public double WidthCm { get; } = widthCm;

    public ColumnAlign Align { get; } = align;
}

public sealed class ReportCell(string text)
{
    public string Text { get; } = text;

    /// <summary>
    /// Values of 1 or less occupy just this row.
    /// </summary>
    public int RowSpan { get; set; } = 1;

    public bool Bold { get; set; }

    public ColumnAlign? Align { get; set; }

    public static implicit operator ReportCell(string text) => new(text);
}

public sealed class ReportRow(IEnumerable<ReportCell> cells)
{
    public IReadOnlyList<ReportCell> Cells { get; } = cells.ToList();

    public bool Bold { get; set; }
}

/// <summary>
/// Таблица с необязательными рамками и строкой заголовка. Ячейка может
/// занимать несколько строк (<see cref="ReportCell.RowSpan"/>).
/// </summary>
public sealed class ReportTable : ReportBlock
{
    /// <summary>Раскладка каждой строки по колонкам.</summary>
    private readonly List<ReportCell[]> _layouts = [];

    /// <summary>
    /// Counts, per column, how many more following rows an earlier spanning cell still covers.
    /// </summary>
    private int[] _covered = [];

    /// <summary>Кегль; null — кегль части.</summary>
    public double? FontSize { get; set; }

    public List<ReportColumn> Columns { get; } = [];

    public List<ReportRow> Rows { get; } = [];

    public bool Borders { get; set; } = true;

    public bool ShowHeader { get; set; } = true;

    public ReportTable Column(string header, double widthCm, ColumnAlign align = ColumnAlign.Left)
    {
        Columns.Add(new ReportColumn(header, widthCm, align));
        return this;
    }

    public ReportTable Row(params string[] cells) =>
        Add(new ReportRow(cells.Select(c => new ReportCell(c))));

    public ReportTable Add(ReportRow row)
    {
        // The counters are reset when the column count changes, so columns must be fixed before
        // rows are added or pending spans are lost.
        if (_covered.Length != Columns.Count)
        {
            _covered = new int[Columns.Count];
        }

        var layout = new ReportCell[Columns.Count];
        // A row must supply exactly one cell per column not covered from above, otherwise it
        // throws and nothing is recorded.
        var free = _covered.Count(c => c == 0);
        if (row.Cells.Count != free)
        {
            throw new ArgumentException(
                $"В строке {row.Cells.Count} ячеек, а свободных колонок {free} (всего {Columns.Count}).");
        }

        var cell = 0;
        for (var i = 0; i < Columns.Count; i++)
        {
            if (_covered[i] > 0)
            {
                // A covered column uses up one row of its span and takes no cell from this row.
                _covered[i]--;
                continue;
            }

            var current = row.Cells[cell++];
            layout[i] = current;
            // RowSpan 3 marks this column as covered for the next two rows.
            _covered[i] = Math.Max(0, current.RowSpan - 1);
        }

        Rows.Add(row);
        _layouts.Add(layout);
        return this;
    }

    /// <summary>
    /// Ячейки строки по колонкам; места, занятые ячейками из строк выше, — null.
    /// </summary>
    public ReportCell[] Layout(int rowIndex) => _layouts[rowIndex];
}
