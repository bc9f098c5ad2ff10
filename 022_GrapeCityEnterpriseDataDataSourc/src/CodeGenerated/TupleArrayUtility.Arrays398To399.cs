/*
 * Turns each input element into an object array by calling the given functions in list order, one
 * per column; only lists of exactly 398 or 399 functions are accepted.
 */
#nullable enable

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
    using System.Collections.Generic;
    public static class TupleArrayUtility {
    #region Explicit
        public static IEnumerable<object[]>? ToObjectArrayEnumerable<Tin>(IEnumerable<Tin>? v, List<System.Func<Tin, object>> f) {
            // A null sequence gives null, not an empty sequence.
            if (v == null) return null;
            switch (f.Count) {
                case 398: // assume no-null
                    // Select is deferred, so the functions run only when the result is enumerated,
                    // and changes to f made before then still take effect.
                    return System.Linq.Enumerable.Select(v, r => ToRow(f, r, 398));
                case 399: // assume no-null
                    return System.Linq.Enumerable.Select(v, r => ToRow(f, r, 399));
                default:
                    // Any other count, including zero, throws at call time.
                    throw new System.ArgumentException($"{nameof(f)}.Length/{f.Count}-OrderedQuadruples");
            }
        }

        /// <summary>
        /// With count 398, this returns a 398-slot array where slot i holds f[i] applied to r.
        /// </summary>
        private static object[] ToRow<Tin>(List<System.Func<Tin, object>> f, Tin r, int count) {
            var row = new object[count];
            for (var i = 0; i < count; i++) {
                row[i] = f[i](r);
            }
            return row;
        }
    #endregion
    }
}
