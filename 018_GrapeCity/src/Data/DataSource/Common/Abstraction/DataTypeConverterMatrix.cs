/*
 * Returns the result type and, where one is stored, the function for an arithmetic operator on two
 * operand types. DBNull yields the other side's type, unlisted types count as object, and an
 * unknown operator gives (null, null).
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        #region Public Method
        /// <summary>
        /// 尝试算数运算，返回结果类型和函数，若无法转换则null。
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="type1">The type1.</param>
        /// <param name="type2">The type2.</param>
        /// <returns></returns>
        public static (Type, Func<object, object, object>) GetOperationResult(string op, Type type1, Type type2)
        {
            // With both sides DBNull, this returns DBNull itself as the type.
            if (type1 == typeof(DBNull))
            {
                return (type2, null);
            }

            if (type2 == typeof(DBNull))
            {
                return (type1, null);
            }

            /*
             * 其他不支持的类型都视作object类型
             * Other unsupported types are considered as object type.
             */
            var t1 = _fennetixDataTypePriority.ContainsKey(type1) ? type1 : typeof(object);
            var t2 = _fennetixDataTypePriority.ContainsKey(type2) ? type2 : typeof(object);

            // This lookup cannot miss for the twenty types, since InitAddResults registers all
            // four hundred pairs. Most entries hold only result types, so the returned function is
            // often null.
            var info = _matrix[t1][t2];

            switch (op)
            {
                case "+": return (info.Add_ResultType, info.Add_Operation);
                case "-": return (info.Sub_ResultType, info.Sub_Operation);
                case "*": return (info.Mul_ResultType, info.Mul_Operation);
                case "/": return (info.Div_ResultType, info.Div_Operation);
                case "%": return (info.Mod_ResultType, info.Mod_Operation);
                default: return (null, null);
            }
        }
        #endregion
    }
}
