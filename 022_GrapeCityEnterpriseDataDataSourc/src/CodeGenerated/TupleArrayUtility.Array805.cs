/*
 * Builds a converter that maps one input value to an 805-slot object array, where slot i holds the
 * result of the i-th function in f.
 */
#nullable enable

using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region TupleToArray

        private const int FieldCount805 = 805;

        internal static Func<Tin, object[]> GetTupleToArrayConverter805<Tin>(List<Func<Tin, object>> f)
        {
            return r =>
            {
                var result = new object[FieldCount805];
                for (var i = 0; i < FieldCount805; i++)
                {
                    // f needs at least 805 entries; fewer throws ArgumentOutOfRangeException only
                    // when the converter runs, and extra entries are ignored.
                    result[i] = f[i](r);
                }
                return result;
            };
        }

        #endregion
    }
}
