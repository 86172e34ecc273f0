using System.IO;
using System.Net.Http;
using System.Windows;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Protocols;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.App.Views;
using AthleticsManager.Licensing;
using Serilog;

namespace AthleticsManager.App;

/// <summary>
/// Composition root: builds the real services, lets nothing past the licence gate until the
/// licence is active, then opens the main window.
/// </summary>
public partial class App : Application
{
    private WindowPresenter _presenter = null!;
    private LicenseService _license = null!;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var dev = DevOptions.Parse(e.Args);
        var paths = new AppPaths();
        Log.Logger = new LoggerConfiguration()
            .WriteTo.File(Path.Combine(paths.LogDirectory, "app-.log"), rollingInterval: RollingInterval.Day)
            .CreateLogger();
        var settings = AppSettings.Load(paths.SettingsFile);
        var version = typeof(App).Assembly.GetName().Version ?? new Version(1, 0, 0);

        // Server certificates the system does not trust pass only when their chain ends in an
        // embedded root; a hung server fails after the timeout (Server_Timeout).
        var http = new HttpClient(new SocketsHttpHandler
        {
            SslOptions = { RemoteCertificateValidationCallback = TrustedRoots.Validate },
        })
        {
            Timeout = TimeSpan.FromSeconds(30),
        };
        var client = new LicenseServerClient(http, settings);
        var machine = new WmiMachineInfo();
        _license = new LicenseService(paths, machine, EmbeddedKeys.License(), client,
            () => DateTimeOffset.Now, version.ToString(3));
        var updates = new UpdateService(client, EmbeddedKeys.Release(), paths, version);
        _presenter = new WindowPresenter(dev);

        // The licence first: without an active one the program shows only the activation window.
        Gate(check =>
        {
            var dialogs = new DialogService(_presenter, dev);
            var vm = new MainViewModel(dialogs, updates, check.License!, () => Current.Shutdown(),
                settings, paths.SettingsFile, _license, new ProtocolLibrary(paths.ProtocolTemplatesFile),
                new BackupService(paths.BackupDirectory), now: null, new EventAliasLibrary(paths.EventAliasesFile));
            var window = new MainWindow(vm, settings.CheckUpdatesOnStart, dev.FileToOpen, Gate);
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            _presenter.Show(window);
        }, Shutdown);
    }

    /// <summary>
    /// Checks the licence; while it is not active, shows the activation window. An activation
    /// checks again; closing the window without one calls <paramref name="refused"/>.
    /// </summary>
    private void Gate(Action<LicenseCheck> active, Action refused)
    {
        var check = _license.Check();
        if (check is { IsActive: true, License: not null })
        {
            active(check);
            return;
        }

        var vm = new ActivationViewModel(_license, check);
        var window = new ActivationWindow { DataContext = vm };
        var activated = false;
        vm.Activated += (_, _) =>
        {
            activated = true;
            window.Close();
        };
        window.Closed += (_, _) =>
        {
            if (activated)
            {
                Gate(active, refused);
            }
            else
            {
                refused();
            }
        };
        _presenter.Show(window);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        Log.CloseAndFlush();
        base.OnExit(e);
    }
}
