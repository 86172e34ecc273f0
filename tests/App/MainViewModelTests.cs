using System.Security.Cryptography;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Licensing;

namespace AthleticsManager.Tests.App;

public class MainViewModelTests
{
    private static (MainViewModel Vm, FakeDialogs Dialogs, string Dir) Open(AppSettings? settings = null)
    {
        var dir = Directory.CreateTempSubdirectory("am-app-").FullName;
        var dialogs = new FakeDialogs { File = Path.Combine(dir, "meet.amc") };
        var updates = new UpdateService(new OfflineServer(), RSA.Create(), new AppPaths(dir), new Version(1, 0, 0));
        var vm = new MainViewModel(dialogs, updates, new LicenseDocument { KeyId = "K", Type = KeyType.Perpetual },
            () => { }, settings, backups: new BackupService(Path.Combine(dir, "backups")));
        vm.NewCommand.Execute(null);
        return (vm, dialogs, dir);
    }

    [Fact]
    public void NewFileOpensAndReportsInStatus()
    {
        var (vm, dialogs, _) = Open();
        Assert.True(vm.HasFile);
        Assert.True(File.Exists(dialogs.File));
        Assert.False(vm.StatusIsError);
        Assert.Contains(dialogs.File!, vm.Status);
        Assert.NotEqual(dialogs.File, vm.Status);
        Assert.Equal(MainSection.Competition, vm.Section);
        vm.Dispose();
    }

    [Fact]
    public void BackupsKeepTheNewestCopiesOfTheFile()
    {
        var (vm, dialogs, _) = Open(new AppSettings { Backups = { Keep = 2 } });
        for (var i = 0; i < 3; i++) vm.Backups!.BackupNowCommand.Execute(null);
        var items = vm.Backups!.Items;
        Assert.Equal(2, items.Count);
        Assert.All(items, b => Assert.Equal((Path.GetFullPath(dialogs.File!), BackupReason.Manual), (b.Source, b.Info.Reason)));
        Assert.True(items[0].Time >= items[1].Time);
        vm.Dispose();
    }
}
