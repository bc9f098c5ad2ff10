/*
 * Builds a delegate that turns a tuple-like value into an object array. It counts the consecutive
 * ItemN properties on the given type, compiles one getter per property, and returns a function
 * that runs the getters in order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// tuple 数据转换
    /// </summary>
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 获取tuple数组转换委托
        /// </summary>
        public static Func<Tin, object[]> GetConvertFunc<Tin>(Type tupleType)
        {
            var getPropFuncs = new List<Func<Tin, object>>();
            var itemCount = 0;
            // Counting stops at the first missing ItemN, so a type without Item1 yields zero
            // getters and empty arrays.
            while (tupleType.GetProperty("Item" + (itemCount + 1)) != null)
            {
                itemCount++;
            }
            for (int i = 1; i <= itemCount; i++)
            {
                var targetProp = tupleType.GetProperty("Item" + i);
                var getFunc = ReflectHelper.CreatePropertyGetFuncLambdaExpression<Tin>(targetProp).Compile();
                getPropFuncs.Add(getFunc);
            }

            return new Func<Tin, object[]>(r =>
            {
                // Array order follows Item1, Item2 and so on.
                return getPropFuncs.ConvertAll(f => f(r)).ToArray();
            });
        }
    }
}
