/*
 * Converts a builder QueryTree into a tree of SqlNode objects, one per entity, with joined
 * entities attached as SqlRelation children, plus a converted filter and an ordered list of sort
 * fields. Create walks the query tree depth-first. Attributes, literals, parameters and nulls
 * become node fields at once and are recorded in a per-build map from query expression to SQL
 * field. Functions and calculated-attribute expressions are only queued. The filter is converted
 * next with sort collection switched off, and the queued expressions last, so map lookups can
 * reach fields registered anywhere in the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>
    /// Built only through Create; after Create returns, the per-build queue and map are null and
    /// only Root, Filter, SortFields and the flags stay meaningful.
    /// </summary>
    internal class SqlTree
    {
        SqlExpression _filter;
        readonly SqlSortFieldCollection _sortFields;
        SqlNode _root;
		/// <summary>
		/// Per-build queue of expressions still to convert, each mapped to the node that receives
		/// the result.
		/// </summary>
		Dictionary<Expression, SqlNode> _functionsToProcess;
        /// <summary>
        /// Per-build map from query expression to the SQL field made for it; ProcessField reads it.
        /// </summary>
        Dictionary<Expression, SqlExpression> _tableTreeFields;
        bool _containsAggregates;
        /// <summary>
        /// Starts from the query tree's value and is raised whenever a blob attribute gets a new
        /// column.
        /// </summary>
        bool _discourageDistinct;
        /// <summary>
        /// True only while the filter is converted, so filter expressions add nothing to
        /// SortFields.
        /// </summary>
        bool _suppressSortFieldProcessing;
		
        internal SqlTree()
        {
            _sortFields = new SqlSortFieldCollection();
		}
		public SqlNode Root
        {
            get { return _root; }
			internal set { _root = value; }
		}
		public SqlExpression Filter
        {
            get { return _filter; }
            internal set { _filter = value; }
		}
        public SqlSortFieldCollection SortFields
        {
            get { return _sortFields; }

        }

        public bool ContainsAggregates
        {
            get
            {
                return _containsAggregates;
            }
        }
        public bool DiscourageDistinct
        {
            get { return _discourageDistinct; }
            internal set { _discourageDistinct = value; }
        }
        public static SqlTree Create(QueryTree queryTree)
		{
			// One name set shared by every node of this build, so names made by ProcessName stay
			// unique across the whole tree.
			Dictionary<string, ushort> namesHash = new Dictionary<string, ushort>();
			SqlTree result;
			
            result = new SqlTree
			{
				_functionsToProcess = new Dictionary<Expression, SqlNode>(),
				_tableTreeFields = new Dictionary<Expression, SqlExpression>(),
				_containsAggregates = queryTree.ContainsAggregates,
				_discourageDistinct = queryTree.DiscourageDistinct
			};
			// Building the full node tree first registers every attribute field in
			// _tableTreeFields before the filter and queued expressions look them up.
			result._root = ProcessEntityNode(result, queryTree, queryTree.Root, namesHash);

			if (queryTree.Filter != null)
			{
				// The filter may reference sortable expressions; suppression keeps it from adding
				// sort fields, and the flag is cleared before the queued expressions run.
				result._suppressSortFieldProcessing = true;
                result._filter = ProcessExpression(result, result._root, queryTree.Filter, queryTree);
				result._suppressSortFieldProcessing = false;
			}

			ProcessExpressions(result, queryTree);

			// Drops per-build state; every helper that touches these members is reached only from
			// Create.
			result._functionsToProcess = null;
			result._tableTreeFields = null;
			return result;
		}

		/// <summary>
		/// Parameter expressions are converted at once. The node's own expressions are dispatched
		/// by runtime type, and the child roles are converted last. Any expression matching none of
		/// the five types is skipped silently.
		/// </summary>
		private static SqlNode ProcessEntityNode(SqlTree tableTree, QueryTree queryTree, Builder.Node treeNode, Dictionary<string, ushort> namesHash)
		{
			var entity = treeNode.Binding as IEntity;
            var tableTreeNode = new SqlNode(entity, treeNode.ContainsDataBinding);
			foreach (var parameter in treeNode.Parameters)
			{
				var field = ProcessExpression(tableTree, tableTreeNode, parameter.Expression,queryTree);
				tableTreeNode.Parameters.Add(new SqlNodeParameter { Name = parameter.Name, Expression = field });
			}
			foreach (var treeExpression in treeNode.Expressions)
			{
				var function = treeExpression as Function;
				if (function != null)
				{
					// Only queued here; it is converted in ProcessExpressions once the whole tree
					// exists.
					ProcessFunction(tableTree, tableTreeNode, function);
					continue;
				}
				var attribute = treeExpression as Builder.Attribute;
				if (attribute != null)
				{
					ProcessAttributeReference(tableTree, queryTree, tableTreeNode, attribute);
					continue;
				}
				var literal = treeExpression as Literal;
				if (literal != null)
				{
					ProcessLiteral(tableTree, tableTreeNode, literal);
					continue;
				}
				var parameter = treeExpression as Parameter;
                if (parameter != null)
                {
                    ProcessParameter(tableTree, tableTreeNode, parameter);
                    continue;
                }
                var tnull = treeExpression as Null;
                if (tnull != null)
                {
                    ProcessNull(tableTree,tableTreeNode,tnull);
                }
			}

			// Children are processed after this node's fields, and each child subtree is built
			// completely before its join is attached.
			foreach (var role in treeNode.Children)
			{
				AddChild(tableTree, queryTree, tableTreeNode, role, namesHash);
			}

			return tableTreeNode;
		}

        /// <summary>
        /// Builds the target subtree, then attaches it through the relation. Each target key
        /// attribute is added to the joined node if missing. Its alias is the node's path prefix
        /// plus the attribute name, at depth 1 and not an output field.
        /// </summary>
        private static void AddChild(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Role treeRole, Dictionary<string, ushort> namesHash)
		{
			var joinedTreeNode = ProcessEntityNode(tableTree, queryTree, treeRole.Target, namesHash);
			var relation = treeRole.Binding as IRelation;
            var role = new SqlRelation(relation, joinedTreeNode);
            
			// The relation must point from this node to the joined node; a relation whose target
			// entity is another table throws.
			if (joinedTreeNode.Table != relation.TargetEntity)
			{
				throw new InvalidOperationException("Unexpected Reation direction!");
			}
			var fields = relation.TargetAttributes;
			tableTreeNode.Children.Add(role);
			// Read after the target subtree is built, so the prefix comes from a column that
			// subtree already holds, when there is one.
			var ColumnName=GetSqlNodePath(joinedTreeNode);
			foreach (var item in fields)
			{
				if (!joinedTreeNode.Fields.Contains(item))
				{
                    var column = new SqlColumn(ColumnName + item.Name, false, item);
					column.AccessibilityDepth = 1;
					joinedTreeNode.Fields.Add(column);
				}
			}
		}

		/// <summary>
		/// Takes the alias of the first SqlColumn up to and including its last dot, for example
		/// "a.b.Name" gives "a.b.", and an alias without a dot gives "". A node with no column gets
		/// "_R_" + schema + "_E_" + table + "_K_".
		/// </summary>
		private static string GetSqlNodePath(SqlNode sqlNode)
		{
			string path;
			var firstColumn = sqlNode.Fields.OfType<SqlColumn>().FirstOrDefault();
			if (firstColumn != null)
			{
				var index = firstColumn.Alias.LastIndexOf('.');
				path = firstColumn.Alias.Substring(0, index + 1);
			}
			else
			{
				path = "_R_" + sqlNode.Table.DbSchemaName + "_E_" + sqlNode.Table.Name + "_K_";
			}
			return path;
		}

		private static void ProcessFunction(SqlTree tableTree, SqlNode tableTreeNode, Expression function)
		{
			// Dictionary.Add throws ArgumentException if the same expression is queued twice.
			tableTree._functionsToProcess.Add(function, tableTreeNode);
		}

		/// <summary>
		/// Adds each missing key column as a non-output column one level deeper than the entity
		/// reference.
		/// </summary>
		private static void AppendKeyColumns(Builder.Entity entityRef, SqlNode tableTreeNode)
		{
			var columns = GetKeyColumns(tableTreeNode);

			foreach (IAttribute column in columns)
			{
				if (!tableTreeNode.Fields.Contains(column))
				{
					var sqlColumn = new SqlColumn(column.Name, false, column);
					sqlColumn.AccessibilityDepth = entityRef.AccessibilityDepth + 1;
					tableTreeNode.Fields.Add(sqlColumn);
				}
			}
		}

		/// <summary>
		/// Nodes holding only constant fields are left alone. Otherwise every key column is found
		/// or added as a hidden column with a unique generated name, and marked as a field.
		/// </summary>
		private static void ProcessGroupingOnEntity(SqlTree tableTree, SqlNode tableTreeNode, Builder.Entity entityRef, Dictionary<string, ushort> namesHash)
		{
			if (!tableTreeNode.ContainsNonConstantFields)
			{
				return;
			}

			var columns = GetKeyColumns(tableTreeNode);
			List<SqlExpression> keyColumns = new List<SqlExpression>();

			foreach (IAttribute column in columns)
			{
				var sqlColumn = tableTreeNode.Fields.Find(column);

				if (sqlColumn == null)
				{
					var name = ProcessName(tableTreeNode.Table.Name + column.Name, namesHash);
                    sqlColumn = new SqlColumn(name, true, column) { IsHidden = true };
					tableTreeNode.Fields.Add(sqlColumn);
				}
				sqlColumn.IsField = true;
				keyColumns.Add(sqlColumn);
			}
		}

		/// <summary>
		/// Appends namesHash[name] + 1 until the name is free. Stored values are always 0, so
		/// "OrdersId" taken gives "OrdersId1", and if that is taken too, "OrdersId11". The final
		/// name is then recorded.
		/// </summary>
		private static string ProcessName(string name, Dictionary<string, ushort> namesHash)
		{
			if (namesHash.ContainsKey(name))
			{
				while (namesHash.ContainsKey(name))
				{
					name += (namesHash[name] + 1).ToString();
				}
			}
			namesHash[name] = 0;
			return name;
		}

		/// <summary>
		/// Uses primary keys if there are any, otherwise unique columns, otherwise all attributes.
		/// The result is non-generic, and callers cast each item to IAttribute.
		/// </summary>
		private static IEnumerable GetKeyColumns(SqlNode tableTreeNode)
		{
			var columns = tableTreeNode.Table.PrimaryKeys;

			if (columns.Any())
			{
				return columns;
			}

			if (tableTreeNode.Table.UniqueColumns.Any())
			{
				return tableTreeNode.Table.UniqueColumns;
			}

			return columns = tableTreeNode.Table.Attributes;
		}

		/// <summary>
		/// Finds or creates the SQL field for an attribute reference. It may add it to SortFields,
		/// updates visibility and output flags, and records it in _tableTreeFields.
		/// </summary>
		private static void ProcessAttributeReference(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Builder.Attribute attributeRef)
		{
			string fieldAlias = attributeRef.ExpressionName;
            SqlExpression tableTreeField;

			if (attributeRef.Binding == null)
			{
				// An unbound attribute is calculated: its first child expression defines it and
				// becomes a SqlCustomColumn.
				if (attributeRef.Children.Count < 1)
				{
					throw new InvalidOperationException("No children expression for calculated attribute.");
				}
				Expression expr = attributeRef.Children[0];
                tableTreeField = tableTreeNode.Fields.Find(expr);
				if (tableTreeField == null)
				{
					tableTreeField = new SqlCustomColumn(fieldAlias, attributeRef.IsField, expr);
					tableTreeNode.Fields.Add(tableTreeField);
				}

				// When the queued expression is converted, ProcessExpression finds this custom
				// column and stores the result as its UnderlayingField.
				tableTree._functionsToProcess.Add(expr, tableTreeNode);
			}
			else
			{
				var treeAttribute = attributeRef.Binding as IAttribute;
				if (treeAttribute == null)
				{
                    throw new InvalidCastException(string.Format("Can not find column {0} in the associated data source view.", attributeRef.Binding));
				}

				tableTreeField = tableTreeNode.Fields.Find(treeAttribute);
				if (tableTreeField == null)
				{
					tableTreeField = new SqlColumn(fieldAlias, attributeRef.IsField, treeAttribute);
					tableTree._discourageDistinct |= treeAttribute.IsBlob;
					tableTreeNode.Fields.Add(tableTreeField);
				}
				else if (Int32.MaxValue == attributeRef.AccessibilityDepth && tableTreeField.Alias != fieldAlias)
				{
					tableTreeField = new SqlColumn(fieldAlias, attributeRef.IsField, treeAttribute);
					tableTree._discourageDistinct |= treeAttribute.IsBlob;
					tableTreeNode.Fields.Add(tableTreeField);
				}
			}

			if (!tableTree._sortFields.Contains(tableTreeField))
			{
				AddSortFieldIfFieldIsSort(tableTree, queryTree, attributeRef, tableTreeField);
			}
			// Visibility and IsField can only be switched on here, never off, so an earlier output
			// use survives later non-output references.
			if (attributeRef.IsField) tableTreeField.IsHidden = false;
			tableTreeField.IsField |= attributeRef.IsField;

			// The first field recorded for an expression wins; later calls keep the existing
			// entry.
			if (!tableTree._tableTreeFields.ContainsKey(attributeRef))
			{
				tableTree._tableTreeFields.Add(attributeRef, tableTreeField);
			}
		}

		/// <summary>
		/// Every literal gets a new SqlLiteral on the node, even one equal to an existing field.
		/// </summary>
		private static void ProcessLiteral(SqlTree tableTree, SqlNode tableTreeNode, Literal literal)
		{
			string fieldAlias = literal.ExpressionName;
            var l = new SqlLiteral(fieldAlias, literal.IsField, literal.DataType, literal.Value);
			tableTreeNode.Fields.Add(l);
			if (literal.ExpressionName != fieldAlias)
			{
				l.IsHidden = true;
			}
			if (!tableTree._tableTreeFields.ContainsKey(literal))
			{
				tableTree._tableTreeFields.Add(literal, l);
			}
		}
		/// <summary>
		/// Like literals, each parameter adds a new field; the map keeps only the first one.
		/// </summary>
		private static void ProcessParameter(SqlTree tableTree, SqlNode tableTreeNode, Parameter parameter)
		{
			string fieldAlias = parameter.ExpressionName;
			var l = new SqlParameter(fieldAlias, parameter.SemanticParameter);
			tableTreeNode.Fields.Add(l);			
			if (!tableTree._tableTreeFields.ContainsKey(parameter))
			{
				tableTree._tableTreeFields.Add(parameter, l);
			}
		}

        private static void ProcessNull(SqlTree tableTree, SqlNode tableTreeNode, Expression treeNull)
        {
            string fieldAlias = treeNull.ExpressionName;
            var l = new SqlNull(fieldAlias, treeNull.IsField);
            tableTreeNode.Fields.Add(l);
            if (treeNull.ExpressionName != fieldAlias)
            {
                l.IsHidden = true;
            }
            if (!tableTree._tableTreeFields.ContainsKey( treeNull ))
            {
                tableTree._tableTreeFields.Add( treeNull, l );
            }
        }

        /// <summary>
        /// Ignored while the filter is converted. Otherwise the field is inserted at the index its
        /// sort expression has in queryTree.Sorting.
        /// </summary>
        private static void AddSortFieldIfFieldIsSort(SqlTree tableTree, QueryTree queryTree, Expression treeExpression, SqlExpression tableTreeField)
		{
			if (!tableTree._suppressSortFieldProcessing)
			{
				var sortExpr = queryTree.Sorting.Find(treeExpression);
				if (sortExpr != null)
				{
                    tableTree._sortFields.Insert(queryTree.Sorting.IndexOf(sortExpr), new SqlSortField( tableTreeField, sortExpr.Direction));
				}
			}
		}

		private static void ProcessExpressions(SqlTree tableTree, QueryTree queryTree)
		{
			// Results go to the node that queued the expression, not necessarily the node that
			// owns the referenced attributes.
			foreach (var pair in tableTree._functionsToProcess)
			{
				var tableTreeField = ProcessExpression(tableTree, pair.Value, pair.Key, queryTree);
				// Null means the result was stored as the UnderlayingField of an existing custom
				// column, so no extra field is added.
				if (tableTreeField != null)
				{
					
					pair.Value.Fields.Add(tableTreeField);
				}
			}
		}

        /// <summary>
        /// Dispatches on runtime type. Functions and attributes become the UnderlayingField of a
        /// matching custom column on this node and then return null. Literals, parameters and nulls
        /// get fresh objects that are neither added to a node nor recorded in the map. Unknown
        /// types throw NotSupportedException.
        /// </summary>
        private static SqlExpression ProcessExpression(SqlTree tableTree, SqlNode tableTreeNode, Expression treeExpression, QueryTree queryTree)
		{
            var functionExpr = treeExpression as Builder.Function;
            var entityRef = treeExpression as Builder.Entity;
			var attributeRef = treeExpression as Builder.Attribute;
			var literal = treeExpression as Literal;
			var parameter = treeExpression as Parameter;
            var null_ = treeExpression as Null;
            var sortExpression = treeExpression as SortExpression;
            if (functionExpr != null)
			{
				SqlExpression tableTreeField = ProcessFunction(tableTree, queryTree, tableTreeNode, functionExpr);
				var customColumn = tableTreeNode.Fields.Find(treeExpression);
				if (customColumn != null)
				{
					customColumn.UnderlayingField = tableTreeField;
					return null;
				}
				return tableTreeField;
			}
			
            if (entityRef != null)
			{
				return ProcessField(tableTree, entityRef);
			}
			
            if (attributeRef != null)
			{
                var tableTreeField = ProcessField(tableTree, attributeRef);
				var customColumn = tableTreeNode.Fields.Find(treeExpression);
				if (customColumn != null)
				{
					customColumn.UnderlayingField = tableTreeField;
					return null;
				}
				return tableTreeField;
			}
			
			if (literal != null)
			{
				return ProcessLiteral(treeExpression, literal);
			}

			if (parameter != null)
			{
				return ProcessParameter(treeExpression, parameter);
			}
            if (null_ != null)
            {
                return ProcessNull(null_);
            }

			if (sortExpression!=null)
			{
                return ProcessSortExpression( tableTree,tableTreeNode, sortExpression, queryTree);
            }
            throw new NotSupportedException(string.Format("Expression of type '{0}' is not supported.", treeExpression.GetType()));
		}

        /// <summary>
        /// Converts children recursively in order. A child that fills a custom column yields null,
        /// and that null is still added to the function's fields. The function itself may become a
        /// sort field.
        /// </summary>
        private static SqlExpression ProcessFunction(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Function function)
		{
			var tableTreeFunction = new SqlFunction(function.ExpressionName, function.IsField, function.FunctionName, function.IsAggregate);
			foreach (var child in function.Children)
			{
				var sqlExpression = ProcessExpression(tableTree, tableTreeNode, child, queryTree);
				tableTreeFunction.Fields.Add(sqlExpression);
			}
			AddSortFieldIfFieldIsSort(tableTree, queryTree, function, tableTreeFunction);
			return tableTreeFunction;
		}

        /// <summary>
        /// The expression must already be in _tableTreeFields; otherwise the indexer throws
        /// KeyNotFoundException. Only non-output fields take the expression's depth, plus 1 for an
        /// aggregate: depth 2, aggregate, gives 3.
        /// </summary>
        private static SqlExpression ProcessField(SqlTree tableTree, Expression treeExpression)
		{
			var column = tableTree._tableTreeFields[treeExpression];
			
			if (!column.IsField)
			{
				column.AccessibilityDepth = treeExpression.AccessibilityDepth;
				if (treeExpression.IsAggregate)
				{
					column.AccessibilityDepth += 1;
				}
			}
			
			return column;
		}
		private static SqlExpression ProcessLiteral(Expression treeExpression, Literal literal)
		{
			return new SqlLiteral(treeExpression.ExpressionName, literal.IsField, literal.DataType, literal.Value);
		}

		private static SqlExpression ProcessParameter(Expression treeExpression, Parameter parameter)
		{
			return new SqlParameter(treeExpression.ExpressionName, parameter.SemanticParameter);
		}

        private static SqlExpression ProcessNull(Expression treeExpression)
        {
            return new SqlNull(treeExpression.ExpressionName, treeExpression.IsField);
        }

        /// <summary>
        /// Converts the wrapped expression in this node's context and keeps its direction.
        /// </summary>
        private static SqlExpression ProcessSortExpression(SqlTree tableTree, SqlNode tableTreeNode, SortExpression sortExpression,QueryTree queryTree)
        {
            var expr= ProcessExpression(tableTree,  tableTreeNode, sortExpression.Expression,queryTree);
            return new SqlSortExpression(expr, sortExpression.Direction);
        }
    }
}
