/*
 * Wraps WPF file pickers, printing, the clipboard, Explorer and message boxes behind
 * IDialogService, and parents modal dialogs to the application's main window through Owner. When
 * dev.Offscreen is set, OpenFolder, ShowError and Confirm only log, and Confirm answers yes so
 * checks run with no user. The file pickers, printing and clipboard do not consult that flag.
 * Report previews are handed to the injected WindowPresenter instead of being shown directly.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Views;
using AthleticsManager.Reports;
using Microsoft.Win32;
using Serilog;

namespace AthleticsManager.App.Services;

/// <summary>
/// Диалоги и отчёты через WPF. Владельцем окна выбора файла считается главное окно —
/// так диалог встаёт поверх приложения, а не где-то за ним.
/// </summary>
public sealed class DialogService(WindowPresenter presenter, DevOptions dev) : IDialogService
{
    public string? OpenFile(string filter)
    {
        var dialog = new OpenFileDialog { Filter = filter };
        // ShowDialog returns bool?, and only an explicit true counts as a choice, so Cancel or
        // closing the dialog both give null.
        return dialog.ShowDialog(Owner()) == true ? dialog.FileName : null;
    }

    public string? SaveFile(string filter, string defaultName)
    {
        // OverwritePrompt makes the dialog ask before an existing file is chosen, so the caller
        // receives a path the user already agreed to replace.
        var dialog = new SaveFileDialog { Filter = filter, FileName = defaultName, OverwritePrompt = true };
        return dialog.ShowDialog(Owner()) == true ? dialog.FileName : null;
    }

    public void ShowReportPreview(Report report)
        => presenter.Show(new ReportPreviewWindow(report) { Owner = Owner() });

    public void Print(Report report)
    {
        var dialog = new System.Windows.Controls.PrintDialog();
        // The report is rendered only after a printer is confirmed, so cancelling costs no layout
        // work.
        if (dialog.ShowDialog() != true) return;

        var fixedDocument = WpfPageRenderer.Render(report);
        // report.Title becomes the print job's description in the spooler queue.
        dialog.PrintDocument(fixedDocument.DocumentPaginator, report.Title);
    }

    public void CopyText(string text)
    {
        try
        {
            System.Windows.Clipboard.SetText(text);
        }
        catch (System.Runtime.InteropServices.COMException ex)
        {
            // Буфер обмена может держать чужое окно — повтор не поможет.
            Log.Warning(ex, "Буфер обмена");
        }
    }

    public void OpenFolder(string path)
    {
        if (dev.Offscreen)
        {
            Log.Information("Открыть папку (пропущено в режиме проверки): {Path}", path);
            return;
        }

        try
        {
            // Quoting the path keeps a folder name with spaces as a single Explorer argument; a
            // failure to start Explorer is only logged.
            System.Diagnostics.Process.Start("explorer.exe", $"\"{path}\"");
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            Log.Warning(ex, "Открытие папки {Path}", path);
        }
    }

    public void ShowError(string message)
    {
        if (dev.Offscreen)
        {
            Log.Warning("Сообщение об ошибке: {Message}", message);
            return;
        }

        System.Windows.MessageBox.Show(Owner(), message, Strings.AppTitle,
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
    }

    public bool Confirm(string message)
    {
        if (dev.Offscreen)
        {
            Log.Information("Вопрос (ответ «да» в режиме проверки): {Message}", message);
            return true;
        }

        return System.Windows.MessageBox.Show(Owner(), message, Strings.AppTitle,
            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
            == System.Windows.MessageBoxResult.Yes;
    }

    /// <summary>
    /// Null when no WPF application is running.
    /// </summary>
    private static System.Windows.Window? Owner() => System.Windows.Application.Current?.MainWindow;
}
