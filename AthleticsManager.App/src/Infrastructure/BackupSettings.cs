/*
 * Backup options stored under their JSON names; properties absent from the JSON keep the
 * initializer values, so backups stay enabled by default.
 */
using System.Text.Json.Serialization;

namespace AthleticsManager.App.Infrastructure;

//храним последние 30 копий, раз в 10 минут
public sealed class BackupSettings
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; } = true;

    [JsonPropertyName("intervalMinutes")]
    public int IntervalMinutes { get; set; } = 10;

    [JsonPropertyName("keep")]
    public int Keep { get; set; } = 30;
}
