/*
 * Keeps a map from source event names to canonical names. The map is loaded lazily from an
 * optional JSON file on the first use of Aliases or Remember, and both share the same in-memory
 * dictionary. Remember rewrites the whole file atomically only after an entry is added or changed.
 * Read and write errors are logged, and the in-memory map stays in use.
 */
using AthleticsManager.App.Infrastructure;
using Serilog;
using System.IO;
using System.Text.Json;

namespace AthleticsManager.App.Services;

/// <summary>
/// Запомненные сопоставления видов из импортированных протоколов.
/// Файл необязателен: без него сопоставления живут только в памяти.
/// </summary>
public sealed class EventAliasLibrary(string? path = null)
{
    private Dictionary<string, string>? _aliases;

    public IReadOnlyDictionary<string, string> Aliases => _aliases ??= Load();

    /// <summary>Запоминает новые и изменённые сопоставления; файл пишется, только если что-то изменилось.</summary>
    public void Remember(IEnumerable<(string Source, string Canonical)> aliases)
    {
        var map = _aliases ??= Load();
        var added = false;
        foreach (var (source, canonical) in aliases)
        {
            // Pairs already mapped to the same name are skipped, so a repeated import writes
            // nothing. Within one call, duplicate sources end with the last pair.
            if (map.TryGetValue(source, out var current) && current == canonical) continue;

            map[source] = canonical;
            added = true;
        }

        if (!added || path is null) return;

        try
        {
            AtomicFile.WriteAllText(path, JsonSerializer.Serialize(map, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "Сохранение сопоставлений видов");
        }
    }

    private Dictionary<string, string> Load()
    {
        if (path is null || !File.Exists(path)) return [];

        try
        {
            // A file holding the JSON literal null yields an empty map, as a missing path or a
            // missing file does.
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? [];
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "Чтение сопоставлений видов");
            return [];
        }
    }
}
