using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AthleticsManager.Licensing;

/// <summary>
/// То, что подписано: кому выдана, до какого числа действует ключ, до какого — офлайн, и на какую машину.
/// </summary>
public sealed class LicenseDocument
{
    /// <summary>
    /// Evaluate rejects any document whose Format differs from this value, so raising it
    /// invalidates every licence already issued.
    /// </summary>
    public const int CurrentFormat = 1;

    /// <summary>
    /// The default means a freshly built document is always written in the current format.
    /// </summary>
    [JsonPropertyName("format")] public int Format { get; set; } = CurrentFormat;

    [JsonPropertyName("keyId")] public string KeyId { get; set; } = "";

    [JsonPropertyName("type")] public KeyType Type { get; set; }

    /// <summary>До какого момента клиент может работать с сервером. <c>null</c> — бессрочный ключ.</summary>
    [JsonPropertyName("keyExpiresAt")] public DateTimeOffset? KeyExpiresAt { get; set; }

    [JsonPropertyName("issuedAt")] public DateTimeOffset IssuedAt { get; set; }

    /// <summary>
    /// До скольки дней офлайн-работы действует лицензия от даты выдачи.
    /// <c>null</c> — без ограничения офлайна (для бессрочных).
    /// </summary>
    [JsonPropertyName("offlineDays")] public int? OfflineDays { get; set; }

    [JsonPropertyName("owner")] public string Owner { get; set; } = "";

    [JsonPropertyName("machine")] public MachineFingerprint Machine { get; set; } = new();

    /// <summary>До какого момента можно работать офлайн, исходя из этой лицензии. <c>null</c> — без ограничения.</summary>
    [JsonIgnore]
    public DateTimeOffset? OfflineValidUntil =>
        OfflineDays is { } days ? IssuedAt.AddDays(days) : null;

    /// <summary>
    /// These bytes are what gets signed, so any change to the options or property names changes the
    /// signed content.
    /// </summary>
    public byte[] ToBytes() => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this, Json.Options));

    /// <summary>
    /// Returns null rather than throwing on malformed JSON; empty input also raises JsonException
    /// and ends up here.
    /// </summary>
    public static LicenseDocument? FromBytes(byte[] bytes)
    {
        try
        {
            return JsonSerializer.Deserialize<LicenseDocument>(bytes, Json.Options);
        }
        catch (JsonException)
        {
            // Текст не разбирается — лицензию считаем недействительной.
            return null;
        }
    }
}

public static class Json
{
    /// <summary>
    /// Enums are written as camelCase strings and null fields are omitted, so a perpetual key has
    /// no keyExpiresAt field at all.
    /// </summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };
}
