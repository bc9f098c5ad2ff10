/*
 * Extension helpers for a table-valued function query: they decide whether its arguments depend on
 * row context, pick its function definition, work out its output columns, and evaluate it once
 * with constant inputs into a table. EvaluateStaticQuery compiles each argument, matches a
 * signature, checks the WITH schema rule and binds parameters. It then runs the implementation and
 * wraps the rows in a BasicTable named by the caller. The private IsContextual overloads walk the
 * argument expression tree recursively.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal static class TableValuedFunctionQueryExtensions
    {
        public static bool IsContextual(this TableValuedFunctionQuery tvfQuery)
        {
            return IsContextual(tvfQuery.FunctionExpression.SubExpressions);
        }

        public static TableValuedFunctionDef MatchFunctionDefinition(this TableValuedFunctionQuery tvfQuery)
        {
            // The first definition registered under the name is used whatever the arguments are,
            // unlike EvaluateStaticQuery, which matches a signature.
            return TableValuedFunctions.GetFunctionDefs(tvfQuery.FunctionExpression.FunctionName)[0];
        }

        public static ColumnInfo[] DeterminReturnedColumns(this TableValuedFunctionQuery tvfQuery)
        {
            var parameters = tvfQuery.FunctionExpression.SubExpressions?.ToList().AsReadOnly();
            var parameterContext = new TableValuedFunctionParameterContext(tvfQuery.WithColumnDefs, parameters);
            return tvfQuery.MatchFunctionDefinition().FuncDeterminReturnedColumns(parameterContext);
        }

        public static TableContext EvaluateStaticQuery(this TableValuedFunctionQuery tvfQuery, string outputTableName, GlobalExecuteContext globalExecuteContext)
        {
            var executeDataContext = new ExecuteDataContext<object>
            {
                FuncGetParamValueAndType = globalExecuteContext.ParameterContext?.FuncGetParamValueAndType,
            };
            // A null argument list becomes an empty list, so a call with no arguments still goes
            // through signature matching.
            var compiledArgs = tvfQuery.FunctionExpression.SubExpressions?.Select(exp => new ExecuteContext<object>(executeDataContext, exp).MakeFunc()).ToList() ?? new List<CompiledFunc>();
            var functionName = tvfQuery.FunctionExpression.FunctionName;
            var functionDefs = TableValuedFunctions.GetFunctionDefs(functionName);

            var args = compiledArgs;
            var functionDef = ExpressionCompilationHelper.MatchSignature(functionName, args, functionDefs) as TableValuedFunctionDef;

            // ExplicitSchemaRequirement.One demands at least one WITH column definition and
            // NoSupport forbids any; other requirement values accept either.
            if (functionDef.ExplicitSchemaRequirement is ExplicitSchemaRequirement.One && !tvfQuery.WithColumnDefs.Any())
                throw new GcException(GcErrorCode.TableValuedFunctionRequireSchema).AddInfo("FunctionName", tvfQuery.FunctionExpression.FunctionName);
            if (functionDef.ExplicitSchemaRequirement is ExplicitSchemaRequirement.NoSupport && tvfQuery.WithColumnDefs.Any())
                throw new GcException(GcErrorCode.TableValuedFunctionDoNotAllowSchema).AddInfo("FunctionName", tvfQuery.FunctionExpression.FunctionName);

            var boundParameters = ExpressionCompilationHelper.BindParameters(functionDef.Parameters, args, true);
            var parameterContext = new TableValuedFunctionCompiledParameterContext(tvfQuery.WithColumnDefs, tvfQuery.FunctionExpression.SubExpressions?.ToList(), boundParameters, args);

            var implementFunc = functionDef.Implement(parameterContext);

            // Arguments are treated as constants, so the result function needs no row input.
            var staticResult = ExpressionCompilationHelper.BuildResultFunc(functionDef, implementFunc, args, CompiledFunctionInputType.Constant);

            // The function is called with null because there is no row context; the "as" cast
            // yields null if the result is not a sequence of object arrays.
            var tableContent = staticResult.Function(null) as IEnumerable<object[]>;

            // Columns come from DeterminReturnedColumns, with each one stamped with
            // outputTableName as its owning table.
            var columnInfos = tvfQuery.DeterminReturnedColumns().Select(c => new ColumnInfo { ColumnName = c.ColumnName, DataType = c.DataType, OwnerTableIdentifier = outputTableName }).ToArray();
            var tableContext = new BasicTable(outputTableName, columnInfos, tableContent);
            return tableContext;
        }

        private static bool IsContextual(IEnumerable<IExpression> expressions)
        {
            // Null or empty argument lists count as not contextual.
            if (expressions == null || !expressions.Any())
                return false;
            return expressions.Any(IsContextual);
        }

        private static bool IsContextual(IExpression expression)
        {
            if (expression is null)
                return false;
            if (expression is LiteralValueExpression || expression is ParamExpression)
                return false;
            if (expression is FunctionExpression funcExp)
                return IsContextual(funcExp.SubExpressions);
            if (expression is ColumnExpression columnExp)
            {
                // A column expression with no subexpressions is a bare column reference and so
                // contextual; for example f(a) is contextual while f(1, @p) is not.
                if (columnExp.SubExpressions is null || !columnExp.SubExpressions.Any())
                    return true;
                return IsContextual(columnExp.SubExpressions);
            }
            if (expression is ListExpression listExp)
                return IsContextual(listExp.SubExpressions);
            if (expression is OperationExpression opExp)
                return IsContextual(opExp.SubExpressions);
            // Any other expression kind raises NotSupported instead of being treated as
            // non-contextual.
            throw new GcException(GcErrorCode.NotSupported);
        }
    }
}
