/*
 * Compiles one boxing getter per Item property of the tuple type and passes them, with the
 * caller's names, to a TupleArrayConverter that reads each element as an object array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 具名元组数组帮助类，用于将具名元组数组转换为DataTable(通过DataRow,DiplayedRowCount封装)。
    /// 由代码生成工具生成。
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// 获取具名元组数组转换到DataTable的转换器。
        /// </summary>
        /// <typeparam name="Tin">Conver方法传入的具名元组数组类型。</typeparam>
        /// <param name="names">Conver方法传入的具名元组数组的各Item的名称。顺序需要跟数组各Item的顺序保持一致。</param>
        /// <returns>TupleArrayConverter实例。</returns>
        public static TupleArrayConverter<Tin> GetConverter<Tin>(string[] names)
        {
            // Getter i reads property Item{i+1}, so getters follow the order of names.
            List<Func<Tin, object>> getters = new List<Func<Tin, object>>();
            Type tin = typeof(Tin);
            var parameter = Expression.Parameter(tin);

            System.Reflection.PropertyInfo myprop;
            for (int i = 0; i < 812; i++)
            {
                // Tin must expose Item1 through Item812; a missing property gives null, which
                // Expression.Property rejects.
                myprop= tin.GetProperty($@"Item{i+1}");
                
                // Boxing to object lets one delegate type serve every item type.
                getters.Add(Expression.Lambda<Func<Tin, object>>(Expression.Convert(Expression.Property(parameter, myprop), typeof(object)), parameter).Compile());
            }

            var returnValue = new TupleArrayConverter<Tin>(names);
            returnValue.Getters = getters;
            // For element r, values[0] comes from Item1, values[1] from Item2, and so on.
            returnValue.ValuesGetter = r => getters.Take(812).Select(getter => getter(r)).ToArray();
            return returnValue;
        }
    }
}
