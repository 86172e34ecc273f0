namespace AthleticsManager.Licensing;

/// <summary>
/// Предупреждение о близком конце действия. Предупреждаем за 14 дней.
/// </summary>
public sealed class LicenseWarning
{
    /// <summary>
    /// Deadlines more than this many days away produce no warning.
    /// </summary>
    public const int NoticeDays = 14;
    public const int UrgentDays = 3;

    public required LicenseDeadline Kind { get; init; }
    public required DateTimeOffset Deadline { get; init; }

    /// <summary>Целых дней осталось, с округлением вверх: меньше суток считается как 1 день.</summary>
    public required int DaysLeft { get; init; }

    /// <summary>До конца осталось не больше <see cref="UrgentDays"/> дней.</summary>
    public bool Urgent => DaysLeft <= UrgentDays;

    /// <summary>
    /// Ближайший по времени конец действия, если он в пределах предупреждения; иначе <c>null</c>.
    /// Офлайн-дедлайн показываем только когда лицензия реально ограничена офлайном.
    /// </summary>
    public static LicenseWarning? For(LicenseDocument license, DateTimeOffset now, bool includeOffline)
    {
        // Keeps the earliest deadline among those that fall inside the window.
        LicenseWarning? nearest = null;

        void Consider(LicenseDeadline kind, DateTimeOffset? deadline)
        {
            if (deadline is not { } at)
            {
                return;
            }

            // A deadline already passed gives no warning; Evaluate reports that state instead.
            if (at <= now)
            {
                return;
            }

            // Rounded up: 2.1 days left gives 3, and 0.5 days gives 1, so DaysLeft is never 0
            // here.
            var daysLeft = (int)Math.Ceiling((at - now).TotalDays);
            if (daysLeft > NoticeDays)
            {
                return;
            }

            // Берём то, что закончится раньше.
            if (nearest is null || at < nearest.Deadline)
            {
                nearest = new LicenseWarning { Kind = kind, Deadline = at, DaysLeft = daysLeft };
            }
        }

        Consider(LicenseDeadline.KeyExpires, license.KeyExpiresAt);
        // Passing false is meant for licences whose offline limit is not actually in effect.
        if (includeOffline)
        {
            Consider(LicenseDeadline.OfflineExpires, license.OfflineValidUntil);
        }

        return nearest;
    }
}
