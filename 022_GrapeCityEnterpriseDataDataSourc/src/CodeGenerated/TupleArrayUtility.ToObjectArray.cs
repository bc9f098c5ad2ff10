/*
 * Turns one input value into an object array by calling each delegate in the list on it, keeping
 * the list's order.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.DataModel;
using GrapeCity.Enterprise.Data.DataSource.Common.DataModel.Description;
using GrapeCity.DataEngine.Script.Value;
using GrapeCity.Enterprise.Data.DataSource.Common.DataModel.Evaluate;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static object[] ToObjectArray<Tin>(List<Func<Tin, object>> f, Tin r)
        {
            // An empty delegate list gives a zero-length array. Each delegate runs once, and if
            // one throws, the whole conversion stops.
            var objects = new object[f.Count];
            for (var i = 0; i < f.Count; i++)
            {
                objects[i] = f[i](r);
            }

            return objects;
        }
    }
}
