using System.Globalization;
using System.Text.Json;

namespace AthleticsManager.App.Services;

/// <summary>Одна резервная копия: файл копии, исходный файл, когда и почему сделана.</summary>
public sealed record BackupInfo(string Path, string Source, DateTime Time, BackupReason Reason, long Size);

/// <summary>
/// Резервные копии файлов соревнований в одной папке. Рядом с каждой копией лежит
/// <c>.json</c> с исходным путём, причиной и временем, так что список можно фильтровать по файлу.
/// </summary>
public sealed class BackupService(string root)
{
    public string Root { get; } = root;

    /// <summary>
    /// Копирует <paramref name="source"/> (через <paramref name="saveCopy"/>, если файл открыт) и оставляет
    /// только <paramref name="keep"/> новейших копий этого файла.
    /// </summary>
    public BackupInfo Create(string source, BackupReason reason, int keep, Action<string>? saveCopy = null)
    {
        Directory.CreateDirectory(Root);
        source = Path.GetFullPath(source);
        var time = DateTime.Now;
        var name = Path.GetFileNameWithoutExtension(source) + " "
                   + time.ToString("yyyy-MM-dd HH-mm-ss-fff", CultureInfo.InvariantCulture);
        var copy = Path.Combine(Root, name + ".amc");
        // Two copies within one millisecond get a counter instead of overwriting each other.
        for (var i = 1; File.Exists(copy); i++)
            copy = Path.Combine(Root, $"{name} ({i}).amc");

        if (saveCopy is not null)
            saveCopy(copy);
        else
            File.Copy(source, copy);
        File.WriteAllText(Path.ChangeExtension(copy, ".json"),
            JsonSerializer.Serialize(new Meta { Source = source, Reason = reason.ToString(), Time = time }));

        foreach (var old in List(source).Skip(Math.Max(1, keep)))
        {
            File.Delete(old.Path);
            File.Delete(Path.ChangeExtension(old.Path, ".json"));
        }

        return new BackupInfo(copy, source, time, reason, new FileInfo(copy).Length);
    }

    /// <summary>Копии одного файла (или все при <c>null</c>), новые первыми.</summary>
    public IEnumerable<BackupInfo> List(string? sourcePath)
    {
        if (!Directory.Exists(Root))
            return [];
        var source = sourcePath is null ? null : Path.GetFullPath(sourcePath);
        var list = new List<BackupInfo>();
        foreach (var side in Directory.EnumerateFiles(Root, "*.json"))
        {
            var copy = Path.ChangeExtension(side, ".amc");
            Meta? meta;
            try
            {
                meta = JsonSerializer.Deserialize<Meta>(File.ReadAllText(side));
            }
            catch (JsonException)
            {
                continue;
            }
            if (meta is null || !File.Exists(copy)
                || source is not null && !string.Equals(meta.Source, source, StringComparison.OrdinalIgnoreCase))
                continue;
            var reason = Enum.TryParse<BackupReason>(meta.Reason, out var r) ? r : BackupReason.Manual;
            list.Add(new BackupInfo(copy, meta.Source, meta.Time, reason, new FileInfo(copy).Length));
        }
        return list.OrderByDescending(b => b.Time).ToList();
    }

    private sealed class Meta
    {
        public string Source { get; set; } = "";
        public string Reason { get; set; } = "";
        public DateTime Time { get; set; }
    }
}
