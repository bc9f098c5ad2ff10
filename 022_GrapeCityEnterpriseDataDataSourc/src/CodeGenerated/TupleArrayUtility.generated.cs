using GrapeCity.Enterprise.Data.SqlParser;
using System.Linq.Expressions;

//===============================================================================
// File: TupleArrayUtility.generated.cs
//
// Description:
//   The matching class to convert the specified matrix in a tuple array.
//===============================================================================

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// The library to convert a table in a code.
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Builds a new array on every call, so a returned row is never overwritten by a later
            /// row.
            /// </summary>
            internal object[] gra(Tin r)
            {
                var row = new object[621];
                for (int i = 0; i < row.Length; i++)
                {
                    // Index i of f fills slot i, so f needs at least 621 entries or this throws
                    // IndexOutOfRangeException.
                    row[i] = f[i](r);
                }
                return row;
            }
        }
    }
}
