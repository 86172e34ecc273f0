using System;
using System.Globalization;

using AthleticsManager.App.Resources;
using AthleticsManager.Licensing;

using LicenseKeyType = AthleticsManager.Licensing.KeyType;

namespace AthleticsManager.App.Services;

/// <summary>
/// Les textes d'état de la licence (bannière, refus au démarrage, transfert).
/// </summary>
public static class LicenseTexts
{
    /// <summary>
    /// This is read on every call, so a culture changed at run time applies to the next message.
    /// </summary>
    private static CultureInfo Culture => CultureInfo.CurrentCulture;

    /// <summary>La bannière d'un état de licence, ou vide si rien à dire.</summary>
    public static string Describe(LicenseCheck check) => check.State switch
    {
        LicenseState.NotActivated => Strings.LicenseState_NotActivated,
        LicenseState.Invalid => Strings.LicenseState_Invalid,
        LicenseState.OtherMachine => Strings.LicenseState_OtherMachine,
        LicenseState.KeyExpired => string.Format(Culture, Strings.LicenseState_KeyExpired, Local(check.License?.KeyExpiresAt)),
        LicenseState.OfflineExpired => string.Format(Culture, Strings.LicenseState_OfflineExpired, Local(check.License?.IssuedAt)),
        LicenseState.ClockRolledBack => Strings.LicenseState_ClockRolledBack,
        _ => ""
    };

    /// <summary>Le message d'un refus d'activation explicite du serveur.</summary>
    public static string Describe(ActivationError error, DateTimeOffset? transferFrom) => error switch
    {
        ActivationError.UnknownKey => Strings.ActivationError_UnknownKey,
        ActivationError.Blocked => Strings.ActivationError_Blocked,
        ActivationError.Expired => Strings.ActivationError_Expired,
        ActivationError.BoundToOtherMachine => Strings.ActivationError_BoundToOtherMachine,
        ActivationError.TransferTooSoon => string.Format(Culture, Strings.ActivationError_TransferTooSoon, Local(transferFrom)),
        ActivationError.TooManyAttempts => Strings.ActivationError_TooManyAttempts,
        ActivationError.NotBound => Strings.ActivationError_NotBound,
        _ => Strings.ActivationError_BadRequest
    };

    /// <summary>Le message d'un refus de revalidation d'une licence en place.</summary>
    public static string DescribeRefusal(ActivationError error) => error switch
    {
        ActivationError.Blocked => Strings.LicenseRefusal_Blocked,
        ActivationError.Expired => Strings.LicenseRefusal_Expired,
        ActivationError.NotBound => Strings.LicenseRefusal_NotBound,
        ActivationError.BoundToOtherMachine => Strings.LicenseRefusal_Moved,
        ActivationError.UnknownKey => Strings.LicenseRefusal_Unknown,
        _ => Strings.LicenseState_NotActivated
    };

    /// <summary>
    /// La ligne d'avertissement pour un palier donné, selon le type de clé de la licence.
    /// </summary>
    public static string Describe(LicenseWarning warning, LicenseDocument license)
    {
        // One second is taken off so the text shows the last moment the licence is still valid,
        // not the instant it lapses: a deadline at 00:00 on the 10th is shown as 23:59:59 on the
        // 9th. The offset is dropped after conversion, so the local clock time is what gets
        // formatted.
        var deadline = warning.Deadline.AddSeconds(-1).ToLocalTime().DateTime;
        // An offline-validity warning uses its own text whatever the key type. Otherwise only a
        // Demo key gets the demo text, and every other type gets the subscription text.
        var key = warning.Kind == LicenseDeadline.OfflineExpires
            ? Strings.LicenseWarning_Offline
            : license.Type == LicenseKeyType.Demo ? Strings.LicenseWarning_Demo : Strings.LicenseWarning_Subscription;
        // The resource text receives the deadline as argument 0 and the days left as argument 1.
        return string.Format(Culture, key, deadline, warning.DaysLeft);
    }

    /// <summary>La phrase d'une clé (Démo, Abonnement ou Perpétuelle), pour la boîte Licence.</summary>
    public static string KeyType(LicenseDocument license) => license.Type switch
    {
        LicenseKeyType.Demo => string.Format(Culture, Strings.KeyType_Demo, Local(license.KeyExpiresAt)),
        LicenseKeyType.Subscription => string.Format(Culture, Strings.KeyType_Subscription, Local(license.KeyExpiresAt)),
        _ => Strings.KeyType_Perpetual
    };

    /// <summary>
    /// A null date stays null, and string.Format then renders that placeholder as empty text
    /// instead of throwing.
    /// </summary>
    private static DateTime? Local(DateTimeOffset? value) => value?.ToLocalTime().DateTime;
}
