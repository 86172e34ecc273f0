using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;

namespace AthleticsManager.Licensing;

/// <summary>
/// Отпечаток машины: хеши нескольких независимых признаков (материнская плата, системный диск, процессор, BIOS).
/// Совпадения достаточно двух из четырёх — так переустановка Windows и замена одного узла не отбирают лицензию,
/// а перенос на другой компьютер — отбирает.
/// </summary>
public sealed class MachineFingerprint
{
    /// <summary>Имена ключей внутри отпечатка. Это часть формата: менять их имена задним числом нельзя.</summary>
    public const string BaseBoard = "board";
    public const string SystemDisk = "disk";
    public const string Processor = "cpu";
    public const string Bios = "bios";

    /// <summary>
    /// Ordinal comparison: the part names are format constants and are compared exactly.
    /// </summary>
    [JsonPropertyName("parts")] public Dictionary<string, string> Parts { get; set; } = new(StringComparer.Ordinal);

    /// <summary>
    /// Returns this so calls can be chained; blank or placeholder values are dropped instead of
    /// stored, so that part is simply absent.
    /// </summary>
    public MachineFingerprint With(string kind, string rawValue)
    {
        var trimmed = rawValue?.Trim();
        if (string.IsNullOrEmpty(trimmed) || IsPlaceholder(trimmed))
        {
            return this;
        }

        // A second call with the same kind overwrites the earlier hash.
        Parts[kind] = Hash(kind, trimmed);
        return this;
    }

    /// <summary>
    /// Совпадают ли отпечатки с точки зрения лицензии. Сравниваются только признаки, есть в обоих отпечатках.
    /// Общих признаков нет — совпадением не считаем; меньше трёх — должны совпасть все; иначе достаточно двух.
    /// </summary>
    public bool Matches(MachineFingerprint other)
    {
        // Parts missing on either side are neither matches nor mismatches.
        var present = 0;
        var matched = 0;

        foreach (var pair in Parts)
        {
            if (!other.Parts.TryGetValue(pair.Key, out var theirs))
            {
                continue;
            }

            present++;
            if (StringComparer.Ordinal.Equals(theirs, pair.Value))
            {
                matched++;
            }
        }

        if (present == 0)
        {
            return false;
        }

        // With 1–2 shared parts all must match; with 3–4, two are enough, e.g. 4 shared and 2
        // matching still passes.
        return present < 3 ? matched == present : matched >= 2;
    }

    private static string Hash(string kind, string value)
    {
        using var sha = SHA256.Create();
        // The kind is part of the hashed text, so equal raw values in different parts give
        // different hashes. Uppercasing makes the comparison case-insensitive.
        var bytes = Encoding.UTF8.GetBytes("AthleticsManager/" + kind + "/" + value.ToUpperInvariant());
        return Base64Url.Encode(sha.ComputeHash(bytes));
    }

    /// <summary>
    /// Серийники, которые производители зашивают вместо настоящих: по ним отпечатки разных машин сходятся,
    /// и ограничение перестаёт что-либо стоить.
    /// </summary>
    private static bool IsPlaceholder(string value)
    {
        var upper = value.ToUpperInvariant();
        // Values made only of 0, F, X, spaces, dashes and dots count as placeholders, e.g.
        // "0000-0000" or "FFFFFFFF".
        if (upper.Trim('0', ' ', '-', '.', 'F', 'X') == "")
        {
            return true;
        }

        return new[] { "TO BE FILLED BY O.E.M.", "DEFAULT STRING", "NONE", "N/A", "NOT APPLICABLE",
            "SYSTEM SERIAL NUMBER", "BASE BOARD SERIAL NUMBER", "123456789", "OEM" }.Contains(upper);
    }
}
