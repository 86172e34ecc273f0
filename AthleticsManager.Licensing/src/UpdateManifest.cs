/*
 * Describes one update release: version, file name, size, SHA-256 text, notes, a mandatory flag
 * and publish time. The manifest converts to and from UTF-8 JSON using the shared Json.Options, so
 * both directions use the same settings.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Манифест обновления.
    /// </summary>
    public sealed class UpdateManifest
    {
        [JsonPropertyName("version")] public string Version { get; set; } = "";
        [JsonPropertyName("file")] public string File { get; set; } = "";
        [JsonPropertyName("size")] public long Size { get; set; }
        [JsonPropertyName("sha256")] public string Sha256 { get; set; } = "";
        [JsonPropertyName("notes")] public string Notes { get; set; } = "";
        [JsonPropertyName("mandatory")] public bool Mandatory { get; set; }
        [JsonPropertyName("publishedAt")] public DateTimeOffset PublishedAt { get; set; }

        public byte[] ToBytes() => System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this, Json.Options));

        /// <summary>
        /// Malformed JSON returns null instead of throwing.
        /// </summary>
        public static UpdateManifest? FromBytes(byte[] bytes)
        {
            try { return JsonSerializer.Deserialize<UpdateManifest>(bytes, Json.Options); }
            catch (JsonException) { return null; }
        }

        /// <summary>
        /// Excluded from JSON. Returns null when Version cannot be parsed: "1.2.3" parses, but "2"
        /// and "1.2-beta" both give null.
        /// </summary>
        [JsonIgnore]
        public Version? ParsedVersion => System.Version.TryParse(this.Version, out Version? v) ? v : null;
    }
}
