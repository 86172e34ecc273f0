namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Типы ключа продукта (прописан в ключе и в паспорте).
    /// </summary>
    public enum KeyType
    {
        /// <summary>
        /// Perpetual is the zero value and so the default for an unset KeyType.
        /// </summary>
        Perpetual,
        Demo,
        Subscription,
    }
}
