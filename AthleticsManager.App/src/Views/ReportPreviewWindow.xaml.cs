/*
 * Window that shows a report page by page in a document viewer, with a title built from a
 * localized format string.
 */
using System.Windows;
using AthleticsManager.App.Resources;
using AthleticsManager.Reports;

namespace AthleticsManager.App.Views;

/// <summary>Окно предпросмотра отчёта: постраничный просмотр.</summary>
public partial class ReportPreviewWindow : Window
{
    public ReportPreviewWindow(Report report)
    {
        InitializeComponent();
        Title = string.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.ReportPreview_Title, report.Title);
        // The document is rendered once, at construction.
        Viewer.Document = WpfPageRenderer.Render(report);
    }
}
