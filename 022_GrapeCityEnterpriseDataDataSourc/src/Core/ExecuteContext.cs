/*
 * Compiles a parsed SQL expression tree into a CompiledFunc, which is a delegate plus metadata:
 * input kind, output kind, result type and referred columns. ExecuteContext.MakeFunc dispatches on
 * the node's ExpressionType to a nested context, and each nested context builds its own
 * CompiledFunc. Nodes with children compile them by creating a new ExecuteContext for each child,
 * so recursion always re-enters the top-level dispatcher. Constant inputs are folded at compile
 * time where possible, and row-dependent inputs produce delegates that run once per row. All
 * contexts share the same ExecuteDataContext, which supplies column lookups and cell getters.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow>
        : ExecuteContextBase<TSourceRow>
    {
        /// <summary>
        /// Both arguments go to the base, whose DataContext and Expression properties every nested
        /// context reads when it builds its function.
        /// </summary>
        public ExecuteContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression)
            : base(dataContext, expression)
        { }

        /// <summary>
        /// Picks one nested context per node kind and returns whatever that context builds, without
        /// wrapping it.
        /// </summary>
        public override CompiledFunc MakeFunc()
        {
            IMakeFunc method;
            switch (Expression.Type)
            {
                case ExpressionType.OperationExpression:
                    method = new ExecuteOperationExpContext(this.DataContext, this.Expression);
                    break;
                case ExpressionType.FunctionExpression:
                    method = new ExecuteFunctionExpContext(this.DataContext, this.Expression);
                    break;
                case ExpressionType.ColumnListExpression:
                    method = new ExecuteListExpContext(this.DataContext, this.Expression);
                    break;
                case ExpressionType.ColumnExpression:
                    method = new ExecuteColumnExpContext(this.DataContext, this.Expression);
                    break;
                // A literal needs no row access, so its context is built without the data context.
                case ExpressionType.Literal:
                    method = new ExecuteLiteralExpContext(this.Expression);
                    break;
                case ExpressionType.Parameter:
                    method = new ExecuteParamExpContext(this.DataContext, this.Expression);
                    break;
                case ExpressionType.BetweenExpression:
                    method = new ExecuteBetweenExpContext(this.DataContext, this.Expression);
                    break;
                // Any expression type not listed here compiles to a constant DBNull function
                // instead of raising an error.
                default:
                    method = new ExecuteDBNullExpContext();
                    break;
            }
            return method.MakeFunc();
        }

        /// <summary>
        /// Compiles BETWEEN by rewriting it into other expression nodes rather than evaluating it
        /// directly.
        /// </summary>
        private class ExecuteBetweenExpContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteBetweenExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            /// <summary>
            /// Expects SubExpressions[0] to be the tested value, [1] the lower bound and [2] the
            /// upper bound.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                // Builds (x >= low) AND (x <= high), so both bounds are inclusive; for example, 10
                // BETWEEN 1 AND 10 becomes 10 >= 1 AND 10 <= 10, which is true. The same x node is
                // placed in both comparisons, so it is compiled twice.
                var newExp = new OperationExpression()
                {
                    OperationType = OperationType.Binary,
                    Operator = "AND",
                    SubExpressions = new List<IExpression>()
                    {
                        new OperationExpression()
                        {
                            OperationType = OperationType.Binary,
                            Operator = ">=",
                            SubExpressions = new List<IExpression>
                            {
                                Expression.SubExpressions[0],
                                Expression.SubExpressions[1],
                            }
                        },
                        new OperationExpression()
                        {
                            OperationType = OperationType.Binary,
                            Operator = "<=",
                            SubExpressions = new List<IExpression>
                            {
                                Expression.SubExpressions[0],
                                Expression.SubExpressions[2],
                            }
                        }
                    }
                };
                // The rewritten tree goes back through the top-level dispatcher, which sends the
                // AND node and both comparisons to the operation contexts.
                var processor = new ExecuteContext<TSourceRow>(DataContext, newExp);
                return processor.MakeFunc();
            }
        }

        /// <summary>
        /// Turns a column reference into a per-row cell reader, or compiles the column's inner
        /// expression when the column is itself computed.
        /// </summary>
        private class ExecuteColumnExpContext
            : ExecuteContextBase<TSourceRow>
        {
            public ExecuteColumnExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                var expression = Expression as ColumnExpression;

                // 列是表达式，调用列内的表达式
                if (expression.IsExpression)
                {
                    // Only the first subexpression is compiled, and the column's own name and
                    // table are not used on this path.
                    var processor = new ExecuteContext<TSourceRow>(this.DataContext, this.Expression.SubExpressions[0]);
                    return processor.MakeFunc();
                }

                // The owner identifier prefers the alias, then the table name, then an empty
                // string. For example, alias "t" with table "Orders" gives "t", and table "Orders"
                // with no alias gives "Orders".
                var columnIdentity = new ColumnIdentity()
                {
                    ColumnName = expression.ColumnName,
                    OwnerTableIdentifier = !string.IsNullOrEmpty(expression.TableAlias)
                                           ? expression.TableAlias 
                                           : !string.IsNullOrEmpty(expression.TableName) ? expression.TableName : string.Empty
                };

                // The cell getter is resolved once here, at compile time, and not per row. If the
                // data context has no getter factory, columnValueFunc stays null.
                var columnValueFunc = this.DataContext.MakeFuncGetRowCell == null ? null : this.DataContext.MakeFuncGetRowCell(columnIdentity);
                // The incoming row object is cast to TSourceRow before the getter runs. The result
                // type and the single referred column both come from the data context's column
                // info for this identity.
                return new CompiledFunc()
                {
                    Function = row => columnValueFunc((TSourceRow) row),
                    FunctionInputType = CompiledFunctionInputType.DataRow,
                    FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                    ResultValueType = DataContext.FuncGetColumnInfo(columnIdentity).DataType,
                    ReferredColumns = new HashSet<ColumnInfo>()
                    {
                        this.DataContext.FuncGetColumnInfo(columnIdentity)
                    }
                };
            }
        }

        /// <summary>
        /// Fallback for unrecognised node kinds; it passes null for both the data context and the
        /// expression because it reads neither.
        /// </summary>
        private class ExecuteDBNullExpContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteDBNullExpContext() : base(null, null)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                // Ignores its argument and always yields DBNull.Value, marked as a constant so
                // callers can treat it like a literal.
                return new CompiledFunc()
                {
                    Function = anyObj => DBNull.Value,
                    FunctionInputType = CompiledFunctionInputType.Constant,
                    FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                    ResultValueType = typeof(DBNull)
                };
            }
        }

        /// <summary>
        /// Routes a function call to a category-specific context chosen by the function's name.
        /// </summary>
        private class ExecuteFunctionExpContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteFunctionExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                var funcExp = this.Expression as FunctionExpression;
                var funcName = funcExp.FunctionName;

                // Name lookups ignore case under the invariant culture, so "abs" and "ABS" route
                // the same way. The categories are tried in this order, and the first list that
                // contains the name decides the context.
                if (SqlConstants.AggregationFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var aggregationFunctionContext =
                        new ExecuteAggregationFunctionContext(this.DataContext, funcExp);
                    return aggregationFunctionContext.MakeFunc();
                }
                else if (SqlConstants.MathematicFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var mathematicFunctionContext =
                        new ExecuteMathFunctionContext(DataContext, funcExp);
                    return mathematicFunctionContext.MakeFunc();
                }
                else if (SqlConstants.StringFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var stringFunctionContext =
                        new ExecuteStringFunctionContext(DataContext, funcExp);
                    return stringFunctionContext.MakeFunc();
                }
                else if (SqlConstants.DateTimeFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var dateTimeFunctionContext =
                        new ExecuteDateTimeFunctionContext(DataContext, funcExp);
                    return dateTimeFunctionContext.MakeFunc();
                }
                else if (SqlConstants.AdvancedFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var advancedFunctionContext =
                        new ExecuteAdvancedFunctionContext(DataContext, funcExp);
                    return advancedFunctionContext.MakeFunc();
                }
                else if (SqlConstants.VBFunctions.Contains(funcName, StringComparer.InvariantCultureIgnoreCase))
                {
                    var vbFunctionContext =
                        new ExecuteVBFunctionContext(DataContext, funcExp);
                    return vbFunctionContext.MakeFunc();
                }
                else
                {
                    // A name found in none of the lists raises InvalidFunctionName, with the
                    // offending name attached as info.
                    throw new GcException(GcErrorCode.InvalidFunctionName).AddInfo("FunctionName", funcExp.FunctionName);
                }
            }
        }

        /// <summary>
        /// Compiles a parenthesised list of items, as used on the right side of IN, into a function
        /// that returns a set of values.
        /// </summary>
        private class ExecuteListExpContext
            : ExecuteContextBase<TSourceRow>
        {
            public ExecuteListExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                var listExp = this.Expression as ListExpression;
                // Every item is compiled up front, before any of the checks below inspect the
                // results.
                var funcLst = listExp.SubExpressions
                    .Select(exp => new ExecuteContext<TSourceRow>(this.DataContext, exp).MakeFunc()).ToList();

                // Items that need a DataScope input are rejected outright.
                if (funcLst.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
                {
                    throw new GcException(GcErrorCode.FunctionParametersNotSupportDataScope);
                }

                // A multi-value item is allowed only when it is the list's sole item; for example,
                // a list with one multi-value item and one literal raises
                // ListExpCanOnlyContainOneGroup.
                if (funcLst.Any(f => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
                {
                    if (funcLst.Count() > 1)
                    {
                        throw new GcException(GcErrorCode.ListExpCanOnlyContainOneGroup);
                    }

                    var subExpLst = funcLst.First();
                    // The single multi-value item is evaluated once at compile time with a null
                    // input, and its values are copied into a HashSet, so duplicates are removed
                    // and later calls skip re-evaluation.
                    var arrValues = new HashSet<object>(((IEnumerable)subExpLst.Function(null)).Cast<object>());
                    // The returned delegate ignores its argument and returns the same set instance
                    // on every call. The input kind and output kind are copied from the inner
                    // item, and no referred columns are reported.
                    return new CompiledFunc()
                    {
                        Function = anyObj => arrValues,
                        FunctionInputType = subExpLst.FunctionInputType,
                        FunctionOutputType = subExpLst.FunctionOutputType,
                        ResultValueType = subExpLst.ResultValueType,
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }

                // When every item is a constant, all values are computed now and the common result
                // type is worked out pairwise across the items.
                if (funcLst.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant))
                {
                    var valueStore = new HashSet<object>();
                    Type resultValueType = null;
                    foreach (var add in funcLst)
                    {
                        // Each constant function is called with a null input, since constants do
                        // not read a row.
                        var getValue = add.Function(null);
                        // The first value's runtime type seeds the running result type.
                        if (resultValueType == null)
                        {
                            resultValueType = getValue.GetType();
                        }
                        else
                        {
                            // Each further value's type is matched against the running type. Equal
                            // means the types are already the same, and otherwise destType becomes
                            // the new running type as long as a converter exists.
                            var (converterSide, destType, converter) = DataTypeConverterMatrix.GetCompatibleTypeConverter(resultValueType, 
                                                                                                                        getValue.GetType());
                            if (converterSide != ConverterSide.Equal)
                            {
                                if (converter == null)
                                {
                                    // The reported origin type is the side that lacks a converter:
                                    // the new value's type when the side is Target, otherwise the
                                    // running type.
                                    throw new GcException(GcErrorCode.ExpCantConvertToType)
                                        .AddInfo("OriginType",
                                                 converterSide == ConverterSide.Target ? getValue.GetType() : resultValueType)
                                        .AddInfo("TargetType", destType.Name);
                                }
                                resultValueType = destType;
                            }
                        }

                        // Values are stored as they are and not converted to the final type.
                        // HashSet equality applies, so two boxed Int32 1s collapse into one entry,
                        // but an Int32 1 and an Int64 1 stay separate.
                        valueStore.Add(getValue);
                    }

                    // The set is built once here, and every call returns that same instance
                    // whatever its argument.
                    return new CompiledFunc()
                    {
                        Function = (a) => valueStore,
                        FunctionInputType = CompiledFunctionInputType.Constant,
                        FunctionOutputType = CompiledFunctionOutputType.MultipleValues,
                        ResultValueType = resultValueType
                    };
                }

                // 明细表达式处理      
                {
                    // Mixed or row-dependent items: the running type is seeded with the first
                    // item's type, and the loop below compares that item with itself before moving
                    // to the others.
                    var resultType = funcLst.First().ResultValueType;

                    foreach (var fun in funcLst)
                    {
                        // The running type is unified with each item's result type through the
                        // converter matrix, which returns a side, a destination type and a
                        // converter.
                        var exp1ToExp2Op = DataTypeConverterMatrix.GetCompatibleTypeConverter(resultType, fun.ResultValueType);
                        (var opSide, var destType, var op) = exp1ToExp2Op;

                        // When no converter exists, the error names the type on the side that
                        // would need converting: the running type here, or the item's type in the
                        // next check.
                        if (opSide == ConverterSide.Origin && op == null)
                        {
                            throw new GcException(GcErrorCode.ExpCantConvertToType)
                                .AddInfo("OriginType", resultType)
                                .AddInfo("TargetType", destType.Name);
                        }

                        if (opSide == ConverterSide.Target && op == null)
                        {
                            throw new GcException(GcErrorCode.ExpCantConvertToType)
                                .AddInfo("OriginType", fun.ResultValueType)
                                .AddInfo("TargetType", destType.Name);
                        }

                        // Whatever destination type the matrix chose becomes the running type for
                        // the next item and, at the end, the list's result type.
                        resultType = destType;
                    }

                    // Each row is evaluated by passing it together with all item functions to
                    // DataRowFuncsIteration. The referred columns are the union of every item's
                    // columns.
                    return new CompiledFunc()
                    {
                        Function = row => ExpressionCompilationHelper.DataRowFuncsIteration(row, funcLst),
                        FunctionInputType = CompiledFunctionInputType.DataRow,
                        FunctionOutputType = CompiledFunctionOutputType.MultipleValues,
                        ResultValueType = resultType,
                        ReferredColumns = new HashSet<ColumnInfo>(funcLst.SelectMany(f => f.ReferredColumns))
                    };
                }
            }
        }

        /// <summary>
        /// Compiles a literal into a constant function.
        /// </summary>
        private class ExecuteLiteralExpContext
            : ExecuteContextBase<TSourceRow>
        {
            public ExecuteLiteralExpContext(IExpression expression) : base(null, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                // The literal's value and type are resolved once, at compile time, and the
                // delegate simply returns that captured value.
                var (value, type) = DataTypeHelper.GetLiteralValueAndType(this.Expression as LiteralValueExpression);

                return new CompiledFunc()
                {
                    Function = anyObj => value,
                    FunctionInputType = CompiledFunctionInputType.Constant,
                    FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                    ResultValueType = type
                };
            }
        }

        /// <summary>
        /// Splits operation nodes by arity: Unary goes to the unary context, and every other
        /// OperationType is treated as binary.
        /// </summary>
        private class ExecuteOperationExpContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteOperationExpContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                if ((Expression as OperationExpression).OperationType == OperationType.Unary)
                {
                    var processor = new ExecuteUnaryOperationContext(DataContext, Expression);
                    return processor.MakeFunc();
                }
                else
                {
                    var processor = new ExecuteBinaryOperationContext(this.DataContext, this.Expression);
                    return processor.MakeFunc();
                }
            }
        }

        /// <summary>
        /// Compiles unary +, - and NOT over a single operand.
        /// </summary>
        private class ExecuteUnaryOperationContext
            : ExecuteContextBase<TSourceRow>
        {
            public ExecuteUnaryOperationContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                var operationExp = this.Expression as OperationExpression;
                var op = operationExp.Operator;
                switch (op)
                {
                    // Sign operators are evaluated as 0 op x. For example, -x with x = 7 (Int32)
                    // calls FunctionHelper.Calculate("-", 0, 7).
                    case "-":
                    case "+":
                        {
                            var operand = new ExecuteContext<TSourceRow>(this.DataContext, this.Expression.SubExpressions[0]).MakeFunc();

                            // A sign cannot be applied to a multi-value operand such as a list.
                            if (operand.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                            {
                                throw new GcException(GcErrorCode.ExpCantGetMultipleValue).AddInfo("Operation", operationExp.Operator);
                            }

                            // The zero is converted to the operand's own type so both sides of the
                            // calculation match. Convert.ChangeType throws here if that type
                            // cannot take an Int32 zero.
                            object leftValue = Convert.ChangeType(0, operand.ResultValueType);
                            var leftType = operand.ResultValueType;

                            var rightFunc = operand.Function;
                            var rightType = operand.ResultValueType;

                            var operation = operationExp.Operator;
                            (var resultType, var operatorFunc) = DataTypeConverterMatrix.GetOperationResult(operation, leftType, rightType);

                            if (resultType == null)
                            {
                                throw new GcException(GcErrorCode.InvalidTypeForOperator)
                                       .AddInfo("Operator", operation)
                                       .AddInfo("Type1", leftType.Name)
                                       .AddInfo("Type2", rightType.Name);
                            }

                            var calcFunc = new Func<object, object>(row => FunctionHelper.Calculate(operation, 
                                                                                                    leftValue, 
                                                                                                    rightFunc(row)));

                            // Constant folding: for a constant operand, the calculation runs once
                            // now and the cached result is returned for every call.
                            if (operand.FunctionInputType == CompiledFunctionInputType.Constant)
                            {
                                var cache = calcFunc(null);
                                return new CompiledFunc()
                                {
                                    Function = row => cache,
                                    FunctionInputType = operand.FunctionInputType,
                                    FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                                    ResultValueType = resultType,
                                    ReferredColumns = operand.ReferredColumns
                                };
                            }

                            return new CompiledFunc()
                            {
                                Function = calcFunc,
                                FunctionInputType = operand.FunctionInputType,
                                FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                                ResultValueType = resultType,
                                ReferredColumns = operand.ReferredColumns
                            };
                        }
                    // Logical negation, which requires the operand's declared result type to be
                    // exactly Boolean.
                    case "NOT":
                        {
                            var operand = new ExecuteContext<TSourceRow>(this.DataContext, this.Expression.SubExpressions[0]).MakeFunc();
                            if (operand.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                            {
                                throw new GcException(GcErrorCode.ExpCantGetMultipleValue).AddInfo("Operation", operationExp.Operator);
                            }

                            if (operand.ResultValueType != typeof(Boolean))
                            {
                                throw new GcException(GcErrorCode.ExpressionResultValueTypeMustBeBoolean).AddInfo("Operation", operationExp.Operator);
                            }

                            Func<object, object> calcFunc = (row) =>
                            {
                                // Uses three-valued logic, so a null operand gives DBNull instead
                                // of a Boolean; otherwise the value is converted to Boolean and
                                // inverted, so true becomes false.
                                var cellValue = operand.Function(row);

                                if (FunctionHelper.IsNull(cellValue))
                                {
                                    return DBNull.Value;
                                }

                                return !(Boolean) Convert.ChangeType(cellValue, typeof(Boolean));
                            };

                            // As with the sign operators, a constant operand is evaluated once and
                            // its result is cached.
                            if (operand.FunctionInputType == CompiledFunctionInputType.Constant)
                            {
                                var cache = calcFunc(null);
                                return new CompiledFunc()
                                {
                                    Function = row => cache,
                                    FunctionInputType = operand.FunctionInputType,
                                    FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                                    ResultValueType = typeof(Boolean),
                                    ReferredColumns = operand.ReferredColumns
                                };
                            }

                            return new CompiledFunc()
                            {
                                Function = calcFunc,
                                FunctionInputType = operand.FunctionInputType,
                                FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                                ResultValueType = typeof(Boolean),
                                ReferredColumns = operand.ReferredColumns
                            };
                        }
                    // Any other unary operator raises InvalidExpOperator, with the operator
                    // attached as info.
                    default:
                        throw new GcException(GcErrorCode.InvalidExpOperator).AddInfo("Operator", op);
                }
            }
        }

        private partial class ExecuteBinaryOperationContext
            : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Shares the same data context and expression, which the binary operation handling
            /// reads.
            /// </summary>
            public ExecuteBinaryOperationContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression)
            {
            }

            /// <summary>
            /// Handles null tests that need only the left operand. The operator must be exactly
            /// "IS" or "IS NOT", with the casing compared as written; any other operator returns
            /// false and sets output to null.
            /// </summary>
            private bool TryProcess_IS_NOTIS(string op, CompiledFunc leftCompiledFunc, out CompiledFunc output)
            {
                Func<object, object> getExpResult = null;
                if (op == "IS")
                {
                    // The result is true when the left value counts as null under
                    // FunctionHelper.IsNull, for example for DBNull.
                    getExpResult = row => FunctionHelper.IsNull(leftCompiledFunc.Function(row));
                }
                else if (op == "IS NOT")
                {
                    // The result is the inverse test, true when the left value is present
                    // according to FunctionHelper.IsNotNull.
                    getExpResult = row => FunctionHelper.IsNotNull(leftCompiledFunc.Function(row));
                }

                if (getExpResult != null)
                {
                    // The result is always Boolean and single-valued. Its input kind and referred
                    // columns come from the left operand, so a constant left side stays constant
                    // but is not folded here.
                    output = new CompiledFunc()
                    {
                        Function = getExpResult,
                        FunctionInputType = leftCompiledFunc.FunctionInputType,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(Boolean),
                        ReferredColumns = leftCompiledFunc.ReferredColumns
                    };
                    return true;
                }

                output = null;
                return false;
            }

        }

    }


}
