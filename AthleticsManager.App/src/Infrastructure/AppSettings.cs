using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AthleticsManager.App.Infrastructure;

public sealed class AppSettings
{
    [JsonPropertyName("recentFiles")]
    public List<string> RecentFiles { get; set; } = new();

    //server where licences are issued; an empty value means the built-in address
    [JsonPropertyName("serverUrl")]
    public string ServerUrl { get; set; }

    //AM_SERVER_URL redirects the App for a dev/test server without exe changes.
    //The machine-local variable is used before Settings and before the embedded address.
    [JsonIgnore]
    public static bool ServerUrlOverridden =>
        !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("AM_SERVER_URL"));

    [JsonPropertyName("lastFile")]
    public string LastFile { get; set; }

    //on by default
    [JsonPropertyName("checkUpdatesOnStart")]
    public bool CheckUpdatesOnStart { get; set; } = true;

    [JsonPropertyName("backups")]
    public BackupSettings Backups { get; set; } = new();

    [JsonPropertyName("newCompetition")]
    public CompetitionDefaults NewCompetition { get; set; } = new();

    //the server to use. If the preferences file has none the embedded
    //LicenseServerUrl applies. A trailing slash makes the URL resolve as a folder.
    [JsonIgnore]
    public Uri EffectiveServerUrl
    {
        get
        {
            // Order of precedence: AM_SERVER_URL, then the preferences value, then the embedded
            // address. Whitespace-only values count as unset.
            var url = Environment.GetEnvironmentVariable("AM_SERVER_URL");
            if (string.IsNullOrWhiteSpace(url)) url = ServerUrl;
            if (string.IsNullOrWhiteSpace(url)) url = BuiltInServerUrl;
            return new Uri(url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/");
        }
    }

    //built-in server address embedded into the exe at build time
    public static string BuiltInServerUrl =>
        typeof(AppSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
            .OfType<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "LicenseServerUrl")?.Value
        ?? "http://localhost:5080/";

    /// <summary>
    /// A missing file, an empty "null" document or malformed JSON all yield default settings. Other
    /// I/O errors still propagate.
    /// </summary>
    public static AppSettings Load(string path)
    {
        try
        {
            return File.Exists(path)
                ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path)) ?? new AppSettings()
                : new AppSettings();
        }
        catch (JsonException)
        {
            return new AppSettings();
        }
    }

    public void Save(string path)
    {
        // Goes through AtomicFile so a crash mid-write cannot leave a truncated preferences file.
        AtomicFile.WriteAllText(path, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }

    public void AddRecent(string path)
    {
        // Paths differing only in letter case count as the same file, so reopening one moves it to
        // the top instead of listing it twice.
        RecentFiles.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        RecentFiles.Insert(0, path);
        // The list is capped at 10 entries; the oldest fall off the end.
        if (RecentFiles.Count > 10) RecentFiles.RemoveRange(10, RecentFiles.Count - 10);
        LastFile = path;
    }
}
