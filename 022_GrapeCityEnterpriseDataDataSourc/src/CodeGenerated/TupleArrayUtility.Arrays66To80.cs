/*
 * Builds a fixed-length object array from one input value, with one method for each length from 66
 * to 80, all delegating to one shared loop. Each ToValuesN passes its N to InvokeGetters, which
 * stores at slot i the result of calling entry i of f with the input.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ValueGetters<Tin>
        {
            /// <summary>
            /// Allocates exactly count slots and fills them in index order, so slot i always holds
            /// the result for entry i. A count of zero returns an empty array without calling
            /// anything.
            /// </summary>
            private object[] InvokeGetters(Tin r, int count)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ToValues66(Tin r)
            {
                // The fixed length is the only difference between these wrappers; here 66 values
                // are read, indexes 0 to 65.
                return InvokeGetters(r, 66);
            }

            internal object[] ToValues67(Tin r)
            {
                return InvokeGetters(r, 67);
            }

            internal object[] ToValues68(Tin r)
            {
                return InvokeGetters(r, 68);
            }

            internal object[] ToValues69(Tin r)
            {
                return InvokeGetters(r, 69);
            }

            internal object[] ToValues70(Tin r)
            {
                return InvokeGetters(r, 70);
            }

            internal object[] ToValues71(Tin r)
            {
                return InvokeGetters(r, 71);
            }

            internal object[] ToValues72(Tin r)
            {
                return InvokeGetters(r, 72);
            }

            internal object[] ToValues73(Tin r)
            {
                return InvokeGetters(r, 73);
            }

            internal object[] ToValues74(Tin r)
            {
                return InvokeGetters(r, 74);
            }

            internal object[] ToValues75(Tin r)
            {
                return InvokeGetters(r, 75);
            }

            internal object[] ToValues76(Tin r)
            {
                return InvokeGetters(r, 76);
            }

            internal object[] ToValues77(Tin r)
            {
                return InvokeGetters(r, 77);
            }

            internal object[] ToValues78(Tin r)
            {
                return InvokeGetters(r, 78);
            }

            internal object[] ToValues79(Tin r)
            {
                return InvokeGetters(r, 79);
            }

            internal object[] ToValues80(Tin r)
            {
                // This is the longest length in the set: 80 values, indexes 0 to 79.
                return InvokeGetters(r, 80);
            }
        }
    }
}
