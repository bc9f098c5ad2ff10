/*
 * Builds the delegates that evaluate three kinds of expression in the SQL executor: binary
 * operators, parameter references and named advanced functions. MakeBinaryOperationFunc turns an
 * operator string and the operand types into a two-argument delegate plus its result type. For
 * comparisons it can apply a converter to one operand, and for arithmetic it coerces a lone string
 * operand to the other side's type. InferBinaryOperationResultFunctionInfo merges the input and
 * output kinds of the two operand functions. The parameter context resolves a parameter once
 * through the data context's provider, and the advanced function context compiles its
 * sub-expressions before dispatching on the function name.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        private partial class ExecuteBinaryOperationContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Tries three groups in turn: comparisons, then AND/OR/LIKE, then arithmetic. The
            /// first matching case returns, and an operator that matches nothing reaches the
            /// OperatorNotSupport throw at the end. For example, "&lt;&gt;" with
            /// ConverterSide.RightSide returns a delegate that converts r, then calls NotEqual with
            /// compatibleType.
            /// </summary>
            private (Func<object, object, object>, Type) MakeBinaryOperationFunc(string operate, ConverterSide converterSide, Type compatibleType, Func<object, object> converter, Type leftType, Type rightType)
            {
                //比较运算符
                var operatorCode = operate.ToUpper();
                // Only members of ComparisonOperators enter this block. A member that is none of
                // the six cases falls through to the later switches and throws unless one of them
                // matches it.
                if (SqlConstants.ComparisonOperators.Contains(operatorCode))
                {
                    // The converter is run on each call, on the right value only, while the left
                    // value passes through unchanged.
                    if (converterSide == ConverterSide.RightSide) //转换器应用于右边值
                    {
                        switch (operatorCode)
                        {
                            case "=":
                                // Only Equal and NotEqual receive compatibleType; the ordering
                                // comparisons get the raw or converted values without it.
                                return ((l, r) => FunctionHelper.Equal(l, converter(r), compatibleType), typeof(bool));
                            case "!=":
                            case "<>":
                                return ((l, r) => FunctionHelper.NotEqual(l, converter(r), compatibleType), typeof(bool));
                            case ">":
                                return ((l, r) => FunctionHelper.GreaterThan(l, converter(r)), typeof(bool));
                            case ">=":
                                return ((l, r) => FunctionHelper.GreaterThanOrEqual(l, converter(r)), typeof(bool));
                            case "<":
                                return ((l, r) => FunctionHelper.LessThan(l, converter(r)), typeof(bool));
                            case "<=":
                                return ((l, r) => FunctionHelper.LessThanOrEqual(l, converter(r)), typeof(bool));
                        }
                    }
                    else if (converterSide == ConverterSide.LeftSide) //转换器应用于左边值
                    {
                        switch (operatorCode)
                        {
                            case "=":
                                return ((l, r) => FunctionHelper.Equal(converter(l), r, compatibleType), typeof(bool));
                            case "!=":
                            case "<>":
                                return ((l, r) => FunctionHelper.NotEqual(converter(l), r, compatibleType), typeof(bool));
                            case ">":
                                return ((l, r) => FunctionHelper.GreaterThan(converter(l), r), typeof(bool));
                            case ">=":
                                return ((l, r) => FunctionHelper.GreaterThanOrEqual(converter(l), r), typeof(bool));
                            case "<":
                                return ((l, r) => FunctionHelper.LessThan(converter(l), r), typeof(bool));
                            case "<=":
                                return ((l, r) => FunctionHelper.LessThanOrEqual(converter(l), r), typeof(bool));
                        }
                    }
                    else //转换器应用于两边或不转换
                    {
                        switch (operatorCode)
                        {
                            case "=":
                                return ((l, r) => FunctionHelper.Equal(l, r, compatibleType), typeof(bool));
                            case "!=":
                            case "<>":
                                return ((l, r) => FunctionHelper.NotEqual(l, r, compatibleType), typeof(bool));
                            case ">":
                                return ((l, r) => FunctionHelper.GreaterThan(l, r), typeof(bool));
                            case ">=":
                                return ((l, r) => FunctionHelper.GreaterThanOrEqual(l, r), typeof(bool));
                            case "<":
                                return ((l, r) => FunctionHelper.LessThan(l, r), typeof(bool));
                            case "<=":
                                return ((l, r) => FunctionHelper.LessThanOrEqual(l, r), typeof(bool));
                        }
                    }
                }
                //连接运算符
                switch (operatorCode.ToUpper())
                {
                    case "AND":
                        return ((l, r) => Convert.ToBoolean(l) && Convert.ToBoolean(r), typeof(bool));
                    case "OR":
                        return ((l, r) => Convert.ToBoolean(l) || Convert.ToBoolean(r), typeof(bool));
                    case "LIKE":
                        return ((l, r) => FunctionHelper.Like(l, Convert.ToString(r)), typeof(bool));
                    case "NOT LIKE":
                        return ((l, r) => FunctionHelper.NotLike(l, Convert.ToString(r)), typeof(bool));
                }
                //数学运算符
                Type type;
                // Exactly one operand is a string. The converter from string to the other side's
                // type is looked up once, when the delegate is built, and then applied on every
                // call. The result type is the non-string side. For example, a string left and an
                // int right give type int, with l converted before Add.
                if (leftType == typeof(string) && rightType != typeof(string))
                {
                    type = rightType;
                    var conv = DataTypeConverterMatrix.GetConverter(typeof(string), rightType);
                    switch (operatorCode)
                    {
                        case "+":
                            return ((l, r) => FunctionHelper.Add(conv(l), r), type);
                        case "-":
                            return ((l, r) => FunctionHelper.Sub(conv(l), r), type);
                        case "*":
                            return ((l, r) => FunctionHelper.Mul(conv(l), r), type);
                        case "/":
                            return ((l, r) => FunctionHelper.Div(conv(l), r), type);
                        case "%":
                            return ((l, r) => FunctionHelper.Mod(conv(l), r), type);
                    }
                }
                else if (rightType == typeof(string) && leftType != typeof(string))
                {
                    type = leftType;
                    var conv = DataTypeConverterMatrix.GetConverter(typeof(string), leftType);
                    switch (operatorCode)
                    {
                        case "+":
                            return ((l, r) => FunctionHelper.Add(l, conv(r)), type);
                        case "-":
                            return ((l, r) => FunctionHelper.Sub(l, conv(r)), type);
                        case "*":
                            return ((l, r) => FunctionHelper.Mul(l, conv(r)), type);
                        case "/":
                            return ((l, r) => FunctionHelper.Div(l, conv(r)), type);
                        case "%":
                            return ((l, r) => FunctionHelper.Mod(l, conv(r)), type);
                    }
                }
                else
                {
                    // Reached when both operands are strings or neither is. A null result type
                    // means the pair can't be combined, and the exception names both types. When
                    // the matrix also returns a specialised operation, it is used for whichever of
                    // the five operators is asked for. Otherwise the generic FunctionHelper method
                    // is used.
                    var (resultType, oper) = DataTypeConverterMatrix.GetOperationResult(operatorCode, leftType, rightType); //计算左右两列数据类型进行数学运算后得到的结果数据类型，及运算函数
                    type = resultType;
                    if (type == null) throw new GcException(GcErrorCode.TypeCanNotConvert).AddInfo("Operator", operatorCode).AddInfo("Type1", leftType.Name).AddInfo("Type2", rightType.Name);
                    switch (operatorCode)
                    {
                        case "+":
                            if (oper != null) return (oper, type);
                            return ((l, r) => FunctionHelper.Add(l, r), type);
                        case "-":
                            if (oper != null) return (oper, type);
                            return ((l, r) => FunctionHelper.Sub(l, r), type);
                        case "*":
                            if (oper != null) return (oper, type);
                            return ((l, r) => FunctionHelper.Mul(l, r), type);
                        case "/":
                            if (oper != null) return (oper, type);
                            return ((l, r) => FunctionHelper.Div(l, r), type);
                        case "%":
                            if (oper != null) return (oper, type);
                            return ((l, r) => FunctionHelper.Mod(l, r), type);
                    }
                }
                // Reached for an unknown operator, such as "^", and for a comparison operator
                // outside the six handled cases.
                throw new GcException(GcErrorCode.OperatorNotSupport).AddInfo("Operator", operatorCode);
            }
            /// <summary>
            /// Input kind: a Constant side yields the other side's kind, two Constants stay
            /// Constant, and two non-constant sides must be equal. For example, DataRow with
            /// Constant gives DataRow, while DataRow with DataScope throws. Output kind is
            /// SingleValue when the left side is SingleValue and the right side is SingleValue or
            /// MultipleValues. Any other pairing throws, and that exception carries the input
            /// kinds.
            /// </summary>
            private (CompiledFunctionInputType FunctionInputType, CompiledFunctionOutputType FunctionOutputType) InferBinaryOperationResultFunctionInfo(CompiledFunctionInputType leftInput, CompiledFunctionOutputType leftOutput, CompiledFunctionInputType rightInput, CompiledFunctionOutputType rightOutput)
            {
                var inputType = leftInput == CompiledFunctionInputType.Constant ?
                        (rightInput == CompiledFunctionInputType.Constant ? CompiledFunctionInputType.Constant : rightInput) :
                        (
                            rightInput == CompiledFunctionInputType.Constant ?
                            (leftInput == CompiledFunctionInputType.Constant ? CompiledFunctionInputType.Constant : leftInput) :
                            leftInput == rightInput ? leftInput : throw new GcException(GcErrorCode.OperationUnionDataScopeAndDataRow).AddInfo("LeftExpressionInputType", leftInput.ToString()).AddInfo("RightExpressionInputType", rightInput.ToString())
                        );
                var outputType = leftOutput == CompiledFunctionOutputType.SingleValue && rightOutput == CompiledFunctionOutputType.SingleValue ? CompiledFunctionOutputType.SingleValue :
                    (leftOutput == CompiledFunctionOutputType.SingleValue && rightOutput == CompiledFunctionOutputType.MultipleValues ? CompiledFunctionOutputType.SingleValue :
                    throw new GcException(GcErrorCode.OperationUnionDataScopeAndDataRow).AddInfo("LeftExpressionInputType", leftInput.ToString()).AddInfo("RightExpressionInputType", rightInput.ToString()));
                return (inputType, outputType);
            }
        }

        /// <summary>
        /// Compiles a parameter reference into a function that returns a constant value.
        /// </summary>
        private class ExecuteParamExpContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteParamExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            [SuppressMessage("Style", "IDE0012:Simplify to null coalescing expression")]
            public override CompiledFunc MakeFunc()
            {
                // The checks run in a fixed order: provider present, name non-empty after
                // trimming, '@' prefix. The provider is called only after all three pass, and it
                // receives the trimmed name.
                var paramExp = Expression as ParamExpression;
                if (DataContext.FuncGetParamValueAndType == null) throw new GcException(GcErrorCode.ParamValueAndTypeProviderMistake);
                var paramName = paramExp.ParamName.Trim();
                if (string.IsNullOrEmpty(paramName)) throw new GcException(GcErrorCode.ParamNameIsEmpty);
                if (!paramName.StartsWith("@")) throw new GcException(GcErrorCode.ParamNameMustStartWithAT).AddInfo("ParameterName", paramName);
                var (paramValue, paramType) = DataContext.FuncGetParamValueAndType(paramName);
                Type elementType = null;
                // ResultValueType describes the element type for arrays and the parameter type
                // itself otherwise.
                if (paramType.IsArray)
                {
                    var arrElementType = paramType.GetElementType();
                    // For a non-empty object[], the element type is folded across the items
                    // through the compatible-type matrix, and a null item counts as object. For
                    // example, an int item followed by a double item yields whatever compatible
                    // type the matrix gives for int and double. An empty object[] or a typed array
                    // keeps the declared element type.
                    if (arrElementType == typeof(object) && paramValue is object[] objs && objs.Length > 0)
                    {
                        //获取弱类型数组中元素的共有数据类型
                        Type baseType = null;
                        foreach (var item in objs)
                        {
                            Type itemType = null;
                            if (item == null) itemType = arrElementType;
                            else itemType = item.GetType();
                            if (baseType is null) baseType = itemType;
                            else baseType = DataTypeConverterMatrix.GetCompatibleTypeConverter(baseType, itemType).compatibleType;
                        }
                        elementType = baseType;
                    }
                    else elementType = arrElementType;
                }
                else elementType = paramType;
                // The value is captured when MakeFunc runs and the input argument is ignored, so
                // the parameter is resolved once per compilation, not once per row. An array
                // parameter is reported as MultipleValues.
                return new CompiledFunc
                {
                    Function = anyObj => paramValue,
                    FunctionInputType = CompiledFunctionInputType.Constant,
                    FunctionOutputType = paramType.IsArray ? CompiledFunctionOutputType.MultipleValues : CompiledFunctionOutputType.SingleValue,
                    ResultValueType = elementType
                };
            }
        }

        private partial class ExecuteAdvancedFunctionContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteAdvancedFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
                
            }

            /// <summary>
            /// Lists the JSON token kinds for numbers, booleans, strings, dates, null and URIs.
            /// </summary>
            private static readonly JTokenType[] _tokenTypes = { JTokenType.Float, JTokenType.Integer, JTokenType.Boolean, JTokenType.String, JTokenType.Date, JTokenType.Null, JTokenType.Float, JTokenType.Uri };

            

            public override CompiledFunc MakeFunc()
            {
                
                var advancedFunctionExpression = Expression as FunctionExpression;
                // Each argument gets its own ExecuteContext, so any expression kind can be nested.
                // All arguments are compiled before the name is checked, so an argument error
                // surfaces before FunctionUnrecognized.
                var subFuncs = advancedFunctionExpression.SubExpressions.Select(f => new ExecuteContext<TSourceRow>(DataContext, f).MakeFunc()).ToList();
                var name = advancedFunctionExpression.FunctionName;

                CompiledFunctionInputType advancedFunctionInputType;
                // Any DataScope argument makes the whole call DataScope. If all arguments are
                // Constant it is Constant, which also holds when there are no arguments, because
                // All is true on an empty list. Anything else is DataRow; for example, Constant
                // with DataRow gives DataRow.
                if (subFuncs.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
                    advancedFunctionInputType = CompiledFunctionInputType.DataScope;
                else if (subFuncs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant))
                    advancedFunctionInputType = CompiledFunctionInputType.Constant;
                else
                    advancedFunctionInputType = CompiledFunctionInputType.DataRow;

                // Invariant upper-casing makes the name case-insensitive, while the original
                // spelling is passed on for use in messages.
                switch (name.ToUpperInvariant())
                {
                    case "ARRAY":
                        return MakeFunc_Array(subFuncs, name, advancedFunctionInputType);
                    case "CATEGORY":
                        return MakeFunc_Category(subFuncs, name, advancedFunctionInputType);
                    case "CUSTOMCATEGORY":
                        return MakeFunc_CustomCategory(subFuncs, name, advancedFunctionInputType);
                    case "FISCALYEAR":
                        return MakeFunc_FiscalYear(subFuncs, name, advancedFunctionInputType);
                    case "FISCALMONTH":
                        return MakeFunc_FiscalMonth(subFuncs, name, advancedFunctionInputType);
                    case "FISCALQUARTER":
                        return MakeFunc_FiscalQuarter(subFuncs, name, advancedFunctionInputType);
                    case "JSONVALUE":
                        return MakeFunc_JsonValue(subFuncs, name, advancedFunctionInputType);
                    case "JSONQUERY":
                        return MakeFunc_JsonQuery(subFuncs, name, advancedFunctionInputType);
                    case "GETITEM":
                        return MakeFunc_GetItem(subFuncs, name, advancedFunctionInputType);
                }
                // Reached for any name outside the nine cases above, and the exception reports the
                // name as written.
                throw new GcException(GcErrorCode.FunctionUnrecognized).AddInfo("FunctionName", name);
            }

            
            
        }
    }
}
