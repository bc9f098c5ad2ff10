/*
 * Turns data rows into tuples. CreateValuesGetter631 builds a delegate that runs 631 per-column
 * getters on one row and collects the results into an object array. CreateTupleFromValues then
 * turns such an array into the requested tuple type. IsSupportedTupleType recognises tuple types
 * of one to eight items by name.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region "Methods"

        /// <summary>
        /// The getters list is read only when the returned delegate runs. It needs at least 631
        /// entries, and entries past index 630 are ignored. Each call allocates a new array, so
        /// rows never share one.
        /// </summary>
        private static Func<Tin, object[]> CreateValuesGetter631<Tin>(List<Func<Tin, object>> getters)
        {
            return r =>
            {
                var values = new object[631];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = getters[i].Invoke(r);
                }
                return values;
            };
        }

        #endregion

        #region "Utils"

        private static TupleT CreateTupleFromValues<TupleT>(object[] values)
        {
            var newTupleType = typeof(TupleT);

            // When the target is object[], the same array instance is returned without copying, so
            // later changes to values show through.
            if (newTupleType == typeof(object[]))
            {
                return (TupleT)(object)values;
            }

            var newTupleConstructor = newTupleType.GetConstructors()[0];
            var newTupleConstructorParameters = newTupleConstructor.GetParameters();

            // The name test matches ValueTuple`1 through ValueTuple`8, and the switch picks the
            // call by constructor arity. For example, ValueTuple<int, string, bool> has 3
            // parameters, so only values[0..2] are passed and any extra values are ignored.
            if (newTupleType.Name.StartsWith("ValueTuple`"))
            {
                // ValueTuple 无法将参数作为字段传到argList，那就把构造参数手动展开构造。
                switch (newTupleConstructorParameters.Length)
                {
                    case 1:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0]);
                    case 2:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1]);
                    case 3:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2]);
                    case 4:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2], values[3]);
                    case 5:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2], values[3], values[4]);
                    case 6:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2], values[3], values[4], values[5]);
                    case 7:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2], values[3], values[4], values[5], values[6]);
                    case 8:
                        return (TupleT)Activator.CreateInstance(newTupleType, values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7]);
                    default: throw new InvalidOperationException("参数数量不匹配");
                }
            }
            else
            {
                // Each value becomes a constant typed as the matching constructor parameter, so
                // values.Length must not exceed the parameter count. A value that is not
                // assignable to its parameter type makes Expression.Constant throw.
                var argList = new List<Expression>();
                for (int i = 0; i < values.Length; i++)
                {
                    argList.Add(Expression.Constant(values[i], newTupleConstructorParameters[i].ParameterType));
                }

                var rowParameter = Expression.Parameter(typeof(object[]), "row");
                var newObjectExpr = Expression.New(newTupleConstructor, argList);
                LambdaExpression castObjectExpr = Expression.Lambda(newObjectExpr, rowParameter);

                // The values are baked into the expression as constants, so a new delegate is
                // compiled on every call.
                Delegate castFunc = castObjectExpr.Compile();
                return (TupleT)castFunc.DynamicInvoke(new object[] { values });
            }            
        }

        /// <summary>
        /// Only type.Name is compared, so the namespace and type arguments are not checked. For
        /// example, typeof(Tuple&lt;int, string&gt;).Name is "Tuple`2", which gives 2. For Tuple`8
        /// the count of 8 includes the trailing rest slot. Any other name returns false with
        /// itemCount 0.
        /// </summary>
        private static bool IsSupportedTupleType(Type type, out int itemCount)
        {
            switch (type.Name)
            {
                case "Tuple`1":
                case "ValueTuple`1":
                    itemCount = 1;
                    return true;
                case "Tuple`2":
                case "ValueTuple`2":
                    itemCount = 2;
                    return true;
                case "Tuple`3":
                case "ValueTuple`3":
                    itemCount = 3;
                    return true;
                case "Tuple`4":
                case "ValueTuple`4":
                    itemCount = 4;
                    return true;
                case "Tuple`5":
                case "ValueTuple`5":
                    itemCount = 5;
                    return true;
                case "Tuple`6":
                case "ValueTuple`6":
                    itemCount = 6;
                    return true;
                case "Tuple`7":
                case "ValueTuple`7":
                    itemCount = 7;
                    return true;
                case "Tuple`8":
                case "ValueTuple`8":
                    itemCount = 8;
                    return true;
                default:
                    itemCount = 0;
                    return false;
            }
        }
        
        #endregion
    }
}
