/*
 * Compiles a single expression into a callable evaluator. Compile wraps the text in a one-column
 * select over a placeholder table and parses it. It then compiles that column statically, with the
 * resolver supplying each variable's CLR type, and rejects constant expressions. EvaluatorImpl
 * recompiles the expression over an object[] row. Position i of that row holds the i-th referred
 * variable, so Invoke takes values in VariableInfoList order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Name and CLR type of one variable referred to by a compiled expression.
    /// </summary>
    public class VariableInfo
    {
        public string Name { get; internal set; }
        public Type ClrType { get; internal set; }
    }

    public class ExpressionEvaluator
    {
        private Func<string, Type> _variableDataTypeResolver;
        public ExpressionEvaluator(Func<string, Type> variableDataTypeResolver)
        {
            _variableDataTypeResolver = variableDataTypeResolver;
        }

        public IEvaluator Compile(string expressionText)
        {
            // The expression becomes the single column of a select statement, so the SQL parser
            // and compiler can be reused unchanged.
            string expressionStr = "select " + expressionText + " from defaultTable";
            GcSqlParser sqlParser = new GcSqlParser(null);
            var selectStat = sqlParser.Parse(expressionStr) as SelectStatement;
            // Text such as "a, b" parses to two columns and is rejected here.
            if (selectStat.Columns.Count != 1)
            {
                throw new GcException(GcErrorCode.SyntaxErrorInvalidExpr);
            }

            ColumnExpression columnExpr = selectStat.Columns.First();
            CompiledFunc preCompiledFunc = CompilerHelper.StaticCompile(columnExpr, _variableDataTypeResolver);
            // Constant expressions are rejected, so an evaluator built through Compile always
            // reports IsConstantExpression as false.
            if (preCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
            {
                throw new GcException(GcErrorCode.ExpressionIsConstant);
            }
            return new EvaluatorImpl(preCompiledFunc, columnExpr);
        }

        internal class EvaluatorImpl : IEvaluator
        {
            public EvaluatorImpl(CompiledFunc preCompiledFunc, IExpression expression)
            {

                ResultType=preCompiledFunc.ResultValueType;
                IsConstantExpression = preCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant;
                // The order of the referred columns fixes the order of the values that Invoke
                // expects.
                var variableList = preCompiledFunc.ReferredColumns.Select(ci => new VariableInfo(){Name = ci.ColumnName,ClrType = ci.DataType}).ToList();
                VariableInfoList = variableList.AsReadOnly();
                // Column types come from the variable list, and each column reads the row slot at
                // its variable's index. The index is looked up once, when the getter is built, not
                // on every call.
                CompiledFunc compiledFunc = new ExecuteContext<object[]>(new ExecuteDataContext<object[]>()
                {
                    FuncGetColumnInfo = colIdentity => new ColumnInfo() { ColumnName = colIdentity.ColumnName, DataType = variableList.First(info => info.Name == colIdentity.ColumnName).ClrType ,OwnerTableIdentifier = string.Empty},
                    FuncGetParamValueAndType = null,
                    MakeFuncGetRowCell = colIdentity =>
                    {
                        int i = variableList.FindIndex(v => v.Name == colIdentity.ColumnName);
                        return row => row[i];
                    }
                },expression).MakeFunc();
                _invoker = compiledFunc.Function;
            }

            public IReadOnlyList<VariableInfo> VariableInfoList { get; private set; }

            public Type ResultType { get; private set; }
            public bool IsConstantExpression { get; private set; }


            private Func<object[], object> _invoker;
            /// <summary>
            /// Values are passed by position: with variables [a, b], Invoke(1, 2) evaluates with a
            /// = 1 and b = 2.
            /// </summary>
            public object Invoke(params object[] variableValues)
            {
                return _invoker.Invoke(variableValues);
            }
        }
    }
}
