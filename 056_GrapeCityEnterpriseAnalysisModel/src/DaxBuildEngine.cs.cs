/*
 * Compiles a DaxExpressionItem tree into CompileNode results by dispatching on the expression
 * type. Build is the entry point and the method that recursion goes back through: it checks the
 * context's cache, compiles, rejects a result table with duplicate column names, copies the sort
 * direction and caches the node. Measure and variable references resolve to their defining
 * expressions and are compiled through Build again. Operators and functions are looked up by name
 * in the shared DaxFunctionManager registry, whose builders compile the arguments and then the
 * call itself. Generated entity and attribute names come from the name generator passed in.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal class DaxBuildEngine: DaxExpressionBuilder
    {
        private DaxFunctionManager              _functions;
        private IQueryModelNameGenerator        _nameGenerator;

        internal DaxBuildEngine(IQueryModelNameGenerator nameGenerator)
        {
            _functions = DaxFunctionManager.DaxFunctions;
            _nameGenerator = nameGenerator;
        }

        public override CompileNode Build(IBuildContext buildContext, DaxExpressionItem expr, bool bFilter)
        {
            // Returns null unless the context has UseBuildCache set; in that case, a node compiled
            // earlier in this context for an equal expression is returned unchanged.
            CompileNode result = buildContext.GetQueryNode(expr);
            if (result != null)
                return result;

            result = BuildExpression(expr, buildContext, bFilter);

            QueryTable table = result.QueryTable;
            if (table != null)
            {
                // A result table may not hold two columns with the same name. The error message
                // lists those columns together with the expression's value.
                var duplicateColumns = table.GetDuplicateNameColumns();
                if (duplicateColumns.Count > 0)
                {
                    throw new InvalidOperationException(
                        $"Duplicated columns:[{string.Join(',', duplicateColumns)}] in function {expr.Value}");
                }
            }

            // Set after compiling so that the node stored in the cache carries the expression's
            // sort direction.
            result.IsASC = expr.IsASC;
            
            buildContext.AddQueryNode(expr, result);
            return result;
        }

        private CompileNode BuildExpression(DaxExpressionItem expr, IBuildContext buildContext, bool bFilter)
        {
            switch(expr.Type)
            {
                case DaxExpressionType.EntityName:
                    return BuildTableNameNode(buildContext, expr);

                case DaxExpressionType.MeasureName:
                    return BuildMeasureNameNode(buildContext, expr, bFilter);

                case DaxExpressionType.VariableName:
                    return BuildVariableNameNode(buildContext, expr, bFilter);

                case DaxExpressionType.FunctionName:
                // Operators and unary operators take the same path as functions, because the
                // registry stores operator builders under their names.
                case DaxExpressionType.Operator:
                case DaxExpressionType.UnaryOperator:
                case DaxExpressionType.DaxFunction:
                    return BuildFunction(buildContext, expr, bFilter);

                case DaxExpressionType.Attribute:
                    return BuildAttributeNode(buildContext, expr, bFilter);
                case DaxExpressionType.AllCols:
                    // The all-columns item is passed through as a plain expression typed as
                    // String.
                    return new CompileNode(expr.ToExpression(), DataType.String);
                case DaxExpressionType.StringConstant:
                case DaxExpressionType.NumberConstant:
                case DaxExpressionType.Null:
                    {
                        ExpressionItem item = expr.ToExpression();
                        // A constant's data type is taken from its value through GetDataType.
                        return new CompileNode(item, item.Value.GetDataType());
                    }
                default:
                    throw new InvalidOperationException("Unexpected DAX expression type of " + expr.Type.ToString() + "!");
            }
        }

        private CompileNode BuildTableNameNode(IBuildContext buildContext, DaxExpressionItem expr)
        {
            CompileNode result = BuildEntity(buildContext, expr);
            if (result?.QueryTable == null)
                throw new InvalidOperationException(string.Format("Can not find entity '{0}'.", expr.Value));

            return result;
        }

        private CompileNode BuildMeasureNameNode(IBuildContext buildContext, DaxExpressionItem expr, bool bFilter)
        {
            string measureName = expr.Value.ToString();
            // The measure's defining expression is compiled in the same context and with the same
            // filter flag as the reference.
            DaxExpressionItem measureExpr = expr.GetMeasureExpression(measureName);
            if (measureExpr == null)
                throw new InvalidOperationException("Can not find expression define of the measure '" + measureName+ "' in current context");

            return Build(buildContext, measureExpr, bFilter);
        }

        private CompileNode BuildAttributeNode(IBuildContext buildContext, DaxExpressionItem expr, bool bFilter)
        {
            return BuildAttribute(buildContext, expr, bFilter);
        }

        private CompileNode BuildVariableNameNode(IBuildContext buildContext, DaxExpressionItem expr, bool bFilter)
        {
            string varName = expr.Value.ToString();
            // An identifier is tried first as a variable, then as a measure, then as an entity of
            // the data model, and the method throws only when all three fail. When a variable or
            // measure yields a column, that column is renamed to the identifier.
            DaxExpressionItem varExpr = expr.GetVariableExpression(varName);
            if (varExpr != null)
            {
                CompileNode result = Build(buildContext, varExpr, bFilter);
                if(result.QueryColumn != null)
                    result.QueryColumn.Name = varName;

                return result;
            }

            var measureExpr = expr.GetMeasureExpression(varName);
            if (measureExpr != null)
            {
                var result = Build(buildContext, measureExpr, bFilter);
                if (result.QueryColumn != null)
                    result.QueryColumn.Name = varName;
                return result;
            }

            if (buildContext.DataModel.GetEntity(expr.Value.ToString()) != null)
                return BuildTableNameNode(buildContext, expr);

            throw new InvalidOperationException("Can not find the expression define of identifier '" + varName + "' in current context");
        }

        private CompileNode BuildFunction(IBuildContext buildContext, DaxExpressionItem expr, bool bFilter)
        {
            string functionName = expr.Value.ToString();
            IDaxFunctionBuilder function = GetFunction(functionName);

            if (function == null)
                throw new InvalidOperationException("'" + functionName + "' is not a function of DAX");

            // BuildArguments returns the compiled arguments together with a context, and the
            // function is then built in that returned context rather than in buildContext.
            var (arguments, ctx) = function.BuildArguments(buildContext, expr.Arguments, bFilter);
            return function.Build(ctx, arguments, bFilter);
        }

        public override string GetNextEntityName()
        {
            return _nameGenerator.GetNextEntityName();
        }

        public override string GetNextAttributeName()
        {
            return _nameGenerator.GetNextAttributeName();
        }

        public override IDaxFunctionBuilder GetFunction(string name)
        {
            // The lookup ignores case because the registry's dictionary does, so 'Sum' and 'SUM'
            // map to the same key. Unlike the manager's own lookup, this throws instead of
            // returning null.
            var function = _functions.GetFunction(name);
            if (function == null)
            {
                throw new InvalidOperationException("'" + name + "' is not a function of DAX");
            }
            return function;
        }
    }
}
