/*
 * Provides OnError, a lazy pass-through over a sequence. Exceptions thrown while advancing the
 * sequence are reported to a handler, and the method then asks for the next element, until a limit
 * on tolerated errors is reached.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> OnError<T>(this IEnumerable<T> source, Action<Exception> errorHandler)
        {
            // Int32.MaxValue makes the error limit practically unbounded.
            return OnError(source, errorHandler, Int32.MaxValue);
        }

        public static IEnumerable<T> OnError<T>(this IEnumerable<T> source, Action<Exception> errorHandler, int maxErrorCount)
        {
            // Because the method is an iterator, this runs only when enumeration begins.
            // Exceptions thrown by Current or by the consumer are not caught.
            var enumerator = source.GetEnumerator();
            while (true)
            {
                bool value;
                try
                {
                    value = enumerator.MoveNext();
                }
                catch (Exception exception)
                {
                    if (errorHandler != null)
                    {
                        errorHandler(exception);
                    }
                    // The decrement happens after the comparison. With maxErrorCount 2, the first
                    // two errors continue and the third ends the sequence quietly; the handler is
                    // still called for that last error.
                    if (maxErrorCount-- > 0)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                if (value == false)
                    yield break;
                yield return enumerator.Current;
            }
        }
    }
}
