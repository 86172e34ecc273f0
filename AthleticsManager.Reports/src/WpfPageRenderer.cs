using MigraDoc.Rendering;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace AthleticsManager.Reports;

/// <summary>
/// Рендерит <see cref="Report"/> страницу за страницей: MigraDoc рисует каждую
/// в свой <see cref="DrawingVisual"/>, а <see cref="DrawingImage"/> даёт картинку
/// для просмотра в WPF без перехода к PDF.
/// </summary>
/// <remarks>
/// MigraDoc использует точки как 1/72 дюйма, а WPF — как 1/96: разница ровно
/// 4 к 3 и есть <see cref="WpfUnitsPerPoint"/>.
/// </remarks>
public static class WpfPageRenderer
{
    private const double WpfUnitsPerPoint = 96.0 / 72;

    public static FixedDocument Render(Report report)
    {
        // Preview is built with images, like PDF.
        var document = MigraDocRenderer.Build(report);
        var events = new RenderEvents();
        var renderer = new DocumentRenderer(document);
        // Formatting must finish before page count and page info can be read.
        renderer.PrepareDocument(events);
        var formatted = renderer.FormattedDocument
            ?? throw new InvalidOperationException("MigraDoc не подготовил документ.");

        var wpf = new FixedDocument();
        for (var page = 1; page <= formatted.PageCount; page++)
        {
            var info = formatted.GetPageInfo(page);
            // Размер страницы в точках; у альбомной страницы ширина больше высоты.
            var width = info.Width.Point;
            var height = info.Height.Point;
            // Page info can report landscape with portrait-sized width and height; they are
            // swapped so the drawing surface is wider than tall.
            if (info.Orientation == PdfSharp.PageOrientation.Landscape && width < height)
            {
                (width, height) = (height, width);
            }

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // A white background is painted first, since the page drawing alone would leave
                // gaps transparent.
                context.DrawRectangle(Brushes.White, null,
                    new Rect(0, 0, width * WpfUnitsPerPoint, height * WpfUnitsPerPoint));
                // PDFsharp draws in points, and the WPF surface is scaled by 4/3: 595 pt A4 width
                // becomes about 793 WPF units.
                using (var gfx = XGraphics.FromDrawingContext(context, new XSize(width, height),
                    XGraphicsUnit.Point, events))
                {
                    renderer.RenderPage(gfx, page);
                }
            }

            var drawing = new DrawingImage(visual.Drawing);
            // Freezing makes the drawing immutable so it can be shared across threads and rendered
            // without change tracking.
            drawing.Freeze();

            var fixedPage = new FixedPage
            {
                Width = width * WpfUnitsPerPoint,
                Height = height * WpfUnitsPerPoint,
                Background = Brushes.White,
            };
            fixedPage.Children.Add(new Image
            {
                Source = drawing,
                Width = fixedPage.Width,
                Height = fixedPage.Height,
                Stretch = Stretch.Fill,
            });

            var content = new PageContent();
            ((IAddChild)content).AddChild(fixedPage);
            wpf.Pages.Add(content);
        }

        return wpf;
    }
}
