using System.Text.Json.Serialization;

namespace AthleticsManager.Licensing;

public sealed class ActivationRequest
{
    [JsonPropertyName("key")] public string Key { get; set; } = "";
    [JsonPropertyName("machine")] public MachineFingerprint Machine { get; set; } = new();

    /// <summary>Имя компьютера — только для справки, в лицензию не входит.</summary>
    [JsonPropertyName("machineName")] public string? MachineName { get; set; }

    [JsonPropertyName("appVersion")] public string? AppVersion { get; set; }

    /// <summary>
    /// Marks the request as moving the key to a new machine; the response can refuse it and name a
    /// time in TransferAvailableFrom.
    /// </summary>
    [JsonPropertyName("transfer")] public bool Transfer { get; set; }
}

public sealed class ActivationResponse
{
    /// <summary>Подписанная лицензия — только при успехе.</summary>
    [JsonPropertyName("license")] public string? License { get; set; }

    /// <summary>
    /// Set on failure instead of License.
    /// </summary>
    [JsonPropertyName("error")] public ActivationError? Error { get; set; }

    /// <summary>Когда перенос снова станет доступен, если причина — «слишком рано».</summary>
    [JsonPropertyName("transferAvailableFrom")] public DateTimeOffset? TransferAvailableFrom { get; set; }
}
