using System.Data.Common;
using GrapeCity.Enterprise.Data.SqlParser.Semantics;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 建议使用自动生成的隐式方法而不是此类 !!!!!!!!!!
    /// 
    /// 当前类用于临时的临时表的 元组列表到值列表的 转换方法，
    /// 由于 Reflection.Emit 在 IOS AOT 环境下不可用, 故预先生成了部分可能的 动态委托.
    /// Net 运行时仅能访问 当初生成的 唯一 dll, 但是当前dll 需要使用动态委托, 而 Emit 是非常消耗性能的
    /// 因此会使用预生成的 自动生成的 临时类来 代理访问此类(此类并非泛型类) 
    /// 而且 .Net6 安卓AOT 编译器 无法进行 HLD 的 访问 接口的 作用域分析，因此会将所有访问接口的 
    /// 的方法 和 字段 作为出口逃逸，这是 .Net6 AOT 编译器的BUG, 会导致较大的多余代码生成（内存占用）。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Evaluates the first 566 getters in f against row r, in index order, one per result
            /// slot. f must hold at least 566 entries, or Invoke past its end throws.
            /// </summary>
            internal object[] gox(Tin r)
            {
                var values = new object[566];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// Same as gox but with 567 slots, so f must hold at least 567 getters.
            /// </summary>
            internal object[] goy(Tin r)
            {
                var values = new object[567];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
