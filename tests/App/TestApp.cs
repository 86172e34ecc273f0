/*
 * Builds the main view model the way the program's start does, but with test doubles and a fresh
 * temporary home directory. The doubles are FakeDialogs, an offline update service with a new RSA
 * key, and a perpetual license document. Libraries and backups live under the temp paths.
 * NewCommand runs at the end, so each test begins with a competition open. Dispose disposes the
 * view model, then deletes the temporary home.
 */
using System.Security.Cryptography;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Protocols;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Licensing;

namespace AthleticsManager.Tests.App;

/// <summary>The program as its start composes it, in a temp home, with a new competition file open.</summary>
public sealed class TestApp : IDisposable
{
    /// <summary>
    /// Settings and the clock are optional overrides; without settings a default AppSettings is
    /// used.
    /// </summary>
    public TestApp(AppSettings? settings = null, Func<DateTime>? now = null)
    {
        Paths = new AppPaths(Directory.CreateTempSubdirectory("am-app-").FullName);
        // File dialogs return this path unless a test replaces it, and the Standings test reopens
        // the competition through it.
        Dialogs = new FakeDialogs { File = Path.Combine(Paths.Home, "meet.amc") };
        Settings = settings ?? new AppSettings();
        var updates = new UpdateService(new OfflineServer(), RSA.Create(), Paths, new Version(1, 0, 0));
        Vm = new MainViewModel(Dialogs, updates, new LicenseDocument { KeyId = "K", Type = KeyType.Perpetual },
            () => { }, Settings, Paths.SettingsFile, null, new ProtocolLibrary(Paths.ProtocolTemplatesFile),
            new BackupService(Paths.BackupDirectory), now, new EventAliasLibrary(Paths.EventAliasesFile));
        Vm.NewCommand.Execute(null);
    }

    public AppPaths Paths { get; }
    public FakeDialogs Dialogs { get; }
    public AppSettings Settings { get; }
    public MainViewModel Vm { get; }

    public void Dispose()
    {
        Vm.Dispose();
        // An IOException from the recursive delete is swallowed, so leftover files do not fail the
        // test.
        try { Directory.Delete(Paths.Home, true); } catch (IOException) { }
    }
}
