using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Licensing;

namespace AthleticsManager.App.Views;

/// <summary>
/// The main window: sections and menu over <see cref="MainViewModel"/>, plus what only the
/// window can do — timers, the licence gate again, dropped files, pasted entries, closing.
/// </summary>
public partial class MainWindow : Window
{
    private readonly MainViewModel _vm;
    private readonly Action<Action<LicenseCheck>, Action> _gate;

    /// <summary>Each tick asks the licence monitor; it decides when the server is asked.</summary>
    private readonly DispatcherTimer _licenseTimer = new() { Interval = TimeSpan.FromMinutes(1) };

    /// <summary>Each tick lets the model copy the file when its backup interval has passed.</summary>
    private readonly DispatcherTimer _backupTimer = new() { Interval = TimeSpan.FromMinutes(1) };

    /// <summary>The activation window is open again; further licence losses wait for it.</summary>
    private bool _reactivating;

    /// <param name="gate">Shows the activation window until the licence is active (first
    /// action) or the user gives up (second action).</param>
    public MainWindow(MainViewModel vm, bool checkUpdates, string? fileToOpen,
        Action<Action<LicenseCheck>, Action> gate)
    {
        InitializeComponent();
        DataContext = _vm = vm;
        _gate = gate;
        vm.LicenseLost += OnLicenseLost;
        _licenseTimer.Tick += async (_, _) => await vm.LicenseTickAsync();
        _backupTimer.Tick += (_, _) => vm.AutoBackup();
        Loaded += async (_, _) =>
        {
            if (fileToOpen is not null)
            {
                vm.OpenFileSafe(fileToOpen);
            }

            _licenseTimer.Start();
            _backupTimer.Start();
            await vm.LicenseTickAsync();
            if (checkUpdates)
            {
                await vm.CheckUpdatesAsync();
            }
        };
        Closing += (_, _) =>
        {
            _licenseTimer.Stop();
            _backupTimer.Stop();
            vm.LicenseLost -= OnLicenseLost;
            vm.Dispose();
        };
    }

    /// <summary>The licence stopped being active: activation again, or the program closes.</summary>
    private void OnLicenseLost(object? sender, LicenseCheck check)
    {
        if (_reactivating)
        {
            return;
        }

        // No work goes on without a licence: the window waits, disabled, for the activation.
        _reactivating = true;
        _licenseTimer.Stop();
        IsEnabled = false;
        _gate(active =>
        {
            _reactivating = false;
            IsEnabled = true;
            _licenseTimer.Start();
            _ = _vm.LicenseTickAsync();
        }, Close);
    }

    private void OnDragOver(object sender, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        if (e.Data.GetData(DataFormats.FileDrop) is string[] { Length: > 0 } files)
        {
            _vm.DropFile(files[0]);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Ctrl+V that no control took for itself (a text box pastes on its own) imports the
    /// clipboard text as entries.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.V || Keyboard.Modifiers != ModifierKeys.Control || e.OriginalSource is TextBox)
        {
            return;
        }

        if (ClipboardText() is not { } text)
        {
            return;
        }

        _vm.ImportText(text);
        e.Handled = true;
    }

    /// <summary>The clipboard's text; null when it holds none or another window holds it.</summary>
    internal static string? ClipboardText()
    {
        try
        {
            return Clipboard.ContainsText() ? Clipboard.GetText() : null;
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            return null;
        }
    }
}
