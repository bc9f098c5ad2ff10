/*
 * Each method turns one input value r into a new object array of fixed length, from 188 to 193,
 * filling slot i with the result of invoking f[i] on r. The methods differ only in that length,
 * and all of them read the same f.
 */
using System.Reflection.Emit;
using Print = System.Diagnostics.Debug;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Bind188(Tin r)
            {
                // The length is fixed per method, so a caller picks the method whose number
                // matches the count of values it expects; Bind188 fills indices 0 through 187.
                var arr = new object[188];
                for (var i = 0; i < arr.Length; i++)
                {
                    // Invocations run in ascending index order, one per slot, and each receives
                    // the same r.
                    arr[i] = f[i].Invoke(r);
                }

                // Every slot has been assigned by this point.
                return arr;
            }

            internal object[] Bind189(Tin r)
            {
                var arr = new object[189];
                for (var i = 0; i < arr.Length; i++)
                {
                    arr[i] = f[i].Invoke(r);
                }

                return arr;
            }

            internal object[] Bind190(Tin r)
            {
                // Bind190 gives 190 slots, indices 0 through 189.
                var arr = new object[190];
                for (var i = 0; i < arr.Length; i++)
                {
                    arr[i] = f[i].Invoke(r);
                }

                return arr;
            }

            internal object[] Bind191(Tin r)
            {
                var arr = new object[191];
                for (var i = 0; i < arr.Length; i++)
                {
                    arr[i] = f[i].Invoke(r);
                }

                return arr;
            }

            internal object[] Bind192(Tin r)
            {
                var arr = new object[192];
                for (var i = 0; i < arr.Length; i++)
                {
                    arr[i] = f[i].Invoke(r);
                }

                return arr;
            }

            internal object[] Bind193(Tin r)
            {
                // Bind193 is the largest here, with 193 slots, indices 0 through 192, read from
                // entries 0 to 192 of f.
                var arr = new object[193];
                for (var i = 0; i < arr.Length; i++)
                {
                    arr[i] = f[i].Invoke(r);
                }

                return arr;
            }
        }
    }
}
