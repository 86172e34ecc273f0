namespace AthleticsManager.App.Infrastructure;

using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using AthleticsManager.App.Services;

using Serilog;

/// <summary>
/// Точка показа для проверочных окон без человека. Три режима, все опциональны,
/// и при их отсутствии окно появляется как обычно:
/// - снимок: рисует содержимое в png после рендеринга;
/// - автозакрытие: окно гасит только себя, весь процесс сносило бы до снимка;
/// - за экраном: не мигает и не отнимает фокус у UI-теста.
/// </summary>
public sealed class WindowPresenter
{
    private readonly DevOptions _dev;

    public WindowPresenter(DevOptions dev) => _dev = dev;

    /// <summary>
    /// Each option only adds to a normal Show, so with no options set the window behaves as usual.
    /// </summary>
    public void Show(Window window)
    {
        if (_dev.Offscreen)
        {
            // This must run before Show, because the position and extended styles have to be in
            // place before the window first appears.
            MakeOffscreen(window);
        }

        var directory = _dev.SnapshotDirectory;
        if (directory is not null)
        {
            // ContentRendered fires after the first frame, so the snapshot timer starts only once
            // there is something to draw.
            window.ContentRendered += (_, _) =>
            {
                // Снимок делается с задержкой после ContentRendered, чтобы выкладка
                // успела завершиться, иначе получится снимок пустого окна.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_dev.SnapshotDelayMs) };
                timer.Tick += (_, _) =>
                {
                    timer.Stop();
                    if (!window.IsVisible)
                    {
                        return; // окно уже закрыли, Render упал бы на пустом содержимом
                    }

                    // The file name is the window type name, so two windows of the same type in
                    // one run overwrite each other's snapshot.
                    var path = Path.Combine(directory, $"{window.GetType().Name}.png");
                    WindowSnapshot.Save(window, path);
                    Log.Information("Снимок окна {Title}: {Path}", window.Title, path);
                };
                timer.Start();
            };
        }

        window.Show();
    }

    /// <summary>Публично для будущих окон, которым тоже нужна проверка без человека.</summary>
    public static void MakeOffscreen(Window window)
    {
        // Позиция далеко за пределами любого экрана.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        // Placed at -32000 on both axes, the window stays outside any realistic monitor layout.
        window.Left = -32000;
        window.Top = -32000;
        window.ShowActivated = false;
        window.ShowInTaskbar = false;
        // WS_EX_NOACTIVATE и WS_EX_TOOLWINDOW: окно не забирает фокус и не попадает в Alt+Tab.
        var handle = new WindowInteropHelper(window).EnsureHandle();
        // GWL_EXSTYLE is -20; the two flags are ORed into the current style so existing extended
        // bits are kept.
        const int GwlExStyle = -20, WsExNoActivate = 0x08000000, WsExToolWindow = 0x00000080;
        var current = GetWindowLong(handle, GwlExStyle);
        SetWindowLong(handle, GwlExStyle, current | WsExNoActivate | WsExToolWindow);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
}

/// <summary>Рендеринг в png без захвата экрана.</summary>
public static class WindowSnapshot
{
    public static void Save(Window window, string path)
    {
        // This assumes Content is a FrameworkElement; any other content throws
        // InvalidCastException.
        var host = (FrameworkElement)window.Content;
        var dpi = VisualTreeHelper.GetDpi(host);
        // Sizes are in device-independent units and are scaled to pixels; for example 800 × 1.25
        // gives 1000 px at 120 DPI.
        var width = (int)Math.Ceiling(host.ActualWidth * dpi.DpiScaleX);
        var height = (int)Math.Ceiling(host.ActualHeight * dpi.DpiScaleY);

        var bitmap = new RenderTargetBitmap(
            width, height, dpi.PixelsPerInchX, dpi.PixelsPerInchY,
            System.Windows.Media.PixelFormats.Pbgra32);

        // Фон окна, иначе прозрачный.
        var drawing = new System.Windows.Media.DrawingVisual();
        using (var context = drawing.RenderOpen())
        {
            // The window background is painted first and the content drawn over it as a
            // VisualBrush, so transparent areas do not come out transparent in the png.
            context.DrawRectangle(window.Background ?? System.Windows.Media.Brushes.White, null,
                new Rect(0, 0, host.ActualWidth, host.ActualHeight));
            context.DrawRectangle(new System.Windows.Media.VisualBrush(host), null,
                new Rect(0, 0, host.ActualWidth, host.ActualHeight));
        }

        bitmap.Render(drawing);

        var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
        // The target folder is created as needed, and File.Create overwrites an existing snapshot.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        using var stream = File.Create(path);
        encoder.Save(stream);
    }
}
