/*
 * Tests licence activation, renewal and update download against a StubServer on a free loopback
 * port, with its files in a temporary folder. Each test gets a fresh server, settings pointing at
 * it, a LicenseServerClient, and a LicenseService that checks licences with a 2048-bit RSA key the
 * test also signs them with. Install writes a subscription licence for a fixed machine
 * fingerprint, and Main builds a MainViewModel on it. Dispose stops the server and removes both
 * temporary folders.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.LicenseServer;
using AthleticsManager.Licensing;

namespace AthleticsManager.Tests.App;

/// <summary>Activation, licence renewal and updates against the licence server stand-in on loopback.</summary>
public sealed class LicenceTests : IDisposable
{
    private const string Key = "ABCDE-FGHJK-MNPQR-STUVW";
    private readonly string _data = Directory.CreateTempSubdirectory("am-srv-").FullName;
    private readonly StubServer _server;
    private readonly AppPaths _paths = new(Directory.CreateTempSubdirectory("am-lic-").FullName);
    private readonly AppSettings _settings = new();
    private readonly LicenseServerClient _client;
    private readonly RSA _licenseKey = RSA.Create(2048);
    private readonly LicenseService _license;

    public LicenceTests()
    {
        var port = FreePort();
        _server = new StubServer(port, _data);
        // The URL is set before the client is built from these settings.
        _settings.ServerUrl = $"http://127.0.0.1:{port}";
        _client = new LicenseServerClient(new HttpClient { Timeout = TimeSpan.FromSeconds(10) }, _settings);
        // Install uses the same Machine type, so installed licences match this service's
        // fingerprint.
        _license = new LicenseService(_paths, new Machine(), _licenseKey, _client, () => DateTimeOffset.Now, "1.0.0");
    }

    [Fact]
    public async Task ActivationIsRefusedWithTheServersReason()
    {
        // A blank key cannot be submitted, and a key that is too short is refused with
        // BadKeyFormat.
        var vm = new ActivationViewModel(_license, _license.Check()) { Key = " " };
        Assert.False(vm.ActivateCommand.CanExecute(null));
        vm.Key = "ABCDE-0";
        await vm.ActivateCommand.ExecuteAsync(null);
        Assert.Equal(Strings.Activation_BadKeyFormat, vm.Message);

        // Lower case with spaces in place of dashes is normalised back to the key's usual form
        // before the server refuses it as unknown; no transfer is offered and nothing is
        // activated.
        vm.Key = Key.ToLowerInvariant().Replace("-", " ");
        await vm.ActivateCommand.ExecuteAsync(null);
        Assert.Equal((Key, Strings.ActivationError_UnknownKey, false), (vm.Key, vm.Message, vm.CanTransfer));
        Assert.False(_license.Check().IsActive);
    }

    [Fact]
    public async Task ARenewalTheServerRefusesRevokesTheLicence()
    {
        // The update service is not used in this test, so its RSA key can be any key.
        var vm = Main(new UpdateService(_client, RSA.Create(), _paths, new Version(1, 0, 0)));
        var lost = new List<LicenseCheck>();
        vm.LicenseLost += (_, check) => lost.Add(check);

        // The first tick asks the server, which knows no key: the licence is gone and the window is told why.
        var status = await vm.LicenseTickAsync();
        Assert.Equal(RefreshResult.Revoked, status!.Refresh);
        Assert.Equal(LicenseState.NotActivated, Assert.Single(lost).State);
        Assert.False(File.Exists(_paths.LicenseFile));
        Assert.Equal(Strings.LicenseRefusal_Unknown, new ActivationViewModel(_license, lost[0]).Message);

        // Installed again: the next tick within the retry time only checks and shows the expiry banner.
        Install();
        Assert.Null((await vm.LicenseTickAsync())!.Refresh);
        Assert.Single(lost);
        // The licence expires 9.5 days after issue, and the banner shows this as 10 days.
        Assert.Contains("дней: 10", vm.LicenseWarning);

        // A manual refresh reaches the server, which takes the licence away a second time and
        // leaves UnknownKey as the last refusal.
        await vm.Settings.RefreshLicenseCommand!.ExecuteAsync(null);
        Assert.Equal(2, lost.Count);
        Assert.Equal(ActivationError.UnknownKey, _license.LastRefusal);
    }

    [Fact]
    public async Task UpdatesAreCheckedSignedAndDownloadedWithTheirHash()
    {
        using var releaseKey = RSA.Create(2048);
        var updates = new UpdateService(_client, releaseKey, _paths, new Version(1, 0, 0));
        var vm = Main(updates);
        await vm.CheckUpdatesCommand.ExecuteAsync(null);
        Assert.Equal((string.Format(Strings.Update_None, "1.0.0"), false), (vm.Status, vm.StatusIsError));

        var file = $"am-setup-{Guid.NewGuid():N}.exe";
        byte[] bytes = [1, 2, 3, 4, 5];
        File.WriteAllBytes(Path.Combine(_data, file), bytes);
        // The manifest names the file, its size of 5 bytes and its SHA-256 in hex, and it is
        // signed with the release key the UpdateService was given.
        var manifest = new UpdateManifest { Version = "1.2.0", File = file, Size = 5, Sha256 = Convert.ToHexString(SHA256.HashData(bytes)) };
        File.WriteAllText(Path.Combine(_data, "release.envelope"), SignedEnvelope.Sign(manifest.ToBytes(), releaseKey));
        await vm.CheckUpdatesCommand.ExecuteAsync(null);
        Assert.Equal(string.Format(Strings.Update_Available, "1.2.0"), vm.Status);

        // The first download matches the hash, so the file is kept.
        var target = await updates.DownloadAsync(vm.AvailableUpdate!);
        Assert.Equal(bytes, File.ReadAllBytes(target));

        // The server now hands out another file of the same size: refused and deleted, the program keeps running.
        File.WriteAllBytes(Path.Combine(_data, file), [1, 2, 3, 4, 6]);
        await vm.InstallUpdateCommand.ExecuteAsync(null);
        Assert.Equal((string.Format(Strings.Update_Failed, Strings.Update_BadFile), true), (vm.Status, vm.StatusIsError));
        Assert.False(File.Exists(target));

        // A server that never answers: the download times out with a message and the update can be tried again.
        using var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // The listener is started but never accepts, so with a 1-second timeout the download fails
        // with Server_Timeout and IsUpdating is cleared for another try.
        var client = new LicenseServerClient(new HttpClient { Timeout = TimeSpan.FromSeconds(1) },
            new AppSettings { ServerUrl = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}" });
        var stalled = Main(new UpdateService(client, releaseKey, _paths, new Version(1, 0, 0)));
        // The update found earlier is handed over, so the stalled model has something to install.
        stalled.AvailableUpdate = vm.AvailableUpdate;
        await stalled.InstallUpdateCommand.ExecuteAsync(null);
        Assert.Equal((string.Format(Strings.Update_Failed, Strings.Server_Timeout), false), (stalled.Status, stalled.IsUpdating));
    }

    private MainViewModel Main(UpdateService updates)
    {
        var doc = Install();
        // The shutdown callback throws, so any attempt to close the app fails the test.
        return new MainViewModel(new FakeDialogs(), updates, doc, () => throw new InvalidOperationException("shutdown"),
            _settings, _paths.SettingsFile, _license);
    }

    /// <summary>A subscription licence for this machine signed with the test's own key.</summary>
    private LicenseDocument Install()
    {
        var now = DateTimeOffset.Now;
        var doc = new LicenseDocument
        {
            KeyId = Key, Type = KeyType.Subscription, IssuedAt = now, KeyExpiresAt = now.AddDays(9.5),
            OfflineDays = 30, Owner = "Test", Machine = new Machine().GetFingerprint(),
        };
        // Install must accept the envelope, or the test fails here.
        Assert.True(_license.Install(SignedEnvelope.Sign(doc.ToBytes(), _licenseKey)).Success);
        return doc;
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port; the probe is stopped so that the StubServer can
        // bind the port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Returns a fixed fingerprint and name, so licences signed in the test match whatever machine
    /// runs it.
    /// </summary>
    private sealed class Machine : IMachineInfo
    {
        public MachineFingerprint GetFingerprint() => new MachineFingerprint()
            .With(MachineFingerprint.BaseBoard, "BOARD-17").With(MachineFingerprint.SystemDisk, "DISK-42");
        public string MachineName => "TEST-PC";
    }

    public void Dispose()
    {
        _server.Dispose();
        _licenseKey.Dispose();
        // A folder that cannot be deleted is left behind rather than failing the test.
        foreach (var dir in new[] { _data, _paths.Home })
            try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
