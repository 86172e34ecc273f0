namespace AthleticsManager.Licensing
{
    public enum ActivationError
    {
        /// <summary>
        /// Zero value, so a default ActivationError means no error.
        /// </summary>
        None,
        /// <summary>Неизвестен или не смог разобраться.</summary>
        UnknownKey,
        /// <summary>Отозван администратором.</summary>
        Blocked,
        /// <summary>Срок подписки/демо закончился.</summary>
        Expired,
        /// <summary>Лицензия установлена на другом устройстве.</summary>
        BoundToOtherMachine,
        /// <summary>Слишком рано для повторного переноса.</summary>
        TransferTooSoon,
        /// <summary>Слишком частые попытки.</summary>
        TooManyAttempts,
        /// <summary>
        /// No comment states when this is used; it is distinct from UnknownKey.
        /// </summary>
        BadRequest,
        /// <summary>Паспорт есть, но на таком ключе машина не закреплена (паспорт другого ключа).</summary>
        NotBound,
    }

    public static class ApiRoutes
    {
        /// <summary>
        /// Routes are relative, without a leading slash, so they append to a base address.
        /// </summary>
        public const string Activate = "api/v1/activate";
        public const string Refresh = "api/v1/refresh";
        public const string Unbind = "api/v1/unbind";
        public const string UploadRelease = "api/v1/releases";
        /// <summary>Файл обновления: api/v1/release.</summary>
        public const string Release = "api/v1/release";

        /// <summary>Скачивание файла обновления.</summary>
        public const string Download = "download";
    }
}
