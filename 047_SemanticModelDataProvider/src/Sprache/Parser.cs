namespace SemanticModelDataProvider.Sprache
{
    /// <summary>
    /// A parser consumes a portion of the input producing a result.
    /// </summary>
    /// <typeparam name="T">The output type of the result. Due to side-effecting parsers, not every
    /// parser will produce a value.</typeparam>
    /// <param name="input">The input to parse.</param>
    /// <returns>A result containing the parsed value (or parser failure information) and the remaining input.</returns>
    delegate IResult<T> Parser<out T>(IInput input);
}
