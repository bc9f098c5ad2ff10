/*
 * Holds the outcome of a parse: a value or a failure message with expectations, plus the
 * unconsumed input.
 */
using System.Collections.Generic;

namespace SemanticModelDataProvider.Sprache
{
    interface IResult<out T>
    {
        T Value { get; }
        bool WasSuccessful { get; }

        string Message { get; }
        IEnumerable<string> Expectations { get; }

        IInput Remainder { get; }
    }
}
