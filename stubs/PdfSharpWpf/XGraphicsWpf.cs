// STAND-IN, not a renderer: PDFsharp's WPF build, which draws into a WPF DrawingContext, is not
// served. This gives XGraphics.FromDrawingContext so that Reports' WpfPageRenderer compiles and
// lays its pages out: the drawing goes to a throwaway PDF page of the same size, and the WPF page
// (preview and print) stays blank. PDF, RTF, XLSX and HTML export are not affected.
using System.Windows.Media;
using PdfSharp.Events;
using PdfSharp.Pdf;

namespace PdfSharp.Drawing;

public static class XGraphicsWpf
{
    extension(XGraphics)
    {
        public static XGraphics FromDrawingContext(DrawingContext context, XSize size, XGraphicsUnit unit, RenderEvents events)
        {
            var page = new PdfDocument().AddPage();
            page.Width = XUnit.FromPoint(size.Width);
            page.Height = XUnit.FromPoint(size.Height);
            return XGraphics.FromPdfPage(page, unit);
        }
    }
}
