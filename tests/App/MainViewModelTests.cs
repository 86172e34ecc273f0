/*
 * Checks that a TestApp's new file is created and reported in the status, and that manual backups
 * are pruned to the Keep count yet can still be restored.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Services;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.Tests.App;

public class MainViewModelTests
{
    [Fact]
    public void NewFileOpensAndReportsInStatus()
    {
        using var app = new TestApp();
        var vm = app.Vm;
        // The TestApp starts with a file on disk; the status names its path, with more text around
        // it.
        Assert.True(vm.HasFile);
        Assert.True(File.Exists(app.Dialogs.File));
        Assert.False(vm.StatusIsError);
        Assert.Contains(app.Dialogs.File!, vm.Status);
        Assert.NotEqual(app.Dialogs.File, vm.Status);
        Assert.Equal(MainSection.Competition, vm.Section);
    }

    [Fact]
    public void BackupsKeepTheNewestCopiesOfTheFile()
    {
        using var app = new TestApp(new AppSettings { Backups = { Keep = 2 } });
        // Three manual backups with Keep = 2 leave the two newest, each tied to the file's full
        // path and listed newest first.
        for (var i = 0; i < 3; i++)
        {
            app.Vm.Competition!.Name = "Копия " + i;
            app.Vm.Backups!.BackupNowCommand.Execute(null);
        }
        var items = app.Vm.Backups!.Items;
        Assert.Equal(2, items.Count);
        Assert.All(items, b => Assert.Equal((Path.GetFullPath(app.Dialogs.File!), BackupReason.Manual), (b.Source, b.Info.Reason)));
        Assert.True(items[0].Time >= items[1].Time);

        // Restoring the oldest copy: the "before restore" copy prunes it, yet its data come back.
        app.Dialogs.Answer = true;
        app.Vm.Backups.RestoreCommand.Execute(items[1]);
        Assert.Equal((app.Dialogs.File, "Копия 1", false), (app.Vm.CurrentFile, app.Vm.Competition!.Name, app.Vm.StatusIsError));
    }
}
