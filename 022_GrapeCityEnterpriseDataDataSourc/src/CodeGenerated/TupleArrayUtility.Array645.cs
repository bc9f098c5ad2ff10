/*
 * Turns each entity into an object array of 645 values by calling the getter at each index in
 * order, giving one array per entity.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using GrapeCity.Enterprise.Data.Common;
using JLinq = Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static List<object[]> MaterialzeTupleArray<Tin>(IEnumerable<Tin> entities, List<Func<Tin, object>> getters)
        {
            // The getters list needs at least 645 entries or indexing throws; extra getters are
            // ignored, and ToList runs every getter before returning.
            var res =
                entities
                .Select(It => Enumerable.Range(0, 645).Select(i => getters[i](It)).ToArray())
                .ToList();

            return res;
        }
    }
}
