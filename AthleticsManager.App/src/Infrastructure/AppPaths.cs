/*
 * Works out the folder where the app keeps its own files and names fixed file and folder paths
 * under it. The constructor creates only the home folder, and subfolders such as logs and backups
 * are just named here.
 */
namespace AthleticsManager.App.Infrastructure;

/// <summary>Where the app keeps its own files: AM_HOME if set, else %APPDATA%\AthleticsManager.</summary>
public sealed class AppPaths
{
    public AppPaths(string? home = null)
    {
        // An explicit argument wins over AM_HOME, which in turn wins over the roaming
        // application-data folder.
        Home = home
            ?? Environment.GetEnvironmentVariable("AM_HOME")
            ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AthleticsManager");
        Directory.CreateDirectory(Home);
    }

    public string Home { get; }
    public string LicenseFile => Path.Combine(Home, "license.lic");
    public string LicenseStateFile => Path.Combine(Home, "license-state.json");
    public string SettingsFile => Path.Combine(Home, "settings.json");
    public string ProtocolTemplatesFile => Path.Combine(Home, "protocol-templates.json");
    public string LogDirectory => Path.Combine(Home, "logs");
    public string EventAliasesFile => Path.Combine(Home, "event-aliases.json");
    public string BackupDirectory => Path.Combine(Home, "backups");
    /// <summary>
    /// This one sits under the system temp folder, not under Home.
    /// </summary>
    public string UpdateDirectory => Path.Combine(Path.GetTempPath(), "AthleticsManager-update");
}
