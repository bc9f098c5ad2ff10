/*
 * A compiled expression tree is built from these nodes, and each node holds one query table, one
 * query column or one expression item, with child nodes as its arguments. Most properties check
 * the expression item first, then the column, and treat a table node as unusable or empty.
 * Compiling a node walks its subtree to collect the distinct attribute references and asks the
 * build context to merge a query context from them. It then rebuilds the expression against a base
 * table, mapping each attribute reference to a column of that table and adding a column when the
 * table is on the data model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
#nullable enable
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal class CompileNode
    {
        /// <summary>
        /// Created empty in the protected constructor and never replaced, so it is never null; its
        /// order is the argument order used when the expression is rebuilt.
        /// </summary>
        private List<CompileNode> _children;

        /// <summary>
        /// Holds a QueryTable, a QueryColumn, an ExpressionItem or null; the typed accessors below
        /// recover it with "as" casts, so at most one of them is non-null.
        /// </summary>
        private object? _nodeData;
        /// <summary>
        /// Table nodes carry DataType.Unknown and are never aggregate.
        /// </summary>
        internal CompileNode(QueryTable queryNode)
            : this(queryNode, DataType.Unknown, false)
        {
        }

        internal CompileNode(QueryColumn queryNode, DataType expressionReturnType)
                : this(queryNode, expressionReturnType, false)
        {
        }

        internal CompileNode(ExpressionItem queryNode, DataType expressionReturnType)
                : this(queryNode, expressionReturnType, false)
        {
        }

        /// <summary>
        /// Every public constructor funnels here with isAggregate false; only derived types can
        /// pass an arbitrary payload or set the aggregate flag at construction.
        /// </summary>
        protected CompileNode(object? nodeData, DataType expressionReturnType, bool isAggregate)
        {
            _nodeData = nodeData;
            DataType = expressionReturnType;
            IsAggregate = isAggregate;
            _children = new List<CompileNode>();
        }


        internal IReadOnlyList<CompileNode> Children => _children;

        /// <summary>
        /// Declared non-null but starts as null!, so it must be assigned after construction before
        /// anything reads it.
        /// </summary>
        internal IBuildContext BuildContext { get; set; } = null!;

        private object? NodeData => _nodeData;


        /// <summary>
        /// True for a node built from null, as BuildEntity does when a table expression has no
        /// name.
        /// </summary>
        internal bool IsNull => NodeData == null;

        internal QueryTable? QueryTable => NodeData as QueryTable;
        internal QueryColumn? QueryColumn => NodeData as QueryColumn;
        internal ExpressionItem? QueryItem => NodeData as ExpressionItem;

        /// <summary>
        /// Only a calculated column supplies a context; item, table and empty nodes, and plain
        /// attribute columns, all give null.
        /// </summary>
        internal QueryContext? QueryContext => (QueryColumn as CalculatedColumn)?.QueryContext;

        /// <summary>
        /// Reads the expression item's flag, then the column's item flag; a table or empty node
        /// reads as ascending, and a write to it is silently ignored.
        /// </summary>
        internal bool IsASC
        {
            get
            {
                if (QueryItem is not null)
                    return QueryItem.IsASC;
                return QueryColumn is null || QueryColumn.QueryItem.IsASC;
            }
            set
            {
                if (QueryItem is not null)
                    QueryItem.IsASC = value;
                else if (QueryColumn is not null)
                    QueryColumn.QueryItem.IsASC = value;
            }
        }

        /// <summary>
        /// For a column this is the text of its underlying item value, not the column name, which
        /// is where it differs from NodeName.
        /// </summary>
        internal string ItemName
        {
            get
            {
                if (QueryItem is not null)
                    return QueryItem.Value.ToString()!;
                if (QueryColumn is not null)
                    return QueryColumn.QueryItem.Value.ToString()!;
                throw new NotImplementedException("Can not using NodeName in table node");
            }
        }

        /// <summary>
        /// Unlike the other accessors this checks the column before the item; a table or empty node
        /// has no alias.
        /// </summary>
        internal string? NodeAlias
        {
            get
            {
                if (QueryColumn is not null)
                    return QueryColumn.QueryItem.Alias;
                if (QueryItem is not null)
                    return QueryItem.Alias;
                return null;
            }
        }

        /// <summary>
        /// An item reports its alias when non-empty, otherwise its value text; a column reports its
        /// Name. The setter writes the same places, so setting a name on an item node changes its
        /// alias, not its value.
        /// </summary>
        internal string NodeName
        {
            get
            {
                if (QueryItem is not null)
                {
                    if (!string.IsNullOrEmpty(QueryItem.Alias))
                        return QueryItem.Alias;
                    return QueryItem.Value!.ToString()!;
                }
                if (QueryColumn is not null)
                    return QueryColumn.Name;
                throw new NotImplementedException("Can not using NodeName in table node");
            }
            set
            {
                if (QueryItem is not null)
                    QueryItem.Alias = value;
                else if (QueryColumn is not null)
                    QueryColumn.Name = value;
                else
                    throw new NotImplementedException("Can not using NodeName in table node");
            }
        }

        /// <summary>
        /// Every column node counts as an attribute, whatever its underlying expression; this is
        /// what makes GetAttributes and the rebuild treat columns as column references.
        /// </summary>
        internal ExpressionType NodeType
        {
            get
            {
                if (QueryItem is not null)
                    return QueryItem.Type;
                if (QueryColumn is not null)
                    return ExpressionType.Attribute;
                throw new NotImplementedException("Can not using NodeType in table node");
            }
        }

        internal ExpressionItem? NodeExpression
        {
            get
            {
                if (QueryItem is not null)
                    return QueryItem;
                if (QueryColumn is not null)
                    return QueryColumn.QueryItem;
                return null;
            }
        }

        internal DataType DataType { get; set; }

        /// <summary>
        /// False for table and empty nodes; otherwise FunctionMapper decides whether the expression
        /// is a comparison or a logical operator.
        /// </summary>
        internal bool IsBooleanExpression
        {
            get
            {
                var queryItem = NodeExpression;
                if (queryItem == null)
                    return false;
                return FunctionMapper.IsComparisonExpression(queryItem) || FunctionMapper.IsLogicExpression(queryItem);
            }
        }

        /// <summary>
        /// Only this node's own flag; HasAggregate is the check that includes descendants.
        /// </summary>
        internal bool IsAggregate { get; set; }

        internal void ClearChild()
        {
            _children.Clear();
        }
        internal void AddChild(CompileNode argument)
        {
            _children.Add(argument);
        }

        internal void AddChildren(IEnumerable<CompileNode> arguments)
        {
            _children.AddRange(arguments);
        }

        internal void AddChildren(params CompileNode[] arguments)
        {
            _children.AddRange(arguments);
        }

        /// <summary>
        /// Depth-first and short-circuiting: it stops at the first node, this one or any
        /// descendant, whose IsAggregate is set.
        /// </summary>
        internal bool HasAggregate()
        {
            if (IsAggregate)
            {
                return true;
            }

            return Children.Any((c) =>
            {
                return c.HasAggregate();
            });
        }

        /// <summary>
        /// True when this node or any descendant is a calculated column carrying its own query
        /// context; GetCompiledColumnOnBaseTable uses this to skip context merging.
        /// </summary>
        internal bool HasContext()
        {
            if (QueryContext is not null)
                return true;

            return Children.Any((c) =>
            {
                return c.HasContext();
            });
        }

        /// <summary>
        /// Walks the subtree depth-first and appends each attribute reference once, in first-seen
        /// order; a table node anywhere in the subtree throws.
        /// </summary>
        private void GetAttributes(List<ExpressionItem> attributes, List<QueryColumn> columns)
        {
            if (QueryTable is not null)
            {
                throw new System.InvalidOperationException("The table entities cannot appear in expressions");
            }
            else
            {
                if (NodeType == ExpressionType.Attribute)
                {
                    if (QueryItem is not null)
                    {
                        // Items are deduplicated by comparing display names with IEquals, so two
                        // references that compare equal there are kept only once.
                        if (attributes.FindIndex(c => c.DisplayName().IEquals(QueryItem.DisplayName())) < 0)
                            attributes.Add(QueryItem);
                    }
                    else if (QueryColumn is not null)
                    {
                        var col = QueryColumn;
                        // A column with an explicitly set name is matched by name against the
                        // collected columns, otherwise by Equals. For example, two distinct column
                        // objects both named "Total" collapse into one entry.
                        if (!columns.Any(c => col.HasSetColumnName() ? col.Name.IEquals(c.Name) : col.Equals(c)))
                        {
                            columns.Add(col);
                        }
                    }
                }
                foreach (var node in Children)
                {
                    node.GetAttributes(attributes, columns);
                }
            }
        }

        /// <summary>
        /// Collects the subtree's attributes and columns and lets the build context merge them into
        /// one query context; a null result is treated by callers as "use the current context".
        /// </summary>
        private QueryContext? MergeContext(IBuildContext buildContext)
        {
            var attributes = new List<ExpressionItem>();
            var columns = new List<QueryColumn>();
            GetAttributes(attributes, columns);
            var merged = buildContext.MergeContext(attributes, columns);

            return merged;
        }

        private bool IsCompliedColumn => QueryColumn is not null;

        /// <summary>
        /// Column and table nodes compile to no expression and simply report the current context.
        /// Item nodes are rebuilt against the merged context's base table when one exists.
        /// </summary>
        internal (ExpressionItem?, QueryContext?) GetCompiledExpresion(IBuildContext buildContext)
        {
            if (QueryItem is null)
            {
                return (null, buildContext.GetQueryContext());
            }

            var context = MergeContext(buildContext);

            // With no merged context, the current base table and context are used directly.
            var expr = GetExpressionOnBaseTable(this, context?.BaseTable ?? buildContext.BaseTable);
            return (expr, context ?? buildContext.GetQueryContext());
        }

        /// <summary>
        /// Columns are returned unchanged. Without any context in the subtree, or when merging
        /// yields none, the node compiles into the current base table. Otherwise a calculated
        /// column is built over the merged context's base table, and that table's column names are
        /// made unique afterwards.
        /// </summary>
        internal QueryColumn GetCompiledColumnOnBaseTable(IBuildContext buildContext)
        {
            if (IsCompliedColumn)
            {
                return QueryColumn!;
            }

            if (!HasContext())
            {
                return GetCompiledColumnInThisTable(buildContext.BaseTable!);
            }

            var context = MergeContext(buildContext);
            if (context == null)
            {
                return GetCompiledColumnInThisTable(buildContext.BaseTable!);
            }

            var expr = GetExpressionOnBaseTable(this, context.BaseTable);

            var column = new CalculatedColumn(expr, context, NodeName ?? buildContext.GetNextAttributeName());
            context.BaseTable.MakeUniqueColumnName();
            return column;
        }

        /// <summary>
        /// An expression with no arguments becomes an attribute column; one with arguments, such as
        /// a function call rebuilt with its children, becomes a calculated column.
        /// </summary>
        internal QueryColumn GetCompiledColumnInThisTable(QueryTable table)
        {
            var expr = GetExpressionOnBaseTable(this, table);
            if (expr.Arguments.Count == 0)
            {
                return new AttributeColumn(expr);
            }
            return new CalculatedColumn(expr);
        }

        /// <summary>
        /// A missing base table, or one with no columns yet, counts as the raw model, where
        /// attribute references are kept as they are rather than mapped to columns.
        /// </summary>
        private static ExpressionItem GetExpressionOnBaseTable(CompileNode node, QueryTable? baseTable)
        {
            return GetExpressionOnBaseTable(node, baseTable, baseTable is null || !baseTable.QueryColumns.Any());
        }
        private static ExpressionItem GetExpressionOnBaseTable(CompileNode node, QueryTable? baseTable, bool isOnRawModel)
        {
            // Deferred with Select, so children are only rebuilt when the function branch at the
            // end passes this sequence to a new ExpressionItem; attribute, expression, value and
            // value-list nodes never descend into their children.
            var childrenExpression = node.Children.Select((child) => { return GetExpressionOnBaseTable(child, baseTable, isOnRawModel); });
            if (node.NodeType == ExpressionType.Attribute)
            {
                if (isOnRawModel)
                {
                    if (node.QueryItem is not null)
                        return node.QueryItem;
                    return node.QueryColumn!.QueryItem;
                }
                // Not on the raw model, so the reference must resolve to a column of the base
                // table; baseTable is non-null here because a null table forces the raw-model
                // branch.
                var column = baseTable!.GetColumn(node);
                if (column == null)
                {
                    // A missing column is an error unless the table sits on the data model, in
                    // which case a column is created for the reference.
                    if (!baseTable.IsOnDataModel())
                        throw new InvalidOperationException($"Cannot find column:{node.NodeName} in base table:{baseTable.BaseEntity}");
                    var expr = node.QueryItem;
                    // A column node has no item of its own, so its underlying item is returned
                    // without adding anything to the table.
                    if (expr is null)
                        return node.QueryColumn!.QueryItem;

                    // The new column is registered on the base table so later lookups of the same
                    // reference find it instead of adding a duplicate.
                    column = new AttributeColumn(expr);
                    baseTable.AddColumn(column);
                }
                // The reference becomes an attribute expression pointing at the column, keeping
                // the node's sort direction and alias.
                return new ExpressionItem(column, ExpressionType.Attribute) { IsASC = node.IsASC, Alias = node.NodeAlias };
            }
            else if (node.NodeType == ExpressionType.Expression || node.NodeType == ExpressionType.Value || node.NodeType == ExpressionType.ValueList)
            {
                // Expressions, values and value lists pass through unchanged; any other type, such
                // as a function, falls to the final branch and is rebuilt with its mapped children
                // and the node's sort and alias.
                return node.QueryItem!;
            }
            else
                return new ExpressionItem(node.QueryItem!.Value, node.QueryItem.Type, childrenExpression) { IsASC = node.IsASC, Alias = node.NodeAlias };
        }
    }
}
