/*
 * Puts custom attribute expressions into dependency order. Create numbers each attribute and
 * counts how often it is used or referenced. It also records which other attributes each
 * expression refers to by Table.Column, then keeps only the referenced calculated columns. Each
 * call to ExtractIndependentExpression removes the expressions that have no dependencies left and
 * deletes their ids from the rest, so repeated calls hand out a topological order in batches.
 * Whatever is left after a call returns nothing is exposed through UnRresolvedExpressions.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Processor
{
    internal class ExpressionDependencyResolver
    {
        private List<ExpressItem> _expressions;

        private ExpressionDependencyResolver(IEnumerable<ExpressItem> expressions)
        {
            _expressions = expressions.ToList();
        }

        /// <summary>
        /// usedCustomAttributes must be non-null whenever customAttributes is, because Any is
        /// called on it for every attribute.
        /// </summary>
        internal static ExpressionDependencyResolver Create(IEnumerable<CustomAttributeExt> customAttributes, IEnumerable<CustomAttributeExt> usedCustomAttributes)
        {
            if (customAttributes == null)
            {
                return new ExpressionDependencyResolver(new List<ExpressItem>());
            }

            // Keys are "Table.Column" compared case-insensitively. Two attributes with the same
            // full name make Add throw.
            var expressionNumbers = new Dictionary<string, ExpressItem>(StringComparer.OrdinalIgnoreCase);

            int id = 1;
            foreach (var attr in customAttributes)
            {
                bool isUsedColumn = usedCustomAttributes.Any(usedAttr => AttributeEqual(usedAttr, attr));

                var expression = attr.Expression;
                var expressItem = new ExpressItem
                {
                    Id = id++,
                    TableName = attr.TableName,
                    ColumnName = attr.ColumnId,
                    Expression = expression,
                    ReferenceCount = isUsedColumn ? 1 : 0,
                    Type = attr.Type
                };
                expressionNumbers.Add(expressItem.FullName, expressItem);
            }

            foreach (var expression in expressionNumbers.Values)
            {
                // Dependency ids are recorded only after every attribute is numbered, so an
                // expression can reference an attribute that appears later in the input.
                RresolveDependency(expression.Expression, expressionNumbers, expression.Dependencies);
            }

            // An attribute is kept if it is used, or if any attribute's expression references it,
            // and only if it is a calculated column.
            return new ExpressionDependencyResolver(expressionNumbers
                .Values
                .Where(exp => exp.ReferenceCount > 0 && exp.Type == CustomAttributeTypeEnum.CalculatedColumn));
        }

        /// <summary>
        /// Unlike the dictionary lookup, these comparisons are case-sensitive, and expressions are
        /// compared by their text form.
        /// </summary>
        private static bool AttributeEqual(CustomAttributeExt left, CustomAttributeExt right)
        {
            return left.TableName == right.TableName
                && left.ColumnId == right.ColumnId
                && left.Type == right.Type
                && left.Expression.ToString() == right.Expression.ToString();
        }

        /// <summary>
        /// Walks the whole expression tree, following variables to their bound expressions. An
        /// expression that references its own column adds its own id, so it never becomes
        /// independent and ends up reported as circular.
        /// </summary>
        private static void RresolveDependency(DaxExpressionItem expression, Dictionary<string, ExpressItem> expressionNumbers, HashSet<int> dependencies)
        {
            if (expression.Type == DaxExpressionType.Column)
            {
                var tableName = expression.GetTableName();
                var columnName = expression.GetAttributeNameWithoutTableName();
                // For example, 'Sales'[Profit] is looked up as "Sales.Profit". Columns that are
                // not custom attributes are ignored.
                if (expressionNumbers.TryGetValue(tableName + "." + columnName, out var column))
                {
                    column.ReferenceCount++;
                    dependencies.Add(column.Id);
                }
            }
            else if (expression.Type == DaxExpressionType.Variable)
            {
                var variableValueExp = expression.GetVariableExpression(expression.Value.ToString());
                if (variableValueExp != null)
                {
                    RresolveDependency(variableValueExp, expressionNumbers, dependencies);
                }
            }
            foreach (var argument in expression.Arguments)
            {
                RresolveDependency(argument, expressionNumbers, dependencies);
            }
        }

        /// <summary>
        /// Holds the expressions not yet extracted. After the final empty round, these are the ones
        /// caught in cycles.
        /// </summary>
        internal IEnumerable<ExpressItem> UnRresolvedExpressions => _expressions;
        internal IEnumerable<string> UnRresolvedColumns => UnRresolvedExpressions.Select(expr => $"'{expr.TableName}'[{expr.ColumnName}]");

        private IReadOnlyList<ExpressItem> GetIndependentExpression()
        {
            // The ToList call takes a snapshot before ExtractIndependentExpression removes items
            // from the backing list.
            return UnRresolvedExpressions
                .Where(expr => expr.Dependencies.Count == 0)
                .ToList();
        }

        /// <summary>
        /// For example, with A depending on {B} and B depending on {}, the first call returns B and
        /// empties A's set. The second call returns A, and the third returns nothing.
        /// </summary>
        internal IEnumerable<ExpressItem> ExtractIndependentExpression()
        {
            var indexExpressions = GetIndependentExpression();

            foreach (var expr in indexExpressions)
            {
                _expressions.Remove(expr);
            }

            var ids = indexExpressions.Select(expr => expr.Id).ToList();
            foreach (var expr in _expressions)
            {
                foreach (var id in ids)
                {
                    expr.Dependencies.Remove(id);
                }
            }

            return indexExpressions;
        }

        internal class ExpressItem
        {
            internal int Id { get; set; }
            internal string TableName { get; set; }
            internal string ColumnName { get; set; }
            internal string FullName => TableName + "." + ColumnName;
            internal DaxExpressionItem Expression { get; set; }
            /// <summary>
            /// Ids of other expressions this one references. The set shrinks as those expressions
            /// are extracted.
            /// </summary>
            internal HashSet<int> Dependencies { get; } = new HashSet<int>();
            internal int ReferenceCount { get; set; }
            internal CustomAttributeTypeEnum Type { get; set; }
        }

    }
}
