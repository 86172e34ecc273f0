/*
 * Keeps the user's protocol templates in memory and mirrors each change to a JSON file when a path
 * was given. The constructor loads and normalizes that file. Save, Delete and Import edit the
 * in-memory list and then call Write, which rewrites the whole file through Export and raises
 * Changed.
 */
using System.Text.Json;

namespace AthleticsManager.App.Protocols;

/// <summary>User (deletable) protocol templates, kept beside the app settings. Built-in
/// templates are read-only and always listed.</summary>
public sealed class ProtocolLibrary
{
    private readonly string? _path;
    private readonly List<ProtocolTemplate> _user;

    public ProtocolLibrary(string? path = null)
    {
        _path = path;
        // A missing file, a read error or unreadable JSON all leave the library starting empty.
        _user = path != null && File.Exists(path)
            ? ProtocolCatalog.Load(ReadFile(path)).ToList()
            : [];
        foreach (var t in _user) t.Normalize();
    }

    public event EventHandler? Changed;

    /// <summary>Built-ins first, then the user's templates.</summary>
    public IReadOnlyList<ProtocolTemplate> All => [.. ProtocolCatalog.BuiltIns(), .. _user];

    public IReadOnlyList<ProtocolTemplate> UserTemplates => _user;

    public void Save(ProtocolTemplate template)
    {
        if (template.BuiltIn) throw new InvalidOperationException("Встроенный шаблон не меняется.");
        // A clone is stored, so later edits to the caller's object do not reach the library until
        // it is saved again. A template whose Id already exists is replaced in place and keeps its
        // position.
        var copy = template.Clone();
        var index = _user.FindIndex(t => t.Id == copy.Id);
        if (index >= 0) _user[index] = copy; else _user.Add(copy);
        Write();
    }

    public void Delete(string id)
    {
        if (_user.RemoveAll(t => t.Id == id) > 0) Write();
    }

    /// <summary>Copies templates in; one already there is not added again. Names stay unique.</summary>
    public int Import(IEnumerable<ProtocolTemplate> templates)
    {
        var added = 0;
        foreach (var t in templates)
        {
            // Skips any template whose Id matches a user or built-in one, which also skips repeats
            // within the same batch once the first copy is added.
            if (t.BuiltIn || _user.Any(x => x.Id == t.Id)
                          || ProtocolCatalog.BuiltIns().Any(x => x.Id == t.Id)) continue;
            var copy = t.Clone();
            copy.Normalize();
            if (All.Any(x => x.Name == copy.Name)) copy.Name += Resources.Strings.Template_CopySuffix;
            _user.Add(copy);
            added++;
        }
        if (added > 0) Write();
        return added;
    }

    public static string Export(IEnumerable<ProtocolTemplate> templates)
        => JsonSerializer.Serialize(templates.Select(t => t.Clone()).ToList(),
            new JsonSerializerOptions { WriteIndented = true });

    private void Write()
    {
        // Without a path, changes stay in memory only, but listeners are still notified.
        if (_path != null) Infrastructure.AtomicFile.WriteAllText(_path, Export(_user));
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private static string ReadFile(string path)
    {
        try { return File.ReadAllText(path); }
        catch (IOException) { return ""; }
    }
}
