using System.Security.Cryptography;

namespace AthleticsManager.Licensing;

/// <summary>Состояние лицензии после всех проверок — то, по чему клиент решает, работать ему или нет.</summary>
public enum LicenseState
{
    /// <summary>Ключ не введён.</summary>
    NotActivated,
    Active,
    /// <summary>Ключ уже закончился: программа работает ровно до окончания действия ключа.</summary>
    KeyExpired,
    /// <summary>Офлайн-период вышел, и за это время не удалось связаться с сервером.</summary>
    OfflineExpired,
    /// <summary>Подпись не сошлась — файл подделан или не от нас.</summary>
    Invalid,
    /// <summary>Лицензия от другой машины.</summary>
    OtherMachine,
    /// <summary>
    /// Часы отброшены назад: только что выданная лицензия уже датирована будущим, или время
    /// откатилось раньше последнего известного.
    /// </summary>
    ClockRolledBack
}

/// <summary>Итог проверки: состояние и, если нужно, самая ближайшая дата, после которой лицензию придётся обновить.</summary>
public sealed class LicenseCheck
{
    public required LicenseState State { get; init; }
    public LicenseDocument? License { get; init; }

    /// <summary>
    /// Самый близкий момент, после которого программа перестанет работать: ранний из срока ключа
    /// и конца офлайн-периода.
    /// </summary>
    public DateTimeOffset? NearestDeadline { get; init; }

    public bool IsActive => State == LicenseState.Active;
}

/// <summary>
/// Проверяет лицензию и — главное — следит за часами: только что выданная лицензия уже «старше» — это не
/// лицензия, а дата на отброшенных часах, и такую лицензию не принимаем.
/// </summary>
public sealed class LicenseEvaluator(RSA licensePublicKey)
{
    /// <summary>Сколько часов назад допускаем по часам этого компьютера без подозрений: мелкий дрейф — не обман.</summary>
    public static readonly TimeSpan ClockTolerance = TimeSpan.FromHours(1);

    /// <param name="lastSeen">
    /// Последнее время, за которое точно известно, что оно наступило.
    /// Время не может быть раньше этой метки.
    /// </param>
    public LicenseCheck Evaluate(string? envelope, MachineFingerprint thisMachine, DateTimeOffset now, DateTimeOffset? lastSeen)
    {
        // Null, empty and whitespace-only input all mean no key was entered, and the signature is
        // not checked.
        if (string.IsNullOrWhiteSpace(envelope))
        {
            return new LicenseCheck { State = LicenseState.NotActivated };
        }

        // Yields null when the signature does not verify, and that leads to Invalid below.
        var payload = SignedEnvelope.Open(envelope, licensePublicKey);
        var license = payload is null ? null : LicenseDocument.FromBytes(payload);

        // The deadline is computed even for failure states, so the client can still show dates
        // from a licence that was read.
        LicenseCheck Result(LicenseState state) => new()
        {
            State = state,
            License = license,
            NearestDeadline = Min(license?.KeyExpiresAt, license?.OfflineValidUntil)
        };

        if (license is null || license.Format != LicenseDocument.CurrentFormat)
        {
            // Invalid carries no License, unlike every other failure state.
            return new LicenseCheck { State = LicenseState.Invalid };
        }

        // The machine is checked before the clock, so a licence from another computer is reported
        // as such even when the clock is also wrong.
        if (!license.Machine.Matches(thisMachine))
        {
            return Result(LicenseState.OtherMachine);
        }

        // Times within the one-hour tolerance still pass: now=10:00, seen=10:59 is accepted, while
        // seen=11:01 gives ClockRolledBack.
        if (lastSeen is { } seen && now + ClockTolerance < seen)
        {
            return Result(LicenseState.ClockRolledBack);
        }

        // A licence issued at 12:00 and opened at 10:30 means the clock runs behind the issuing
        // clock.
        if (now + ClockTolerance < license.IssuedAt)
        {
            return Result(LicenseState.ClockRolledBack);
        }

        // The key check comes before the offline check, so when both have passed the state is
        // KeyExpired. Equality counts as expired.
        if (license.KeyExpiresAt is { } expiresAt && now >= expiresAt)
        {
            return Result(LicenseState.KeyExpired);
        }

        if (license.OfflineValidUntil is { } offlineUntil && now >= offlineUntil)
        {
            return Result(LicenseState.OfflineExpired);
        }

        return Result(LicenseState.Active);
    }

    /// <summary>
    /// A null argument means no limit, so the other value wins; both null gives null.
    /// </summary>
    private static DateTimeOffset? Min(DateTimeOffset? a, DateTimeOffset? b) =>
        a is null ? b : b is null || a < b ? a : b;
}
