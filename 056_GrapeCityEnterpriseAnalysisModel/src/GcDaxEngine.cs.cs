/*
 * Public entry point that turns a parsed DAX query statement into a QueryTable. One DaxBuildEngine
 * and its name generator live as long as the engine, so generated names keep counting up across
 * Build calls. The table expression is compiled in a fresh context without a base table, and ORDER
 * BY items are then compiled against the resulting table.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    public class GcDaxEngine
    {
        private DaxBuildEngine                      _daxBuilder;
        private IModelContext                       _model;

        public GcDaxEngine(IModelContext model)
        {
            _model = model;
            _daxBuilder = new DaxBuildEngine(new QueryModelNameGenerator());
        }

        public QueryTable Build( DaxQueryStatement stmt)
        {
            QueryTable table = Build(stmt.TableExpression).QueryTable;

            if (stmt.OrderByOptional?.OrderByExpression == null)
            {
                // The returned table is detached from its parent on both paths, with or without
                // ordering.
                table.Parent = null;
                return table;
            }

            BuildContext context = new BuildContext(_daxBuilder, _model, table);
            // Select is deferred, so each order expression is compiled only when Merge enumerates
            // orderItems, in a context whose base table is the result table.
            IEnumerable<ExpressionItem> orderItems = stmt.OrderByOptional?.OrderByExpression?.Arguments.Select(
                expr =>
                {
                    var compileNode = _daxBuilder.Build(context, expr, false);
                    var exItem = compileNode.QueryItem;
                    exItem.IsASC = expr.IsASC;
                    return exItem;
                });

            table.OrderByContext.Merge(orderItems);
            table.Parent = null;
            return table;
        }

        internal CompileNode Build(DaxExpressionItem expr)
        {
            // The new context has no base table, and its cache stays off because UseBuildCache is
            // not set.
            BuildContext context = new BuildContext(_daxBuilder, _model, null);
            return _daxBuilder.Build(context, expr, false);
        }
    }
}
