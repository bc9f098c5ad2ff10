/*
 * Builds a function that runs each extractor in a list on one input and collects the results, in
 * list order, into a new object array, using unrolled lambdas for one to three extractors and a
 * loop otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> CreateTupleArrayGeter<Tin>(List<Func<Tin, object>> o) => o.Count switch
        {
            1 => (r) => new object[]{o[0](r) },
            2 => (r) => new object[]{o[0](r), o[1](r) },
            3 => (r) => new object[]{o[0](r), o[1](r), o[2](r) },
            _ => CreateTupleArrayGeter(o, o.Count),
        };

        /// <summary>
        /// Array size is fixed when the getter is built, so zero extractors yield an empty array on
        /// every call.
        /// </summary>
        private static Func<Tin, object[]> CreateTupleArrayGeter<Tin>(List<Func<Tin, object>> o, int count) => (r) =>
        {
            var values = new object[count];
            for (var i = 0; i < count; i++)
            {
                values[i] = o[i](r);
            }
            return values;
        };
    }
}
