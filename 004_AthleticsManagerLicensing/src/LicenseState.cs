namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Всё, что клиенту нужно знать о работоспособности, свернутое в одно значение.
    /// </summary>
    public enum LicenseState
    {
        /// <summary>Паспорт есть и прошёл проверку на сервере.</summary>
        Active,

        /// <summary>Паспорта нет.</summary>
        NotActivated,

        /// <summary>Действия ключа не прошли проверку: подделка, отзыв либо не срослось сроком.</summary>
        Invalid,

        /// <summary>Лицензией пользуется другой компьютер.</summary>
        OtherMachine,

        /// <summary>У ключа истёк срок.</summary>
        KeyExpired,

        /// <summary>Обязательная проверка в сети не проходилась слишком долго.</summary>
        OfflineExpired,

        /// <summary>Дата на компьютере отмотана назад.</summary>
        ClockRolledBack,
    }
}
