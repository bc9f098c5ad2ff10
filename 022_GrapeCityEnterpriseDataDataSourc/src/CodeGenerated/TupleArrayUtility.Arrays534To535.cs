/*
 * Builds an object array of 534 or 535 keys from one input row; both fixed-size methods pass their
 * count to one shared loop.
 */
using Fennetix.Data.Common.Abstraction;
using Serilog;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class KeySelectorSet<Tin>
        {
            internal object[] SelectKeys534(Tin r)
            {
                return SelectKeys(r, 534);
            }

            internal object[] SelectKeys535(Tin r)
            {
                return SelectKeys(r, 535);
            }

            private object[] SelectKeys(Tin r, int count)
            {
                var keys = new object[count];
                // Slots are filled in index order, so a count of 535 fills indexes 0 through 534.
                for (int i = 0; i < count; i++)
                {
                    keys[i] = f[i](r);
                }
                return keys;
            }
        }
    }
}
