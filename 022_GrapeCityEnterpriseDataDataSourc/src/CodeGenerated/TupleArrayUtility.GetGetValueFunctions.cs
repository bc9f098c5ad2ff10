/*
 * Compiles, for each given property, a delegate that reads the member of that name from a Tin
 * instance and returns it as object; the list keeps the input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        public static List<Func<Tin, object>> GetGetValueFunctions<Tin>(IEnumerable<PropertyInfo> itemProps)
        {
            var itemArrayElementExprs = itemProps.Select((p, i) =>
            {
                var itemParamExpr = System.Linq.Expressions.Expression.Parameter(typeof(Tin));
                // The member is found on Tin by p.Name, so Expression throws if Tin has no
                // property or field of that name.
                System.Linq.Expressions.Expression itemPropGetExpr = System.Linq.Expressions.Expression.PropertyOrField(itemParamExpr, p.Name);
                Type propType = p.PropertyType;
                if (propType.IsValueType || propType == typeof(string))
                {
                    // Value types need this boxing conversion, since Lambda<Func<Tin, object>>
                    // requires a body reference-assignable to object.
                    itemPropGetExpr = System.Linq.Expressions.Expression.Convert(itemPropGetExpr, typeof(object));
                }
                var propGetter = System.Linq.Expressions.Expression.Lambda<Func<Tin, object>>(itemPropGetExpr, itemParamExpr).Compile(); // r => r.item1;

                return propGetter;
            }).ToList();

            return itemArrayElementExprs;
        }
    }
}
