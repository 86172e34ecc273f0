using AthleticsManager.Licensing;

namespace AthleticsManager.App.Services;

/// <summary>Состояние лицензии на момент проверки — то, что нужно окну.</summary>
public sealed class LicenseStatus
{
    /// <remarks>Неизменяемое состояние DTO.</remarks>
    public LicenseCheck Check { get; init; } = new() { State = LicenseState.NotActivated };
    public LicenseWarning? Warning { get; init; }
    public RefreshResult? Refresh { get; init; }
}

/// <summary>
/// Раз в несколько часов спрашивает сервер — была ли лицензия отозвана.
/// Счёт идёт по часам <see cref="LicenseService.Now"/>.
/// </summary>
public sealed class LicenseMonitor(LicenseService license)
{
    /// <summary>Как часто.</summary>
    public static readonly TimeSpan RefreshEvery = TimeSpan.FromHours(6);

    /// <summary>Как скоро повторить, если продлить не удалось.</summary>
    public static readonly TimeSpan RetryEvery = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Null until the first tick, so the first call always asks the server.
    /// </summary>
    private DateTimeOffset? _nextRefresh;
    /// <summary>
    /// False after any outcome except Renewed, which makes the warning report offline operation.
    /// </summary>
    private bool _connected;

    /// <summary>
    /// Проверка по расписанию. <paramref name="forceRefresh"/> — спросить сервер сразу,
    /// не дожидаясь срока.
    /// </summary>
    public async Task<LicenseStatus> TickAsync(bool forceRefresh = false, CancellationToken ct = default)
    {
        RefreshResult? refresh = null;
        var now = license.Now;
        // Refreshes on force, on the first call, or once the scheduled time has passed.
        if (forceRefresh || _nextRefresh is not { } next || now >= next)
        {
            refresh = await license.RefreshAsync(ct).ConfigureAwait(false);
            _connected = refresh == RefreshResult.Renewed;
            // Success waits six hours; any other outcome retries in thirty minutes. For example, a
            // failure at 10:00 retries at 10:30.
            _nextRefresh = now + (_connected ? RefreshEvery : RetryEvery);
        }

        var check = license.Check();
        // A warning is computed only for an active licence with a document.
        var warning = check is { IsActive: true, License: { } document }
            ? LicenseWarning.For(document, license.Now, !_connected)
            : null;
        return new LicenseStatus { Check = check, Warning = warning, Refresh = refresh };
    }
}
