namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Names which of the two time limits is meant; each has its own state when passed.
    /// </summary>
    public enum LicenseDeadline
    {
        /// <summary>Срок действия ключа (подписки либо демо)</summary>
        KeyExpires,
        /// <summary>Обязательный выход в сеть для проверки, не отозван ли ключ администратором</summary>
        OfflineExpires,
    }
}
