using AthleticsManager.App.Infrastructure;
using AthleticsManager.Licensing;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AthleticsManager.App.Services;

/// <summary>Исход активации или установки лицензии.</summary>
public sealed class ActivationOutcome
{
    /// <remarks>Неизменяемое состояние DTO.</remarks>
    public bool Success => Error == ActivationError.None && RejectedLicense is null;
    public ActivationError Error { get; init; }
    /// <summary>С какой даты перенос открыт, — только для <see cref="ActivationError.TransferTooSoon"/>.</summary>
    public DateTimeOffset? TransferAvailableFrom { get; init; }
    /// <summary>Лицензия не прошла проверку — это уже не отказ сервера.</summary>
    public LicenseCheck? RejectedLicense { get; init; }
}

/// <summary>
/// Состояние коммерческой лицензии и её запись на компьютере.
///
/// <para>Лицензия и состояние проверки хранятся в файлах из <see cref="AppPaths"/>.
/// Отзыв приходит с сервера (<see cref="RefreshAsync"/>) и удаляет файл лицензии.</para>
/// </summary>
public sealed class LicenseService(AppPaths paths, IMachineInfo machine, RSA licensePublicKey,
    ILicenseServerClient server, Func<DateTimeOffset> clock, string appVersion)
{
    /// <summary>
    /// Every evaluation goes through this key, so an envelope that fails the signature check never
    /// counts as active.
    /// </summary>
    private readonly LicenseEvaluator _evaluator = new(licensePublicKey);

    public DateTimeOffset Now => clock();

    /// <summary>Ключ, с которым последний раз ходили к серверу.</summary>
    public string? LastKey => LoadState().LastKey;

    /// <summary>Почему сервер перестал считать привязку действующей.</summary>
    public ActivationError? LastRefusal
        => Enum.TryParse(LoadState().Refusal, out ActivationError error) && error != ActivationError.None
            ? error : null;

    /// <summary>
    /// Оценка лицензии на этом компьютере; при действующей лицензии запоминает
    /// последнее время работы.
    /// </summary>
    public LicenseCheck Check()
    {
        var envelope = ReadLicense();
        var state = LoadState();
        var now = clock();

        var result = _evaluator.Evaluate(envelope, machine.GetFingerprint(), now, state.LastSeen);

        // LastSeen only moves forward, so a clock set back does not lower the recorded time.
        if (result.IsActive && (state.LastSeen is null || now > state.LastSeen))
        {
            state.LastSeen = now;
            SaveState(state);
        }

        return result;
    }

    /// <summary>
    /// Активация через сервер: ответ придёт лицензией на <em>этот</em> же компьютер
    /// (идентификатор машины уходит в запросе) — поэтому чужой сервер подставить
    /// неположенное право не сможет, подпись не сойдётся.
    /// </summary>
    public async Task<ActivationOutcome> ActivateOnlineAsync(string key, bool transfer, CancellationToken ct = default)
    {
        var request = Request(key);
        request.Transfer = transfer;
        var response = await server.ActivateAsync(request, ct).ConfigureAwait(false);
        // A response with no error and no licence still counts as a failure, reported as
        // BadRequest.
        if ((response.Error ?? ActivationError.None) != ActivationError.None || response.License is null)
        {
            return new ActivationOutcome
            {
                Error = (response.Error ?? ActivationError.None) == ActivationError.None ? ActivationError.BadRequest : response.Error!.Value,
                TransferAvailableFrom = response.TransferAvailableFrom,
            };
        }

        return Install(response.License);
    }

    /// <summary>
    /// Ставит конверт лицензии.
    /// Подпись и привязка проверяются: чужая привязка или просроченная лицензия ничего не запишут.
    /// </summary>
    public ActivationOutcome Install(string envelope)
    {
        var now = clock();
        // lastSeen is null so a new envelope is judged on its own, not against earlier saved
        // history.
        var check = _evaluator.Evaluate(envelope, machine.GetFingerprint(), now, lastSeen: null);
        if (!check.IsActive)
        {
            return new ActivationOutcome { RejectedLicense = check };
        }

        // The licence file is written only after the check has passed, so a rejected envelope
        // leaves the installed one intact.
        AtomicFile.WriteAllText(paths.LicenseFile, envelope.Trim());
        // Replaces the whole state, clearing any earlier Refusal after a successful install.
        SaveState(new State { LastSeen = now, LastKey = check.License!.KeyId });
        return new ActivationOutcome();
    }

    /// <summary>
    /// Продлевает лицензию на сервере и подбирает отзыв «ключ больше не годится».
    /// Без сети установленная лицензия не трогается.
    /// </summary>
    public async Task<RefreshResult> RefreshAsync(CancellationToken ct = default)
    {
        // Only a licence still valid on this machine is renewed; otherwise nothing is sent.
        var current = CurrentLicense();
        if (current is null)
        {
            return RefreshResult.NoLicense;
        }

        ActivationResponse response;
        try
        {
            response = await server.RefreshAsync(Request(current.KeyId), ct).ConfigureAwait(false);
        }
        catch (ServerUnavailableException)
        {
            // Network failure keeps the installed licence; the monitor then retries sooner.
            return RefreshResult.Offline;
        }

        var envelope = response.License;
        if (envelope is not null && (response.Error ?? ActivationError.None) == ActivationError.None)
        {
            // Install re-verifies the returned envelope, so a bad renewal yields Failed and keeps
            // the old file.
            return Install(envelope).Success ? RefreshResult.Renewed : RefreshResult.Failed;
        }

        // Отзыв — только такие причины: лицензия больше не положена. Прочее
        // не отбирает установленное.
        if (response.Error is ActivationError.UnknownKey
            or ActivationError.Expired
            or ActivationError.Blocked
            or ActivationError.NotBound
            or ActivationError.BoundToOtherMachine)
        {
            Remove(current.KeyId, response.Error);
            return RefreshResult.Revoked;
        }

        // Any other server error also leaves the installed licence untouched.
        return RefreshResult.Failed;
    }

    /// <summary>Снимает привязку на сервере (перед переносом с этого компьютера) — запись уходит и отсюда.</summary>
    public async Task<bool> UnbindAsync(CancellationToken ct = default)
    {
        var current = CurrentLicense();
        if (current is null)
        {
            // With no licence there is nothing to unbind, which counts as success.
            return true;
        }

        var response = await server.UnbindAsync(Request(current.KeyId), ct).ConfigureAwait(false);
        // Errors meaning the server no longer holds the binding still allow local removal; any
        // other error keeps the licence.
        if ((response.Error ?? ActivationError.None) is not (ActivationError.None or ActivationError.UnknownKey or ActivationError.NotBound or ActivationError.Blocked))
        {
            return false;
        }

        // Null refusal: a voluntary unbind is not recorded as a server refusal.
        Remove(current.KeyId, null);
        return true;
    }

    private ActivationRequest Request(string key) => new()
    {
        Key = key,
        Machine = machine.GetFingerprint(),
        MachineName = machine.MachineName,
        AppVersion = appVersion,
    };

    private string? ReadLicense() => File.Exists(paths.LicenseFile) ? File.ReadAllText(paths.LicenseFile) : null;

    /// <summary>
    /// An expired or foreign licence gives null here, so it is treated as absent.
    /// </summary>
    private LicenseDocument? CurrentLicense()
        => _evaluator.Evaluate(ReadLicense(), machine.GetFingerprint(), clock(), null).License;

    private void Remove(string key, ActivationError? refusal)
    {
        if (File.Exists(paths.LicenseFile))
        {
            File.Delete(paths.LicenseFile);
        }

        // The key is kept so LastKey can prefill reactivation after removal.
        SaveState(new State { LastKey = key, Refusal = refusal?.ToString() });
    }

    private State LoadState()
    {
        try
        {
            // A missing file or a JSON null gives a fresh empty state.
            return File.Exists(paths.LicenseStateFile)
                ? JsonSerializer.Deserialize<State>(File.ReadAllText(paths.LicenseStateFile)) ?? new State()
                : new State();
        }
        catch (JsonException)
        {
            // Corrupt state is ignored, which also drops LastSeen; other IO errors propagate.
            return new State();
        }
    }

    private void SaveState(State state)
    {
        AtomicFile.WriteAllText(paths.LicenseStateFile, JsonSerializer.Serialize(state));
    }

    private sealed class State
    {
        /// <summary>
        /// Fixed JSON names keep the stored file stable if the properties are renamed.
        /// </summary>
        [JsonPropertyName("lastSeen")]
        public DateTimeOffset? LastSeen { get; set; }

        /// <summary>Ключ, с которым ходили к серверу при последней связи.</summary>
        [JsonPropertyName("lastKey")]
        public string? LastKey { get; set; }

        /// <summary>Почему сервер перестал считать привязку действующей
        /// (<see cref="ActivationError.Blocked"/> и другие) — иначе пользователь не
        /// узнал бы причину: файл лицензии при отзыве удаляется сразу.</summary>
        [JsonPropertyName("refusal")]
        public string? Refusal { get; set; }
    }
}
