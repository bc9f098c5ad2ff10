/*
 * Turns one input value of type Tin into a fixed-length object array, with one method for each
 * width from 170 to 175. Each method allocates an array of its width and fills slot i with the
 * result of invoking f[i] on that same input, so the order of f sets the order of the values in
 * the result.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using GrapeCity.Enterprise.Data.DataSource.Common.Abstraction;
    using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse.ExpressionParse;
    using Serilog;
    using System;
    using System.Collections.Immutable;
    using System.Reflection.Emit;
    using DBNull = System.DBNull;

#pragma warning disable 0653
    public static partial class TupleArrayUtility
    {
        private sealed partial class ReadFunctionClosure<Tin>
        {
            internal object[] Read170(Tin r)
            {
                // The width is fixed for each method, so a caller uses the ReadN that matches how
                // many functions it prepared; f needs at least 170 entries here, and any entries
                // past the 170th are not used.
                var values = new object[170];
                for (int i = 0; i < values.Length; i++)
                {
                    // Every function gets the same r and fills its own slot in order, so f[0]
                    // gives values[0] and f[169] gives values[169]; if any call throws, no array
                    // is returned.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Read171(Tin r)
            {
                var values = new object[171];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Read172(Tin r)
            {
                var values = new object[172];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Read173(Tin r)
            {
                var values = new object[173];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Read174(Tin r)
            {
                var values = new object[174];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Read175(Tin r)
            {
                // This is the same pattern at the largest width: 175 calls, for indexes 0 through
                // 174.
                var values = new object[175];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
#pragma warning restore 0653
}
