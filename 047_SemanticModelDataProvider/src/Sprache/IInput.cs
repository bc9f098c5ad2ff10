using System;
using System.Collections.Generic;

namespace SemanticModelDataProvider.Sprache
{
    /// <summary>
    /// The input for parsers. (LL Parsers are not limited to character streams.)
    /// </summary>
    interface IInput : IEquatable<IInput>
    {
        /// <summary>
        /// Returns the next input, advanced by one.
        /// </summary>
        IInput Advance();

        /// <summary>
        /// Position, Line and Column describe where Current lies in Source.
        /// </summary>
        string Source { get; }

        char Current { get; }
        bool AtEnd { get; }

        int Position { get; }
        int Line { get; }
        int Column { get; }

        /// <summary>
        /// Kept per input, so parsers can cache results for it.
        /// </summary>
        IDictionary<object, object> Memos { get; }
    }
}
