/*
 * Debounces the live report preview. PreviewChanged events from the view model, DataContext swaps
 * and the control becoming visible all restart a single-shot 350 ms timer, and only the timer's
 * tick rebuilds and renders the report. Nothing is scheduled while the control is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Reports;
using Serilog;

namespace AthleticsManager.App.Views;

/// <summary>
/// Протоколы: список отчётов и их настроек, под ним — живой предпросмотр. Перестроение
/// с паузой (350 мс) — печать отвечает мгновенно, не ждёт завершения редактирования.
/// </summary>
public partial class ProtocolsView : UserControl
{
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(350) };
    private ProtocolsViewModel? _vm;

    public ProtocolsView()
    {
        InitializeComponent();
        // Stopping first makes the timer one-shot, so each burst of changes produces one render.
        _timer.Tick += (_, _) =>
        {
            _timer.Stop();
            RenderPreview();
        };
        DataContextChanged += (_, _) =>
        {
            // Unsubscribing from the old view model stops a replaced DataContext from triggering
            // renders.
            if (_vm is not null) _vm.PreviewChanged -= OnPreviewChanged;
            _vm = DataContext as ProtocolsViewModel;
            if (_vm is not null) _vm.PreviewChanged += OnPreviewChanged;
            // Schedules a preview for the newly attached view model.
            OnPreviewChanged(this, EventArgs.Empty);
        };
        IsVisibleChanged += (_, _) => { if (IsVisible) OnPreviewChanged(this, EventArgs.Empty); };
    }

    private void OnPreviewChanged(object? sender, EventArgs e)
    {
        // Restarting on every call moves the render to 350 ms after the latest change.
        _timer.Stop();
        if (IsVisible) _timer.Start();
    }

    /// <summary>Собрать и показать протокол в предпросмотре.</summary>
    public void RenderPreview()
    {
        if (_vm is null)
        {
            return;
        }

        try
        {
            Report report = _vm!.BuildReport();
            bool empty = report.Parts.Count == 0;
            PreviewHint.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
            // Only the first non-empty document is fitted to width, so later rebuilds leave the
            // current zoom alone.
            bool first = Viewer.Document is null;
            Viewer.Document = empty ? null : WpfPageRenderer.Render(report);
            if (first && !empty)
            {
                Viewer.FitToWidth();
            }
        }
        catch (Exception ex) when (ex is InvalidOperationException or ArgumentException)
        {
            Log.Error(ex, "Предпросмотр протокола");
            Viewer.Document = null;
        }
    }
}
