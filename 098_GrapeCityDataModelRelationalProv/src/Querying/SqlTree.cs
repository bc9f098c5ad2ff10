using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticProvider.Querying;
using Attribute = GrapeCity.DataModel.SemanticProvider.Querying.Attribute;
using DataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	/// <summary>
	/// Represents a tree of table nodes with their fields and is
	/// used as a foundation for the generated SQL queries
	/// </summary>
	internal class SqlTree
	{
		/// <summary>
		/// Table Tree constructor
		/// </summary>
		internal SqlTree()
		{
			// Initialize the internal data structures. 
			this._sortFields = new SqlSortFieldCollection();
			this._fieldMaps = new List<SqlFieldMap>();
		}

		#region Private members

		/// <summary>
		/// The data source view to generate the Table Tree from.
		/// </summary>
		private RelationalDataSourceView _dataSourceView;

		/// <summary>
		/// Stores the filter function.
		/// </summary>
		private SqlFunction _filter;

		private readonly SqlSortFieldCollection _sortFields;

		/// <summary>
		/// Root of the table tree
		/// </summary>
		private SqlNode _root;

		/// <summary>
		/// Maps between SemanticTree function and SqlNodes.
		/// </summary>
		private Dictionary<Expression, SqlNode> _functionsToProcess;

		/// <summary>
		/// Maps between SemanticTree expressions and Table Tree fields (column, function, literal, etc.)
		/// </summary>
		private Dictionary<Expression, SqlExpression> _tableTreeFields;

		/// <summary>
		/// Stores whether this Table Tree contains aggregate functions.
		/// </summary>
		private bool _containsAggregates;

		/// <summary>
		/// Stores whether distinct is discouraged.
		/// </summary>
		private bool _discourageDistinct;

		/// <summary>
		/// Lookup flag to indicate whether sort expressions have to be captured on processings.
		/// </summary>
		private bool _suppressSortFieldProcessing;

		/// <summary>
		/// This container holds the optimized field maps
		/// </summary>
		private readonly List<SqlFieldMap> _fieldMaps;

		#endregion


		/// <summary>
		/// Gets or sets root of the table tree (of type <see cref="SqlNode"/>).
		/// </summary>
		public SqlNode Root
		{
			get { return this._root;}
			internal set { this._root = value; }
		}

		/// <summary>
		/// Get or set the filter (of table tree type <see cref="SqlFunction"/> or null) to be applied to the tree.
		/// </summary>
		public SqlFunction Filter
		{
			get { return this._filter;}
			internal set { this._filter = value; }
		}

		/// <summary>
		/// Get the sort fields (of type <see cref="SqlSortFieldCollection"/>) applied to the tree.
		/// </summary>
		public SqlSortFieldCollection SortFields
		{
			get { return this._sortFields; }
		}

		/// <summary>
		/// Detect if a table tree contains aggregates function
		/// </summary>
		public bool ContainsAggregates
		{
			get { return this._containsAggregates;}
		}

		/// <summary>
		/// Detect if distinct is discouraged
		/// </summary>
		public bool DiscourageDistinct
		{
			get { return this._discourageDistinct; }

			internal set { this._discourageDistinct = value; }
		}

		/// <summary>
		/// Gets the field maps of the tree.
		/// </summary>
		public List<SqlFieldMap> FieldMaps
		{
			get { return this._fieldMaps; }
		}

		public static SqlTree Create(
			RelationalDataSourceView dataSourceView,
			QueryTree queryTree)
		{
			// The counter stored per name is always 0, so ProcessName only ever appends "1"; e.g.
			// "OrdersID" taken gives "OrdersID1", then "OrdersID11" on the next clash.
			var namesHash = new Dictionary<string, ushort>();

			// Create the table tree object.
			var ttree = new SqlTree
			{
				_dataSourceView = dataSourceView,
				_functionsToProcess = new Dictionary<Expression, SqlNode>(),
				_tableTreeFields = new Dictionary<Expression, SqlExpression>(),
				_containsAggregates = queryTree.ContainsAggregates,
				_discourageDistinct = queryTree.DiscourageDistinct
			};

			// Process the tree. Create a table tree node for every tree node, and a column for every expression 
			// that references an expression in another tree node.
			ttree._root = ProcessEntityNode(ttree, queryTree, queryTree.Root, namesHash);

			// Process the filter without capturing sort fields.
			if (queryTree.Filter != null)
			{
				// Sort capture is switched off while the filter is processed, so that functions
				// and attributes used only in the filter never become sort fields; it is switched
				// back on before the queued functions are processed.
				ttree._suppressSortFieldProcessing = true;

				// The filter must be a function; a filter that is an attribute, literal or other
				// expression fails this cast.
				ttree._filter = (SqlFunction)ProcessExpression(
					ttree,
					ttree._root,
					queryTree.Filter,
					queryTree);

				// Reset must come before ProcessExpressions, otherwise sorts on output functions
				// would be lost.
				ttree._suppressSortFieldProcessing = false;
			}

			// Process the functions. Add columns to the tree for the operands.
			ProcessExpressions(ttree, queryTree);


			// Cleanup.
			ttree._functionsToProcess = null;
			// Both lookups are only needed while building; dropping them means processing helpers
			// cannot be called on a finished tree.
			ttree._tableTreeFields = null;

			// Return the table tree.
			return ttree;
		}

		/// <summary>
		/// Process a semantic tree node and return a table tree node.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Semantic tree being processed.</param>
		/// <param name="treeNode">Entity node on the Semantic Tree to convert into a table tree node.</param>
		/// <param name="namesHash">Names already in use.</param>
		private static SqlNode ProcessEntityNode(SqlTree tableTree, QueryTree queryTree, Node treeNode, Dictionary<string, ushort> namesHash)
		{
			// Create a new node.
			var node = new SqlNode(tableTree._dataSourceView.Tables.Find(treeNode.Binding.Name), treeNode.ContainsDataBinding);

			// Add predicates to the node.
			foreach (NodeParameter nodePredicate in treeNode.Parameters)
			{
				// Predicates are converted before the node's own expressions are registered, so a
				// predicate that is an attribute or entity reference fails the lookup in
				// ProcessField.
				SqlExpression predicate = ProcessExpression(tableTree, node, nodePredicate.Expression, queryTree);
				node.Parameters.Add(new SqlNodeParameter{Name = nodePredicate.Name, Expression = predicate});
			}

			// Add expressions to the node.
			foreach (Expression internalTreeField in treeNode.Expressions)
			{
				// Functions are only queued here; they are converted after the whole tree and the
				// filter exist, because their operands may refer to fields of other nodes that are
				// registered later.
				if (internalTreeField is Function)
					ProcessFunction(tableTree, node, internalTreeField);
				else if (internalTreeField is Entity)
					ProcessEntityReference(tableTree, node, (Entity) internalTreeField, namesHash);
				else if (internalTreeField is Attribute)
					ProcessAttributeReference(tableTree, queryTree, node, (Attribute) internalTreeField);
				else if (internalTreeField is Literal)
					ProcessLiteral(tableTree, node, (Literal) internalTreeField);
				else if (internalTreeField is Parameter)
					ProcessParameter(tableTree, node, (Parameter) internalTreeField);
				else if (internalTreeField is Null)
					ProcessNull(tableTree, node, internalTreeField);
			}

			// Add semantic tree children to the node.
			foreach (Role childRole in (IEnumerable<Role>)treeNode.Children)
				AddChild(tableTree, queryTree, node, childRole, namesHash);

			// Add security filter
			Function secFilter = treeNode.SecurityFilter as Function;
			if (secFilter != null)
			{
				// The security filter is converted at once, not queued, so its operands must
				// already be registered by this node or its children.
				var filter = ProcessFunction(tableTree, queryTree, node, secFilter);
				node.SecurityFilter = filter;
			}

			return node;
		}

		/// <summary>
		/// Processes the target node of a role and relates it to the given node.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Semantic tree being processed.</param>
		/// <param name="tableTreeNode">Parent table tree node.</param>
		/// <param name="treeRole">Role leading to the child node.</param>
		/// <param name="namesHash">Names already in use.</param>
		private static void AddChild(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Role treeRole, Dictionary<string, ushort> namesHash)
		{
			// Process a tree node that the child node of this one references.

			SqlNode childTreeNode = ProcessEntityNode(tableTree, queryTree, treeRole.Target, namesHash);
			Relation childTreeNodeRelation = tableTree._dataSourceView.Relations.Find(treeRole.Binding.Name);

			ReadOnlyColumnCollection childColumns;

			// The direction flag records whether the child is the relation's destination; the join
			// columns are taken from whichever side the child table is on.
			if (childTreeNode.Table == childTreeNodeRelation.DestinationTable)
			{
				tableTreeNode.Children.Add(new SqlRelation(childTreeNodeRelation, childTreeNode, false));
				childColumns = childTreeNodeRelation.DestinationColumns;
			}
			else
			{
				tableTreeNode.Children.Add(new SqlRelation(childTreeNodeRelation, childTreeNode, true));
				childColumns = childTreeNodeRelation.SourceColumns;
			}

			foreach(Column designColumn in childColumns)
			{
				// Join columns are added to the child so the join can be expressed, at depth 1,
				// only when the child does not already carry them.
				if (!childTreeNode.Fields.Contains(designColumn))
				{
					var newFiled = new SqlColumn(designColumn.DbColumnName, false, designColumn) {AccessibilityDepth = 1};
					childTreeNode.Fields.Add(newFiled);
				}
			}
		}

		/// <summary>
		/// Queues a function for processing.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="tableTreeNode">Node to which the function belongs.</param>
		/// <param name="function">Function to queue.</param>
		private static void ProcessFunction(SqlTree tableTree, SqlNode tableTreeNode, Expression function)
		{
			// Dictionary.Add throws if the same function expression is queued twice.
			tableTree._functionsToProcess.Add(function, tableTreeNode);
		}

		/// <summary>
		/// Processes a reference to an entity.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="tableTreeNode">Node to which the reference belongs.</param>
		/// <param name="entityRef">Entity reference to process.</param>
		/// <param name="namesHash">Names already in use.</param>
		private static void ProcessEntityReference(SqlTree tableTree, SqlNode tableTreeNode, Entity entityRef, Dictionary<string, ushort> namesHash)
		{
			// An entity used as an output field becomes grouping on the table key; otherwise it
			// becomes a constant 1 column, so that counting it counts rows.
			if (entityRef.IsField)
			{
				ProcessGroupingOnEntity(tableTree, tableTreeNode, entityRef, namesHash);
			}
			else
			{
				var field = tableTreeNode.Fields.Find(entityRef);
				if (field == null)
				{
					field = new SqlCustomColumn(entityRef.ExpressionName, false, entityRef) 
					{
							UnderlayingField = new SqlLiteral(entityRef.ExpressionName, false, DataType.Float, 1) //For Count x: 1 as x
					};
					tableTreeNode.Fields.Add(field);
					if (entityRef.IsAggregate)
					{
						// Aggregating an entity needs the key columns present so that rows stay
						// distinct, one level deeper than the entity.
						AppendKeyColumns(entityRef, tableTreeNode);
					}
				}

				if (!tableTree._tableTreeFields.ContainsKey(entityRef))
				{
					tableTree._tableTreeFields.Add(entityRef, field);	
				}
			}
		}

		private static void AppendKeyColumns(Entity entityRef, SqlNode tableTreeNode)
		{
			foreach (Column keyColumn in GetKeyColumns(tableTreeNode))
			{
				if (tableTreeNode.Fields.Contains(keyColumn))
					continue;

				var newTableTreeField = new SqlColumn(keyColumn.DbColumnName, false, keyColumn) 
				{ 
					AccessibilityDepth = entityRef.AccessibilityDepth + 1
				};

				tableTreeNode.Fields.Add(newTableTreeField);
			}
		}

		private static void ProcessGroupingOnEntity(SqlTree tableTree, SqlNode tableTreeNode, Entity entityRef, Dictionary<string, ushort> namesHash)
		{
			// A node with only constant fields gets no key columns and no field map.
			if (!tableTreeNode.ContainsNonConstantFields)
			{ return; }

			var keyColumns = GetKeyColumns(tableTreeNode);

			var calculatedFields = new List<SqlExpression>();

			foreach (Column keyColumn in keyColumns)
			{
				var newTableTreeField = tableTreeNode.Fields.Find(keyColumn);

				if (newTableTreeField == null)
				{
					var name = ProcessName(tableTreeNode.Table.ElementName + keyColumn.DbColumnName, namesHash);
					
					// Key columns added for grouping get a name unique across the tree and stay
					// hidden from the output.
					newTableTreeField = new SqlColumn(name, true, keyColumn) { IsHidden = true };
				
					tableTreeNode.Fields.Add(newTableTreeField);
				}

				newTableTreeField.IsField = true;

				calculatedFields.Add(newTableTreeField);
			}

			// The map ties the entity's name to the key columns that together stand for it.
			tableTree._fieldMaps.Add(new SqlFieldMap(entityRef.ExpressionName, calculatedFields));
		}

		/// <summary>
		/// Returns a name that is not yet in use and records it.
		/// </summary>
		/// <param name="name">Requested name.</param>
		/// <param name="namesHash">Names already in use.</param>
		private static string ProcessName(string name, Dictionary<string, ushort> namesHash)
		{
			// Each appended suffix is tested again until the name is free.
			if (namesHash.ContainsKey(name))
			{
				while (namesHash.ContainsKey(name))
					name += (namesHash[name] + 1).ToString();
			}

			namesHash[name] = 0;

			return name;
		}

		private static IEnumerable GetKeyColumns(SqlNode tableTreeNode)
		{
			// Key choice falls back from the primary key, to the first unique constraint, to all
			// columns of the table.
			IEnumerable keyColumn = tableTreeNode.Table.PrimaryKey == null ? null : tableTreeNode.Table.PrimaryKey.Columns;
			if (keyColumn == null)
			{
				if (tableTreeNode.Table.UniqueConstraints.Count > 0)
					keyColumn = tableTreeNode.Table.UniqueConstraints[0].Columns;
				if (keyColumn == null)
					keyColumn = tableTreeNode.Table.Columns;
			}
			return keyColumn;
		}

		/// <summary>
		/// Processes a reference to an attribute.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Corresponding semantic tree.</param>
		/// <param name="tableTreeNode">Node to which the reference belongs.</param>
		/// <param name="attributeRef">Attribute reference to process.</param>
		private static void ProcessAttributeReference(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Attribute attributeRef)
		{
			// Determine the display name and underscore the field.
			string name = attributeRef.ExpressionName;

			SqlExpression field;
			if (attributeRef.Binding == null)
			{
				// A calculated attribute has no binding and takes its value from its first child
				// expression, which is queued as a function.
				if (attributeRef.Children.Count < 1)
				{
					throw new InvalidOperationException("No children expression for calculated attribute.");
				}
				Expression childExpression = attributeRef.Children[0];
				field = tableTreeNode.Fields.Find(childExpression);
				if (field == null)
				{
					field = new SqlCustomColumn(name, attributeRef.IsField, childExpression);//alias
					tableTreeNode.Fields.Add(field);
				}
				// Queue a function for processing.
				if (!tableTree._functionsToProcess.ContainsKey(childExpression))
				{
					tableTree._functionsToProcess.Add(childExpression, tableTreeNode);
				}
			}
			else
			{

				Column column = tableTreeNode.Table.Columns.Find(attributeRef.Binding.Name);
				if (column == null)
				{
					throw new SqlProviderException(
					    string.Format("Can not find column {0} in the associated data source view.",
					                  attributeRef.Binding));
				}	
					
	  
				field = tableTreeNode.Fields.Find(column);
				if (field == null)
				{
					field = new SqlColumn(name, attributeRef.IsField, column);
					// Blob columns cannot be compared, so any blob in the output discourages
					// DISTINCT.
					tableTree._discourageDistinct |= column.IsBlob;
					tableTreeNode.Fields.Add(field);
				}
				else
				{
					// A depth of int.MaxValue with a different alias means the same column is
					// wanted again under another name, so a second column is added.
					if (int.MaxValue == attributeRef.AccessibilityDepth && field.Alias != name)
					{
						field = new SqlColumn(name, attributeRef.IsField, column);
						tableTree._discourageDistinct |= column.IsBlob;
						tableTreeNode.Fields.Add(field);
					}
				}
			}

			// Sort it.
			if (!tableTree._sortFields.Contains(field))
			{
				// Sort fields are inserted at the position of their sort expression in the query,
				// keeping the query's sort order.
				AddSortFieldIfFieldIsSort(tableTree, queryTree, attributeRef, field);
			}

			// Show the column if it appears in the output.
			if (attributeRef.IsField)
			{
				// Once any reference shows the field, it stays shown even if another reference
				// only uses it.
				field.IsHidden = false;
			}

			field.IsField |= attributeRef.IsField;
		    
			if (!tableTree._tableTreeFields.ContainsKey(attributeRef))
			{
				tableTree._tableTreeFields.Add(attributeRef, field);
			}
		 
		}

		private static void ProcessLiteral(SqlTree tableTree, SqlNode tableTreeNode, Literal literal)
		{
			// Calculate the new alias. Literals do not have underscored names, so we need to create one.
			string name = literal.ExpressionName;

			var field = new SqlLiteral(name, literal.IsField, literal.DataType, literal.Value);

			// Reference the column from this node so the value of the literal 
			// will be returned with this node.
			tableTreeNode.Fields.Add(field);

			// Name and ExpressionName are the same value, so this branch is not reached as
			// written.
			if (literal.ExpressionName != name)
			{
				field.IsHidden = true;
				tableTree._fieldMaps.Add(new SqlFieldMap(literal.ExpressionName, new SqlExpressionCollection{field}));
			}

			if (!tableTree._tableTreeFields.ContainsKey(literal))
			{
				tableTree._tableTreeFields.Add(literal, field);
			}
		}

		private static void ProcessParameter(SqlTree tableTree, SqlNode tableTreeNode, Parameter parameter)
		{
			var field = new SqlParameter(parameter.ExpressionName, parameter.SemanticParameter);

			tableTreeNode.Fields.Add(field);

			if (!tableTree._tableTreeFields.ContainsKey(parameter))
			{
				tableTree._tableTreeFields.Add(parameter, field);
			}
		}

		private static void ProcessNull(SqlTree tableTree, SqlNode tableTreeNode, Expression treeNull)
		{
			string displayName = treeNull.ExpressionName;

			var field = new SqlNull(displayName, treeNull.IsField);

			tableTreeNode.Fields.Add(field);

			if (treeNull.ExpressionName != displayName)
			{
				field.IsHidden = true;
				tableTree._fieldMaps.Add(new SqlFieldMap(treeNull.ExpressionName, new SqlExpressionCollection{field}));
			}

			if (!tableTree._tableTreeFields.ContainsKey(treeNull))
			{
				tableTree._tableTreeFields.Add(treeNull, field);
			}
		}

		/// <summary>
		/// Records sort on a function.
		/// </summary>
		/// <param name="tableTree"></param>
		/// <param name="queryTree">Corresponding semantic tree.</param>
		/// <param name="treeExpression">Function which may have a corresponding sort expression.</param>
		/// <param name="tableTreeField">Field to sort with.</param>
		private static void AddSortFieldIfFieldIsSort(SqlTree tableTree, QueryTree queryTree, Expression treeExpression, SqlExpression tableTreeField)
		{
			if (!tableTree._suppressSortFieldProcessing)
			{
				SortExpression sortExpression = queryTree.Sorting.Find(treeExpression);
				// Kept at the query's index; the collection enumerates by that position.
				if (sortExpression != null)
					tableTree._sortFields.Insert(queryTree.Sorting.IndexOf(sortExpression), 
						new SqlSortField(tableTreeField, sortExpression.Direction));
			}
		}

		/// <summary>
		/// Process the queued of functions; for each respective expressions in the tree,
		/// create a column to be added of to the node.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Corresponding semantic tree.</param>
		private static void ProcessExpressions(SqlTree tableTree, QueryTree queryTree)
		{
			// The queue is a dictionary, so functions are converted in insertion order, and adding
			// to it while iterating would throw.
			foreach (KeyValuePair<Expression, SqlNode> kvp in tableTree._functionsToProcess)
			{
				// Process the expression and add the resulting field to its node.
				SqlExpression newField = ProcessExpression(tableTree, kvp.Value, kvp.Key, queryTree);
				if (newField != null)
				{
					kvp.Value.Fields.Add(newField);
				}
			}
		}

		/// <summary>
		/// Process a semantic tree expression and return a table tree expression.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Corresponding semantic tree.</param>
		/// <param name="tableTreeNode">Node to which the expression will be added to.</param>
		/// <param name="treeExpression">Expression to process.</param>
		/// <exception cref="NotSupportedException">
		/// Thrown when expression type (<paramref name="treeExpression"/>) is not supported.
		/// </exception>
		private static SqlExpression ProcessExpression(SqlTree tableTree, SqlNode tableTreeNode, Expression treeExpression, QueryTree queryTree)
		{
			var func = treeExpression as Function;
			if (func != null)
			{
				SqlExpression newField = ProcessFunction(tableTree, queryTree, tableTreeNode, func);
				var calculatedField = tableTreeNode.Fields.Find(treeExpression);
				// If the node already holds a placeholder column for this expression, the result
				// becomes that column's underlying field and null is returned so the caller adds
				// nothing.
				if (calculatedField != null)
				{
					calculatedField.UnderlayingField = newField;
					return null;
				}
				else
				{
					return newField;
				}
			}
			var entity = treeExpression as Entity;
			if (entity != null)
			{
				return ProcessField(tableTree, entity);
			}
			var attribute = treeExpression as Attribute;
			if (attribute != null)
			{
				SqlExpression newField = ProcessField(tableTree, attribute);
				var calculatedField = tableTreeNode.Fields.Find(treeExpression);
				if (calculatedField != null)
				{
					calculatedField.UnderlayingField = newField;
					return null;
				}
				else
				{
					return newField;
				}
			}
			var literal = treeExpression as Literal;
			if (literal != null)
			{
				return ProcessLiteral(treeExpression, literal);
			}
			var parameter = treeExpression as Parameter;
			if (parameter != null)
			{
				return ProcessParameter(treeExpression, parameter);
			}
			var xnull = treeExpression as Null;
			if(xnull != null)
			{
				return ProcessNull(xnull);
			}
			throw new NotSupportedException("Expression of type '" + treeExpression.GetType() + "' is not supported.");
		}

		/// <summary>
		/// Process a semantic tree function and return a new table tree function.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="queryTree">Corresponding semantic tree.</param>
		/// <param name="tableTreeNode">Node to which the expression will be added to.</param>
		/// <param name="function">Function to process.</param>
		private static SqlExpression ProcessFunction(SqlTree tableTree, QueryTree queryTree, SqlNode tableTreeNode, Function function)
		{
			SqlFunction tableTreeFunction = new SqlFunction(
				function.ExpressionName, 
				function.IsField,
				function.FunctionName, 
				function.IsAggregate);

			// Get underscored semantic tree child and create it as an operand object 
			// for the tree function.
			foreach (Expression child in (IEnumerable<Expression>)function.Children)
				tableTreeFunction.Fields.Add(ProcessExpression(tableTree, tableTreeNode, child, queryTree));
			
			// Add sort option to function.
			AddSortFieldIfFieldIsSort(tableTree, queryTree, function, tableTreeFunction);

			return tableTreeFunction;
		}

		/// <summary>
		/// Process a semantic tree field.
		/// </summary>
		/// <param name="tableTree">Table tree on which processing it being done.</param>
		/// <param name="treeExpression">Expression to process.</param>
		private static SqlExpression ProcessField(SqlTree tableTree, Expression treeExpression)
		{
			// The indexer throws KeyNotFoundException when the expression was never registered
			// during node processing.
			SqlExpression field = tableTree._tableTreeFields[treeExpression];

			// For non-output fields the depth follows the expression, one level deeper when
			// aggregated.
			if (!field.IsField)
			{
				field.AccessibilityDepth = treeExpression.AccessibilityDepth;
				if (treeExpression.IsAggregate) 
					field.AccessibilityDepth += 1;
			}
			return field;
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
	}
}
