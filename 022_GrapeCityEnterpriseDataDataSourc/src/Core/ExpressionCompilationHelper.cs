/*
 * Turns a function call in an expression into a delegate that runs on each row. MatchSignature
 * picks a FunctionDef whose parameters fit the compiled arguments. BindParameters uses
 * WrapParamFunc to make each argument a (delegate, isRequired) pair that converts types and maps
 * null or DBNull. A Signature overload adapts a typed implementation to those pairs, and
 * BuildResultFunc packages the result as a CompiledFunc. Constant inputs are evaluated once on a
 * null row and cached, both per argument and for the whole result.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    /// <summary>
    /// Base for nodes that compile one expression: the constructor stores the shared data context
    /// and the node's expression, and each subclass implements MakeFunc to return the node's
    /// CompiledFunc.
    /// </summary>
    internal abstract class ExecuteContextBase<TSouceRow> : IMakeFunc
    {
        protected ExecuteDataContext<TSouceRow> DataContext { get; private set; }

        protected IExpression Expression { get; private set; }

        public ExecuteContextBase(ExecuteDataContext<TSouceRow> dataContext, IExpression expression)
        {
            DataContext = dataContext;
            Expression = expression;
        }

        public abstract CompiledFunc MakeFunc();
    }

    internal static class ExpressionCompilationHelper
    {

        private static Random _rnd = new Random();
        /// <summary>
        /// Builds eight characters from code points 97 through 122, the lowercase ASCII letters,
        /// using the one Random instance shared by every call. The result is random rather than
        /// guaranteed distinct.
        /// </summary>
        public static string MakeShortGuid()
        {
            var result = new string(Enumerable.Range(0, 8).Select(i => (char)_rnd.Next(97, 123)).ToArray());
            return result;
        }

        /// <summary>
        /// Unions the ReferredColumns of all argument functions. Null or empty sets are skipped,
        /// duplicates collapse according to ColumnInfo equality, and an empty list yields an empty
        /// set. BuildResultFunc calls this for results that are not constant.
        /// </summary>
        public static HashSet<ColumnInfo> CombineReferredColumns(List<CompiledFunc> innerCompiledFuncs)
        {
            var dict = new HashSet<ColumnInfo>();
            foreach (var compiledFunc in innerCompiledFuncs)
            {
                if (compiledFunc.ReferredColumns != null && compiledFunc.ReferredColumns.Any())
                {
                    foreach (var columnInfo in compiledFunc.ReferredColumns)
                    {
                        dict.Add(columnInfo);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Lazily yields each function's result for the given row, in list order. Nothing runs
        /// until the sequence is enumerated, and enumerating it again evaluates every function
        /// again.
        /// </summary>
        public static IEnumerable<object> DataRowFuncsIteration(object row, IEnumerable<CompiledFunc> funcList)
        {
            foreach (var compiledFunc in funcList)
            {
                yield return compiledFunc.Function(row);
            }
        }

        /// <summary>
        /// Says whether type1 may be passed where type2 is expected during MatchSignature's
        /// conversion pass. String to any enum and DBNull to string are accepted directly; any
        /// other pair depends on DataTypeConverterMatrix having a converter.
        /// </summary>
        public static bool CanConvertTo(Type type1, Type type2)
        {
            if (type1 == typeof(string) && type2.IsEnum)
            {
                return true;
            }
            if (type1 == typeof(DBNull) && type2 == typeof(string))
            {
                return true;
            }
            return DataTypeConverterMatrix.GetConverter(type1, type2) != null;
        }

        /// <summary>
        /// Picks the replacement for a null or DBNull argument, checked in order: NullValueAsFalse
        /// gives false; otherwise AllowNullValue without DefaultNullValueIsDBNull gives null;
        /// anything else gives DBNull.Value. The flags are nullable, and comparing with true treats
        /// an unset flag as false.
        /// </summary>
        private static object NullValueFor(ParameterDef parameterDef)
        {
            if (parameterDef.NullValueAsFalse == true) return false;
            if (parameterDef.AllowNullValue == true && parameterDef.DefaultNullValueIsDBNull != true) return null;
            return DBNull.Value;
        }

        /// <summary>
        /// Builds the per-row delegate for one argument: run the argument's function on the row,
        /// convert the result to convertToType, and replace null or DBNull as the parameter
        /// definition says. Unsupported type pairs throw GcException while the delegate is built,
        /// not when rows are processed.
        /// </summary>
        public static Func<object, object> WrapParamFunc(CompiledFunc parameterFunc, Type convertToType, bool enableConstantCache, ParameterDef parameterDef, bool inputIsMultiValue = false)
        {
            Func<object, object> cellConverter;

            var resultType = parameterFunc.ResultValueType;
            // An argument typed DBNull gets a fixed value and its function is never run. With
            // AllowNullValue set, DefaultNullValueIsDBNull is not consulted: an array target gets
            // an empty array of its element type, NullValueAsFalse gives false, and otherwise the
            // value is null.
            if (resultType == typeof(DBNull))
            {
                if (parameterDef.AllowNullValue != null && parameterDef.AllowNullValue.Value)
                {
                    if (convertToType.IsArray)
                    {
                        var emptyValue = Array.CreateInstance(convertToType.GetElementType(), 0);
                        return c => emptyValue;
                    }
                    else if (parameterDef.NullValueAsFalse == true)
                    {
                        return c => false;
                    }
                    else
                    {
                        return c => null;
                    }
                }
                // Without AllowNullValue the fixed value is false when NullValueAsFalse is set,
                // else DBNull.Value.
                return parameterDef.NullValueAsFalse == true
                    ? (c => false)
                    : (c => DBNull.Value);
            }

            // A multi-valued argument reports its element type, so it is turned into the matching
            // array type before comparison. For example, int elements become int[], which then
            // equals an int[] target.
            if (parameterFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
            {
                resultType = Array.CreateInstance(resultType, 0).GetType();
            }

            // Matching types pass values through unchanged. The nested branches only choose the
            // null replacement, and each branch gives the same value NullValueFor would.
            if (resultType == convertToType)
            {
                if (parameterDef.AllowNullValue == true)
                {
                    if (parameterDef.DefaultNullValueIsDBNull == true)
                    {
                        if (parameterDef.NullValueAsFalse == true)
                        {
                            cellConverter = c => { return c == null || c == DBNull.Value ? false : c; };
                        }
                        else
                        {
                            cellConverter = c => { return c == null || c == DBNull.Value ? DBNull.Value : c; };
                        }
                    }
                    else
                    {
                        if (parameterDef.NullValueAsFalse == true)
                        {
                            cellConverter = c => { return c == null || c == DBNull.Value ? false : c; };
                        }
                        else
                        {
                            cellConverter = c => { return c == null || c == DBNull.Value ? null : c; };
                        }
                    }
                }
                else
                {
                    if (parameterDef.NullValueAsFalse == true)
                    {
                        cellConverter = c => { return c == null || c == DBNull.Value ? false : c; };
                    }
                    else
                    {
                        cellConverter = c => { return c == null || c == DBNull.Value ? DBNull.Value : c; };
                    }
                }
            }
            else if (convertToType.IsEnum)
            {
                // Enum targets accept only int results, mapped with Enum.ToObject, or string
                // results, parsed by name ignoring case, so "red" becomes a member named Red.
                // Enum.Parse throws at row time for a name the enum lacks. Any other source type
                // throws EXPRESSION_PARAMETER_CANT_CONVERT now.
                if (resultType == typeof(int))
                {
                    cellConverter = c => c == null || c == DBNull.Value ? NullValueFor(parameterDef) : Enum.ToObject(convertToType, (int)c);
                }
                else if (resultType == typeof(string))
                {
                    cellConverter = c => c == null || c == DBNull.Value ? NullValueFor(parameterDef) : Enum.Parse(convertToType, (string)c, true);
                }
                else
                {
                    throw new GcException(EXPRESSION_PARAMETER_CANT_CONVERT)
                        .AddInfo("OriginType", resultType.Name)
                        .AddInfo("TargetType", convertToType.Name);
                }
            }
            else
            {
                Func<object, object> converter;
                // A single value needs a converter from DataTypeConverterMatrix, and its absence
                // is a type mismatch. Multi-valued arguments get the identity, so their array
                // elements are not converted here.
                if (parameterFunc.FunctionOutputType == CompiledFunctionOutputType.SingleValue)
                {
                    converter = DataTypeConverterMatrix.GetConverter(resultType, convertToType);
                    if (converter == null)
                    {
                        throw new GcException(EXPRESSION_TYPE_MISMATCH)
                            .AddInfo("Type1", resultType.Name)
                            .AddInfo("Type2", convertToType.Name);
                    }
                }
                else
                {
                    converter = o => o;
                }

                // The null mapping mirrors the pass-through branch above; non-null values go
                // through the converter.
                if (parameterDef.AllowNullValue == true)
                {
                    if (parameterDef.DefaultNullValueIsDBNull == true)
                    {
                        if (parameterDef.NullValueAsFalse == true)
                        {
                            cellConverter = c => c == null || c == DBNull.Value ? false : converter(c);
                        }
                        else
                        {
                            cellConverter = c => c == null || c == DBNull.Value ? DBNull.Value : converter(c);
                        }
                    }
                    else 
                    {
                        if (parameterDef.NullValueAsFalse == true)
                        {
                            cellConverter = c => c == null || c == DBNull.Value ? false : converter(c);
                        }
                        else
                        {
                            cellConverter = c => c == null || c == DBNull.Value ? null : converter(c);
                        }
                    }
                }
                else
                {
                    if (parameterDef.NullValueAsFalse == true)
                    {
                        cellConverter = c => c == null || c == DBNull.Value ? false : converter(c);
                    }
                    else
                    {
                        cellConverter = c => c == null || c == DBNull.Value ? DBNull.Value : converter(c);
                    }
                }
            }

            // With caching enabled and a constant argument, the conversion runs once now on a null
            // row, and every call returns that same object. Conversion failures for constants
            // therefore surface while building.
            if (enableConstantCache && parameterFunc.FunctionInputType == CompiledFunctionInputType.Constant)
            {
                var cacheResult = cellConverter(parameterFunc.Function(null));
                return o => cacheResult;
            }

            // Otherwise the argument function and the conversion run on every row.
            return o => cellConverter(parameterFunc.Function(o));
        }

        /// <summary>
        /// Returns one (delegate, isRequired) pair per parameter definition, in definition order.
        /// isRequired is true unless AllowNullValue is set. The Signature adapters use it to return
        /// DBNull, without calling the implementation, when that argument is null or DBNull.
        /// innerCompiledFuncs must hold an argument for every Required parameter, as any definition
        /// accepted by MatchSignature does, or indexing at that position fails.
        /// </summary>
        public static (Func<object, object> func, bool isRequired)[] BindParameters(List<ParameterDef> parameterDefs, List<CompiledFunc> innerCompiledFuncs, bool enableConstantCache = true)
        {
            var paramConverters = new (Func<object, object> func, bool isRequired)[parameterDefs.Count];
            for (var i = 0; i < parameterDefs.Count; i++)
            {
                if (parameterDefs[i].Type == ParameterType.Required)
                {
                    paramConverters[i] = (
                        WrapParamFunc(innerCompiledFuncs[i], parameterDefs[i].ExpectingType, enableConstantCache, parameterDefs[i]),
                        parameterDefs[i].AllowNullValue != true);
                }
                else if (parameterDefs[i].Type == ParameterType.Optional)
                {
                    // An omitted optional argument falls back to the definition's
                    // DefaultValueFunc, which is used as is, with no conversion or null mapping.
                    if (i < innerCompiledFuncs.Count)
                    {
                        paramConverters[i] = (
                            WrapParamFunc(innerCompiledFuncs[i], parameterDefs[i].ExpectingType, enableConstantCache, parameterDefs[i]),
                            parameterDefs[i].AllowNullValue != true);
                    }
                    else
                    {
                        paramConverters[i] = (parameterDefs[i].DefaultValueFunc, parameterDefs[i].AllowNullValue != true);
                    }
                }
                else if (parameterDefs[i].Type == ParameterType.Params)
                {
                    // A Params parameter consumes every argument from position i to the end. For
                    // example, with definitions [Required, Params] and four arguments, index 0 is
                    // bound normally, and the array has size 3, filled from arguments 1 to 3, each
                    // converted to the element type.
                    var arrayElementType = parameterDefs[i].ExpectingType.GetElementType();
                    if (i < innerCompiledFuncs.Count)
                    {
                        var size = innerCompiledFuncs.Count - i;
                        // ToArray runs the Select at once, so the lambda reads loop variable i
                        // before it advances. The row delegates below capture only locals declared
                        // in this iteration.
                        var innerFuncs = Enumerable.Range(i, size).Select(n =>
                            (WrapParamFunc(innerCompiledFuncs[n], arrayElementType, enableConstantCache, parameterDefs[i]),
                                parameterDefs[i].AllowNullValue != true)).ToArray();
                        // With AllowNullValue, null or DBNull elements are stored as null or
                        // DBNull according to DefaultNullValueIsDBNull, and the array is always
                        // built.
                        if (parameterDefs[i].AllowNullValue == true)
                        {
                            var defaultNull = parameterDefs[i].DefaultNullValueIsDBNull == true ? DBNull.Value : null;
                            paramConverters[i] = (o =>
                            {
                                var arr = Array.CreateInstance(arrayElementType, size);
                                for (var j = 0; j < size; j++)
                                {
                                    var item = innerFuncs[j].Item1(o);
                                    if (item == null || item == DBNull.Value)
                                    {
                                        arr.SetValue(defaultNull, j);
                                    }
                                    else
                                    {
                                        arr.SetValue(item, j);
                                    }
                                }
                                return arr;
                            }, true);
                        }
                        else
                        {
                            // Without AllowNullValue, the first null or DBNull element makes the
                            // whole argument DBNull and skips the remaining elements. The true
                            // flag then lets the Signature adapter short-circuit on it.
                            paramConverters[i] = (o =>
                            {
                                var arr = Array.CreateInstance(arrayElementType, size);
                                for (var j = 0; j < size; j++)
                                {
                                    var item = innerFuncs[j].Item1(o);
                                    if (item == null || item == DBNull.Value)
                                    {
                                        return DBNull.Value;
                                    }
                                    arr.SetValue(item, j);
                                }
                                return arr;
                            }, true);
                        }
                    }
                    else
                    {
                        // When no arguments reach the Params slot, every row gets the same empty
                        // array of the element type.
                        var emptyArray = Array.CreateInstance(arrayElementType, 0);
                        paramConverters[i] = (o => emptyArray, true);
                    }
                }
            }
            return paramConverters;
        }

        /// <summary>
        /// Returns the first definition, in the order given, that accepts the arguments under
        /// strict type rules. Only when none does is the first one accepted with conversions
        /// allowed returned. When both passes fail it throws EXPRESSION_FUNCTION_SIGNATURE_MISSING,
        /// listing every signature in brackets.
        /// </summary>
        public static FunctionDef MatchSignature(string funcName, List<CompiledFunc> innerCompiledFuncs, params FunctionDef[] funcDefs)
        {
            var suitableFunc = funcDefs.FirstOrDefault(f => IsFuncDefMatch(f))
                               ?? funcDefs.FirstOrDefault(f => IsFuncDefMatch(f, true));

            if (suitableFunc == null)
            {
                var sigs = funcDefs.Select(f => "[" + f.Signature + "]").ToArray();
                throw new GcException(EXPRESSION_FUNCTION_SIGNATURE_MISSING)
                    .AddInfo("FunctionName", funcName)
                    .AddInfo("FunctionSignature", sigs);
            }

            return suitableFunc;

            // Tests one definition: first the argument count against the parameter count, then
            // each parameter's type in order.
            bool IsFuncDefMatch(FunctionDef funcDef, bool allowConvert = false)
            {
                // 如果有剩余的参数，且没有params 参数定义
                if (innerCompiledFuncs.Count > funcDef.Parameters.Count)
                {
                    if (funcDef.Parameters.Any(p => p.Type == ParameterType.Params) == false)
                    {
                        return false;
                    }
                }

                // Fewer arguments than parameters pass this check if any parameter is Optional or
                // Params. The loop below still fails a Required parameter that has no argument.
                if (innerCompiledFuncs.Count < funcDef.Parameters.Count)
                {
                    if (funcDef.Parameters.Any(p => p.Type == ParameterType.Optional || p.Type == ParameterType.Params) == false)
                    {
                        return false;
                    }
                }
                
                // Decides whether argument type t1 fits expected type t2. In both passes, equal
                // types, a DBNull argument or an object target fit. The strict pass also accepts
                // string for an enum, and the conversion pass defers to CanConvertTo.
                Func<Type, Type, bool> typeComparer = (t1, t2) =>
                {
                    if (t1 == t2 || t1 == typeof(DBNull))
                        return true;
                    //如果是空类型，可接受任意类型
                    if (t2 == typeof(object))
                        return true;
                    if (allowConvert == false)
                    {
                        if ((t1 == typeof(string) && t2.IsEnum) ||
                            (t1 == typeof(DBNull) && t2 == typeof(string)))
                            return true;
                        return false;
                    }
                    else
                    {
                        return CanConvertTo(t1, t2);
                    }
                };

                for (var n = 0; n < funcDef.Parameters.Count; n++)
                {
                    var paramDef = funcDef.Parameters[n];
                    if (innerCompiledFuncs.Count > n)
                    {
                        // For a Params slot only the argument at this position is compared with
                        // the element type; arguments after it are not compared here.
                        if (paramDef.Type == ParameterType.Params)
                        {
                            if (typeComparer(innerCompiledFuncs[n].ResultValueType,
                                    paramDef.ExpectingType.GetElementType()) == false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            var compiledFunc = innerCompiledFuncs[n];

                            if (compiledFunc.FunctionOutputType == CompiledFunctionOutputType.SingleValue)
                            {
                                if (typeComparer(innerCompiledFuncs[n].ResultValueType, paramDef.ExpectingType) == false)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // A multi-valued argument that meets an object[] target, or an
                                // array whose element type fits, ends the test with success at
                                // once, so later parameters are not checked.
                                if (paramDef.ExpectingType == typeof(object[]))
                                {
                                    // 接受任意类型数组作为输入
                                    return true;
                                }
                                // 输出是数组， 检查元素是否匹配
                                if (paramDef.ExpectingType.IsArray && typeComparer(compiledFunc.ResultValueType,
                                        paramDef.ExpectingType.GetElementType()) == true)
                                {
                                    return true;
                                }

                                // Otherwise the argument's array type is compared as a whole, for
                                // example int[] for int elements against the expected type.
                                var t = Array.CreateInstance(compiledFunc.ResultValueType, 0).GetType();
                                if (typeComparer(t, paramDef.ExpectingType) == false)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing argument is acceptable only for Optional or Params parameters.
                        if (paramDef.Type == ParameterType.Required)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Wraps an implementation delegate as a CompiledFunc. A constant input is evaluated once
        /// on a null row and that result is returned for every row, with no referred columns.
        /// Otherwise the referred columns are the union of the arguments' columns. An array result
        /// type is reported as MultipleValues of its element type, so string[] becomes
        /// MultipleValues of string.
        /// </summary>
        public static CompiledFunc BuildResultFunc(FunctionDef funcDef, Func<object, object> func, List<CompiledFunc> innerCompiledFuncs, CompiledFunctionInputType overallInputType)
        {
            var resultTye = funcDef.ResultValueType;


            Func<object, object> funcAfterConstantCached = func;
            if (overallInputType == CompiledFunctionInputType.Constant)
            {
                var cacheResult = func(null);
                funcAfterConstantCached = o => cacheResult;
            }

            var newCompiledFunc = new CompiledFunc
            {
                Function = funcAfterConstantCached,
                FunctionInputType = overallInputType,
                FunctionOutputType = resultTye.IsArray ? CompiledFunctionOutputType.MultipleValues : CompiledFunctionOutputType.SingleValue,
                ResultValueType = resultTye.IsArray ? resultTye.GetElementType() : resultTye,
                ReferredColumns = overallInputType == CompiledFunctionInputType.Constant ? new HashSet<ColumnInfo>() : CombineReferredColumns(innerCompiledFuncs)
            };

            return newCompiledFunc;
        }

        /// <summary>
        /// Casts a boxed value to T. A mismatched type throws InvalidCastException, and a null cast
        /// to a non-nullable value type throws NullReferenceException.
        /// </summary>
        public static Func<object, T> CreateConversionFunc<T>()
        {
            return o => (T)o;
        }

        /// <summary>
        /// Each Signature overload turns a typed implementation into a factory: given the bound
        /// pairs from BindParameters, it returns the row delegate. This overload ignores the pairs
        /// and the row and calls the implementation on every invocation. Any caching of the result
        /// comes from BuildResultFunc.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<TResult>(Func<TResult> funcImpl)
        {
            return
                paramFuncs =>
                    o => funcImpl();
        }

        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, TResult>(Func<T1, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    
                    return o =>
                    {
                        // A null or DBNull value for an argument flagged required returns DBNull
                        // without calling the implementation.
                        var r0 = paramFuncs[0].Item1(o);
                        if (paramFuncs[0].Item2)
                        {
                            if (r0 == null || r0 == DBNull.Value)
                            {
                                return DBNull.Value;
                            }
                        }
                        return funcImpl(cast0(r0));
                    };
                };
        }

        /// <summary>
        /// Arguments are evaluated left to right. For example, if the first is flagged required and
        /// yields DBNull, DBNull is returned and the second is never evaluated. paramFuncs needs at
        /// least two entries.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, T2, TResult>(Func<T1, T2, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    
                    return o =>
                    {
                        var r = new object[2];
                        for (var i = 0; i < 2; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]));
                    };
                };
        }

        /// <summary>
        /// Same pattern for three arguments: evaluate each in order, stop with DBNull on a missing
        /// required one, then cast each value and call.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    var cast2 = CreateConversionFunc<T3>();
                    return o =>
                    {
                        var r = new object[3];
                        for (var i = 0; i < 3; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]), cast2(r[2]));
                    };
                };
        }

        /// <summary>
        /// Four-argument form of the same pattern; paramFuncs must have at least four entries.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    var cast2 = CreateConversionFunc<T3>();
                    var cast3 = CreateConversionFunc<T4>();
                    return o =>
                    {
                        var r = new object[4];
                        for (var i = 0; i < 4; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]), cast2(r[2]), cast3(r[3]));
                    };
                };
        }

        /// <summary>
        /// Five-argument form; each value is cast to its declared type only after all five have
        /// been evaluated and checked.
        /// </summary>
        public static Func<(Func<object, object>, bool)[],Func<object, object>> Signature<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    var cast2 = CreateConversionFunc<T3>();
                    var cast3 = CreateConversionFunc<T4>();
                    var cast4 = CreateConversionFunc<T5>();
                    return o =>
                    {
                        var r = new object[5];
                        for (var i = 0; i < 5; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]), cast2(r[2]), cast3(r[3]), cast4(r[4]));
                    };
                };
        }

        /// <summary>
        /// Six-argument form of the same sequence: evaluate, check, cast and call.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    var cast2 = CreateConversionFunc<T3>();
                    var cast3 = CreateConversionFunc<T4>();
                    var cast4 = CreateConversionFunc<T5>();
                    var cast5 = CreateConversionFunc<T6>();
                    return o =>
                    {
                        var r = new object[6];
                        for (var i = 0; i < 6; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]), cast2(r[2]), cast3(r[3]), cast4(r[4]), cast5(r[5]));
                    };
                };
        }

        /// <summary>
        /// Seven-argument form, the largest arity these overloads offer.
        /// </summary>
        public static Func<(Func<object, object>, bool)[], Func<object, object>> Signature<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, TResult> funcImpl)
        {
            return
                paramFuncs =>
                {
                    var cast0 = CreateConversionFunc<T1>();
                    var cast1 = CreateConversionFunc<T2>();
                    var cast2 = CreateConversionFunc<T3>();
                    var cast3 = CreateConversionFunc<T4>();
                    var cast4 = CreateConversionFunc<T5>();
                    var cast5 = CreateConversionFunc<T6>();
                    var cast6 = CreateConversionFunc<T7>();

                    return o =>
                    {
                        var r = new object[7];
                        for (var i = 0; i < 7; i++)
                        {
                            var f = paramFuncs[i].Item1(o);
                            if (paramFuncs[i].Item2)
                            {
                                if (f == null || f == DBNull.Value)
                                {
                                    return DBNull.Value;
                                }
                            }
                            r[i] = f;
                        }
                        return funcImpl(cast0(r[0]), cast1(r[1]), cast2(r[2]), cast3(r[3]), cast4(r[4]), cast5(r[5]), cast6(r[6]));
                    };
                };
        }

    }
}
