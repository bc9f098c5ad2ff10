namespace SemanticModelDataProvider.Sprache
{
    /// <summary>
    /// Encapsulates the result of a parser that can be empty, but doesn't use null references.
    /// </summary>
    interface IOption<out T>
    {
        /// <summary>
        /// IsEmpty and IsDefined are opposites; GetOrDefault is for empty options.
        /// </summary>
        bool IsEmpty { get; }
        bool IsDefined { get; }

        T GetOrDefault();
        T Get();
    }
}
