/*
 * Turns each input item into a 908-element object array by applying per-slot functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Runs lazily on enumeration; slot i holds f[i](r), so f needs at least 908 entries.
        /// </summary>
        public static IEnumerable<object[]> Convert<Tin>(IEnumerable<Tin> In, List<Func<Tin, object>> f) => from r in In select Enumerable.Range(0, 908).Select(i => f[i](r)).ToArray();
    }
}
