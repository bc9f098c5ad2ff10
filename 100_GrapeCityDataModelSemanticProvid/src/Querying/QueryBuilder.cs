/*
 * Turns a semantic query of hierarchies, groupings, measure groups, filters and sort fields into
 * one or more QueryTree objects, each rooted in an entity node whose child roles form the joins.
 * Build first gathers every grouping, detail and measure into Context records; at this stage only
 * root nodes, entity parameters and security filters touch the tree. BuildTrees then converts
 * those contexts into query expressions and hangs them on nodes found or created by ProcessPath.
 * Aggregates that CheckSeparatedAggregate flags each get their own sub-builder, which repeats the
 * common fields on a cloned root. Every created expression is recorded in _expressionMap against
 * its definition expression, and Build uses that map to resolve sort fields on the first tree.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    /// <summary>
    /// Holds one tree under construction; a sub-builder from CreateSubTree is a second instance
    /// sharing the compiler, service provider, query parameters and sort-field collection.
    /// </summary>
    internal sealed class QueryBuilder
    {
        /// <summary>
        /// Used only to ask whether a definition expression compiles as an aggregate.
        /// </summary>
        private readonly FunctionCompilerManager _compiler;
        /// <summary>
        /// Root entity node of the tree; every path walk in ProcessPath starts here.
        /// </summary>
        private Node _root;
        /// <summary>
        /// Compiled hierarchy filter, set by BuildTrees only when the query has exactly one
        /// hierarchy.
        /// </summary>
        private Expression _filter;
        /// <summary>
        /// Query parameters from Build; GetEntityParameterValue may overwrite their values with
        /// wrapping expressions.
        /// </summary>
        private IEnumerable<SemanticModeling.Definition.Parameter> _queryParameters;
        /// <summary>
        /// Filled only on the first builder, from the sort fields that FindExpression can map.
        /// </summary>
        private readonly SortExpressionCollection _sorting;
        /// <summary>
        /// Set once any detail or measure compiles as an aggregate, and copied into sub-builders.
        /// </summary>
        private bool _containsAggregates;
        /// <summary>
        /// Starts from the service option and can only be switched on afterwards, by an entity
        /// grouping with an empty path.
        /// </summary>
        private bool _discourageDistinct;
        /// <summary>
        /// Per tree node, maps each definition role already walked to the tree role created for it,
        /// so repeated paths reuse one join instead of adding a duplicate child.
        /// </summary>
        private readonly IDictionary<Node, IDictionary<SemanticModeling.Definition.Role, Role>> _roleMap;
        /// <summary>
        /// Maps each created query expression to the definition expression it came from;
        /// FindExpression searches it in reverse.
        /// </summary>
        private readonly IDictionary<Expression, SemanticModeling.Definition.Expression> _expressionMap;
        /// <summary>
        /// Sort fields of the most recent hierarchy; the same instance is shared with sub-builders,
        /// so replacements made in any builder are visible to all of them.
        /// </summary>
        private SortFieldCollection _sortFields;
        private readonly SemanticModeling.Extensibility.IServiceProvider _serviceProvider;
        /// <summary>
        /// Cached lazily by the CommandProcessingObserver property.
        /// </summary>
        private ICommandProcessingObserver _commandProcessingObserver;

        /// <summary>
        /// The maps and sort collection are created here, while the root, filter and parameters are
        /// only assigned later by Build or CreateSubTree.
        /// </summary>
        internal QueryBuilder(FunctionCompilerManager compiler, SemanticModeling.Extensibility.IServiceProvider serviceProvider)
        {
            _roleMap = new Dictionary<Node, IDictionary<SemanticModeling.Definition.Role, Role>>();
            _expressionMap = new Dictionary<Expression, SemanticModeling.Definition.Expression>();
            _sorting = new SortExpressionCollection();

            _compiler = compiler;
            _serviceProvider = serviceProvider;
            SetDiscourageDistinctOption();
        }

        /// <summary>
        /// Returns an empty array when there is nothing to group or measure. Otherwise it returns
        /// one tree for the main builder (when it has shared aggregates or no aggregates at all)
        /// plus one tree per separated aggregate.
        /// </summary>
        public QueryTree[] Build(SemanticQuery semanticQuery)
        {
            if (semanticQuery.Hierarchies.Count == 0 && semanticQuery.MeasureGroups.Count == 0)
                return new QueryTree[0];

            // Stored before any root node is created, because CreateEntityNode resolves entity
            // parameters from these values.
            _queryParameters = semanticQuery.Parameters;

            var fields = new List<Context>();

            foreach (var hierarchy in semanticQuery.Hierarchies)
            {
                ProcessHierarchy(hierarchy, fields);
            }

            foreach (var measureGroup in semanticQuery.MeasureGroups)
            {
                ProcessMeasureGroup(measureGroup, fields);
            }

            // BuildTrees puts this builder first whenever it is included; otherwise the first
            // sub-builder receives the sorting.
            var builders = BuildTrees(semanticQuery, fields);
            var builder = builders.First();
            // Sort fields whose definition expression was never turned into a query expression on
            // the first builder are silently dropped.
            if (_sortFields != null)
            {
                foreach (var sortField in _sortFields)
                {
                    var expr = builder.FindExpression(sortField.Expression);
                    if (expr != null)
                    {
                        builder._sorting.Add(new SortExpression(expr, sortField.SortDirection));
                    }
                }
            }

            var trees = new QueryTree[builders.Length];
            for (int i = 0; i < builders.Length; ++i)
            {
                trees[i] = builders[i].ToTree();
            }

            return trees;
        }

        /// <summary>
        /// Each hierarchy replaces _root and _sortFields, so with several hierarchies the last
        /// one's root receives all fields that BuildTrees processes later. Its groupings only queue
        /// contexts here.
        /// </summary>
        private void ProcessHierarchy(Hierarchy hierarchy, ICollection<Context> fields)
        {
            _root = CreateEntityNode(hierarchy.BaseEntity);
            _sortFields = new SortFieldCollection(hierarchy);
            _sortFields.AddRange(hierarchy.SortFields);

            foreach (var grouping in hierarchy.Groupings)
            {
                ProcessGrouping(grouping, fields);
            }

            // Applied immediately to the current root, whose SecurityFilter is then checked by
            // ProcessMeasureGroup and BuildTrees before they add the filter again.
            ProcessSecurityFilter(null, hierarchy.BaseEntity.DefaultSecurityFilter);
        }

        private void ProcessMeasureGroup(MeasureGroup measureGroup, ICollection<Context> fields)
        {
            var entity = measureGroup.BaseEntity;
            // Reuses the root of a preceding hierarchy or measure group, so measures are attached
            // to that root rather than to their own base entity.
            _root = _root ?? CreateEntityNode(entity);

            foreach (var measure in measureGroup.Measures)
            {
                ProcessDetail(entity, measure, null, fields);
            }

            if (_root.SecurityFilter == null)
            {
                ProcessSecurityFilter(null, measureGroup.BaseEntity.DefaultSecurityFilter);
            }
        }

        /// <summary>
        /// An entity grouping becomes a field for the entity itself plus one field per detail; its
        /// details get the grouping's path as leading path and its length as level. Any other
        /// grouping becomes a single field.
        /// </summary>
        private void ProcessGrouping(Grouping grouping, ICollection<Context> fields)
        {
            var entRefNode = grouping.Expression.Node as EntityReferenceNode;
            if (entRefNode != null)
            {
                var entity = entRefNode.Entity;

                // An entity grouped directly on the root, without a role path, switches distinct
                // off for the whole tree.
                if (grouping.Expression.Path.Count == 0)
                {
                    _discourageDistinct = true;
                }

                var entityContext = new Context(grouping.Expression, null, 0);
                fields.Add(entityContext);

                foreach (var detail in grouping.Details)
                {
                    ProcessDetail(entity, detail, grouping.Expression.Path, fields);
                }
            }
            else
            {
                var expression = grouping.Expression;
                var groupingContext = new Context(expression, null, 0);
                fields.Add(groupingContext);
            }
        }

        /// <summary>
        /// Aggregate details ignore additionalPath and are evaluated from the root. Non-aggregate
        /// details are placed under the grouping's path, with the path length as the level that
        /// Context.Depth subtracts.
        /// </summary>
        private void ProcessDetail(SemanticModeling.Definition.Entity entity, SemanticModeling.Definition.Expression expression, ExpressionPath additionalPath, ICollection<Context> fields)
        {
            if (string.IsNullOrEmpty(expression.Name))
                throw new InvalidOperationException("Grouping detail expression cannot have null or empty name");

            Context detailContext;

            if (_compiler.Compile(entity, expression).IsAggregate)
            {
                _containsAggregates = true;
                detailContext = new Context(expression);
            }
            else
            {
                // For example, a grouping path of [Orders] gives level 1 and leading path
                // [Orders]; with no path both are null and zero.
                var parentExpressionLevel = additionalPath?.Count ?? 0;
                detailContext = new Context(expression, ConvertPath(additionalPath), parentExpressionLevel);
            }

            fields.Add(detailContext);
        }

        /// <summary>
        /// Splits fields into non-aggregates, shared aggregates and separated aggregates. Common
        /// fields and shared aggregates go into this builder, and each separated aggregate gets a
        /// sub-builder that also holds every common field. For example, two common fields, one
        /// shared aggregate and two separated ones yield three builders: this one and two sub-trees
        /// each holding the two common fields plus one aggregate.
        /// </summary>
        private QueryBuilder[] BuildTrees(SemanticQuery semanticQuery, IEnumerable<Context> fields)
        {
            List<Context> commonFields = new List<Context>();
            List<Context> aggregates = new List<Context>();
            List<Context> separatedAggregates = new List<Context>();

            foreach (var field in fields)
            {
                if (!field.IsAggregate)
                {
                    commonFields.Add(field);
                }
                else
                {
                    if (CheckSeparatedAggregate(field.Expression))
                    {
                        separatedAggregates.Add(field);
                    }
                    else
                    {
                        aggregates.Add(field);
                    }
                }
            }

            var builders = new List<QueryBuilder>();

            // Common fields are processed before aggregates, so their nodes and roles exist first.
            foreach (var commonField in commonFields)
            {
                ProcessField(commonField);
            }

            foreach (var aggregate in aggregates)
            {
                ProcessField(aggregate);
            }

            // With no aggregates at all, this builder alone carries the query.
            if (separatedAggregates.Count == 0 && aggregates.Count == 0)
            {
                builders.Add(this);
            }
            else
            {
                // This builder is dropped when every aggregate is separated, even though the
                // common fields were already processed into it.
                if (aggregates.Count != 0)
                {
                    builders.Add(this);
                }

                foreach (var separatedAggregate in separatedAggregates)
                {
                    // Cloned after this builder's fields were added, so the sub-tree begins from
                    // the root as it stands at this point but with an empty role map.
                    var tree = CreateSubTree();

                    foreach (var commonField in commonFields)
                    {
                        tree.ProcessField(commonField);
                    }

                    tree.ProcessField(separatedAggregate);
                    builders.Add(tree);
                }
            }

            // The hierarchy filter and a missing root security filter are applied to every builder
            // separately, so each tree gets its own compiled copy.
            foreach (var builder in builders)
            {
                if (semanticQuery.Hierarchies.Count == 1)
                {
                    var hierarchy = semanticQuery.Hierarchies[0];

                    if (hierarchy.Filter != null)
                    {
                        var compResult = _compiler.Compile(hierarchy.BaseEntity, hierarchy.Filter);
                        // The filter context is not a field, so attribute and entity references
                        // inside it return expressions instead of being attached to nodes and
                        // returning null.
                        var commonContext = new Context(hierarchy.Filter, compResult.IsAggregate);
                        builder._filter = builder.ProcessExpression(commonContext);
                    }

                    if (builder._root.SecurityFilter == null)
                    {
                        builder.ProcessSecurityFilter(null, hierarchy.BaseEntity.DefaultSecurityFilter);
                    }
                }
            }

            return builders.ToArray();
        }

        /// <summary>
        /// The filter path is the relative path followed by the filter's own roles. For example,
        /// relativePath [Orders] and a filter path [Region] walk Orders then Region from the root.
        /// </summary>
        private void ProcessSecurityFilter(IEnumerable<SemanticModeling.Definition.Role> relativePath, AttributeReference securityFilter)
        {
            if (securityFilter == null)
                return;

            var path = CombinePath(securityFilter.Path, relativePath);
            var context = new Context(securityFilter.Attribute.Expression, path, 0);
            var processed = ProcessExpression(context);
            // A field-level attribute or entity reference returns null because it was already
            // attached to its node, and in that case SecurityFilter stays unset.
            if (processed != null)
            {
                var node = ProcessPath(context, context.Path);
                node.SecurityFilter = processed;
            }
        }

        /// <summary>
        /// A null result means the expression attached itself to its node during processing.
        /// </summary>
        private void ProcessField(Context field)
        {
            var expression = ProcessExpression(field);
            if (expression == null)
                return;
            var node = ProcessPath(field, field.Path);
            node.Expressions.Add(expression);
        }

        /// <summary>
        /// Dispatches on the node type of the definition expression; a node of any other type
        /// throws.
        /// </summary>
        private Expression ProcessExpression(Context context)
        {
            var functionNode = context.Expression.Node as FunctionNode;
            if (functionNode != null)
            {
                return ProcessFunction(context, functionNode);
            }

            var entRefNode = context.Expression.Node as EntityReferenceNode;
            if (entRefNode != null)
            {
                return ProcessEntityReference(context, entRefNode);
            }

            var attrRefNode = context.Expression.Node as AttributeReferenceNode;
            if (attrRefNode != null)
            {
                return ProcessAttributeReference(context, attrRefNode);
            }

            var literalNode = context.Expression.Node as LiteralNode;
            if (literalNode != null)
            {
                return ProcessLiteral(context, literalNode);
            }

            var paramRefNode = context.Expression.Node as ParameterReferenceNode;
            if (paramRefNode != null)
            {
                return ProcessParameter(context, paramRefNode);
            }

            if (context.Expression.Node is NullNode)
            {
                return ProcessNull(context);
            }

            throw new InvalidOperationException(string.Format("Invalid expression with node '{0}'", context.Expression.Node.GetType()));
        }

        /// <summary>
        /// Arguments are processed in order with non-field contexts whose path is the parent's
        /// combined path, so nested references return their expressions to become the function's
        /// children.
        /// </summary>
        private Expression ProcessFunction(Context context, FunctionNode functionNode)
        {
            var functionInfo = context.ToFunction(this, functionNode);
            foreach (var argument in functionNode.Arguments)
            {
                functionInfo.Children.Add(ProcessExpression(new Context(context, argument)));
            }
            return functionInfo;
        }

        /// <summary>
        /// The entity is always added to the node at the end of its combined path. As a field it
        /// marks that node as data-bound and returns null; otherwise it marks the root and is also
        /// returned to the caller.
        /// </summary>
        private Entity ProcessEntityReference(Context context, EntityReferenceNode entityRefNode)
        {
            var entityInfo = context.ToEntity(this, entityRefNode);
            var node = ProcessPath(context, CombinePath(context.Expression.Path, context.Path));
            node.Expressions.Add(entityInfo);

            if (context.IsField)
            {
                node.ContainsDataBinding = true;
            }
            else
            {
                _root.ContainsDataBinding = true;
                return entityInfo;
            }

            return null;
        }

        /// <summary>
        /// Adds the attribute to its node, and builds an attribute with a calculated or own
        /// expression from that expression. When the context is aggregate or AccessibilityDepth is
        /// zero, the inner expression replaces the attribute entirely; otherwise it becomes the
        /// attribute's child.
        /// </summary>
        private Expression ProcessAttributeReference(Context context, AttributeReferenceNode attributeRefNode)
        {
            AttributeInfo attributeInfo;
            var attributeInfoRes = context.ToAttribute(this, attributeRefNode, out attributeInfo);
            var node = ProcessPath(context, CombinePath(context.Expression.Path, context.Path));

            // A calculated attribute takes precedence over the attribute's own expression.
            var expression = attributeRefNode.CalculatedAttribute ?? attributeRefNode.Attribute.Expression;

            if (expression != null)
            {
                bool isExprAggregate = context.IsAggregate || attributeInfoRes.AccessibilityDepth == 0;
                // The inner expression keeps the field flag only when it will replace the
                // attribute, and it inherits IsAggregate from the outer context rather than
                // isExprAggregate.
                var exprContext = new Context(context, expression, CombinePath(context.Expression.Path, context.Path), isExprAggregate);
                var exprExpressionInfo = this.ProcessExpression(exprContext);

                if (isExprAggregate)
                {
                    if (context.IsField)
                    {
                        // Sort fields that named the attribute are redirected to the inner
                        // expression, and the inner expression takes the attribute's name, so
                        // sorting and output still refer to it.
                        _sortFields?.Replace(_expressionMap[attributeInfoRes], _expressionMap[exprExpressionInfo]);
                        exprExpressionInfo.ExpressionName = attributeInfoRes.ExpressionName;
                    }

                    return exprExpressionInfo;
                }
                attributeInfoRes.Children.Add(exprExpressionInfo);
            }
            else
            {
                // A plain stored attribute reads data directly, so the root is marked as
                // data-bound.
                _root.ContainsDataBinding = true;
            }

            node.Expressions.Add(attributeInfoRes);

            Notify(attributeInfo);
            // Field attributes stay only on their node; non-field ones are also returned to become
            // part of an enclosing expression.
            return context.IsField ? null : attributeInfoRes;
        }

        private Expression ProcessLiteral(Context context, LiteralNode literalNode)
        {
            return context.ToLiteral(this, literalNode);
        }

        private Expression ProcessParameter(Context context, ParameterReferenceNode node)
        {
            return context.ToParameter(this, node);
        }

        private Expression ProcessNull(Context context)
        {
            return context.ToNull(this);
        }

        /// <summary>
        /// Walks the roles from the root, creating an entity node and a join for each role not yet
        /// seen from the current node, and returns the final node. A null or empty path returns the
        /// root.
        /// </summary>
        private Node ProcessPath(Context ctx, IEnumerable<SemanticModeling.Definition.Role> path)
        {
            var node = _root;
            if (path != null)
            {
                // Collects the roles walked so far, so a new entity's security filter can be
                // placed relative to that position.
                var usedRoles = new List<SemanticModeling.Definition.Role>();
                foreach (var role in path)
                {
                    usedRoles.Add(role);

                    IDictionary<SemanticModeling.Definition.Role, Role> roleMapForNode;
                    if (!_roleMap.TryGetValue(node, out roleMapForNode))
                    {
                        roleMapForNode = new Dictionary<SemanticModeling.Definition.Role, Role>();
                        _roleMap.Add(node, roleMapForNode);
                    }

                    Role treeRole;
                    if (!roleMapForNode.TryGetValue(role, out treeRole))
                    {
                        var relEntity = CreateEntityNode(role.RelatedEntity);
                        treeRole = new Role(role.Binding, relEntity);
                        node.Children.Add(treeRole);
                        // The role is cached before its security filter is processed: the filter
                        // walks usedRoles again from the root and must find this join instead of
                        // creating it a second time.
                        roleMapForNode.Add(role, treeRole);

                        // CombinePath copies usedRoles into a new list, so roles appended on later
                        // iterations do not change the filter's path.
                        ProcessSecurityFilter(usedRoles, role.RelatedEntity.DefaultSecurityFilter);
                    }

                    node = treeRole.Target;
                }
            }

            return node;
        }

        private QueryTree ToTree()
        {
            return new QueryTree(_root, _filter, _sorting, _containsAggregates, _discourageDistinct);
        }

        /// <summary>
        /// Returns the first query expression created from this definition expression, or null when
        /// none was, as happens for details processed only in another builder.
        /// </summary>
        private Expression FindExpression(SemanticModeling.Definition.Expression expression)
        {
            return _expressionMap
                .Where(pair => pair.Value == expression)
                .Select(pair => pair.Key)
                .FirstOrDefault();
        }

        /// <summary>
        /// Decides whether an aggregate needs its own tree. It does when the first role of the path
        /// is ZeroOrOne or MultipleStrict, when it references an entity or a stored attribute, or
        /// when any function argument or attribute expression does so. Literals, parameters and
        /// nulls do not.
        /// </summary>
        private static bool CheckSeparatedAggregate(SemanticModeling.Definition.Expression expression)
        {
            if (expression.Path.Count != 0)
            {
                // Only the first role of the path is inspected; later roles do not affect the
                // result.
                if (expression.Path[0].Role.Cardinality == Cardinality.ZeroOrOne
                    || expression.Path[0].Role.Cardinality == Cardinality.MultipleStrict)
                {
                    return true;
                }
            }

            var functionNode = expression.Node as FunctionNode;
            if (functionNode != null)
            {
                return functionNode.Arguments.Any(CheckSeparatedAggregate);
            }

            if (expression.Node is EntityReferenceNode)
            {
                return true;
            }

            var attributeReferenceNode = expression.Node as AttributeReferenceNode;
            if (attributeReferenceNode != null)
            {
                if (attributeReferenceNode.CalculatedAttribute != null)
                {
                    return CheckSeparatedAggregate(attributeReferenceNode.CalculatedAttribute);
                }
                // A stored attribute without an expression counts as separated; an attribute with
                // an expression is judged by that expression.
                return attributeReferenceNode.Attribute.Expression == null || CheckSeparatedAggregate(attributeReferenceNode.Attribute.Expression);
            }

            return false;
        }

        /// <summary>
        /// Every entity parameter must resolve to a value, otherwise creation throws. Each value is
        /// compiled with an aggregate field context and stored on the node under the parameter's
        /// name.
        /// </summary>
        private Node CreateEntityNode(SemanticModeling.Definition.Entity entity)
        {
            var node = new Node(entity.Binding);
            foreach (var entityParameter in entity.Parameters)
            {
                SemanticModeling.Definition.Expression expression = this.GetEntityParameterValue(entityParameter);
                if (expression == null)
                    throw new InvalidOperationException("The value required for entity parameter is not specified.");

                var paramContext = new Context(expression);
                var compiledValue = this.ProcessExpression(paramContext);
                node.Parameters.Add(new NodeParameter { Name = entityParameter.Name, Expression = compiledValue });
            }

            return node;
        }

        /// <summary>
        /// Takes the parameter's own value first. Otherwise it matches a query parameter whose name
        /// equals the parameter id text, ignoring case. When no value is found it returns null,
        /// which CreateEntityNode rejects.
        /// </summary>
        private SemanticModeling.Definition.Expression GetEntityParameterValue(EntityParameter entityParameter)
        {
            SemanticModeling.Definition.Expression expression = entityParameter.Value;

            if (expression == null)
            {
                // Use parameter in query parameters collection.
                var queryParam = _queryParameters.FirstOrDefault(qp => qp.Name.Equals(entityParameter.Id.ToString(), StringComparison.InvariantCultureIgnoreCase));
                if (queryParam != null)
                {
                    object value = queryParam.Value;

                    // A query parameter already holding an expression, including one written back
                    // below, is used as it is.
                    if (value is SemanticModeling.Definition.Expression valueExpression)
                    {
                        expression = valueExpression;
                    }
                    else
                    {
                        // Null and DBNull become a null node; any other value becomes a literal
                        // typed with the query parameter's data type.
                        var val = value == null || value == DBNull.Value ? new NullNode() : (ExpressionNode)(new LiteralNode { DataType = queryParam.DataType, Value = value });
                        expression = new SemanticModeling.Definition.Expression(queryParam.Name, val);

                        // Writing the wrapper back means later lookups for the same parameter
                        // reuse this expression instance instead of building a new one.
                        queryParam.Value = expression;
                    }
                }
            }

            return expression;
        }

        private QueryBuilder CreateSubTree()
        {
            // Shares _sortFields and the query parameters by reference, while the root is cloned.
            // Because the constructor runs first, the discourage-distinct value here overwrites
            // the one it reads from the service option.
            return new QueryBuilder(this._compiler, _serviceProvider)
            {
                _root = _root.Clone(),
                _queryParameters = _queryParameters,
                _sortFields = _sortFields,
                _containsAggregates = _containsAggregates,
                _discourageDistinct = this._discourageDistinct
            };
        }

        private static ICollection<SemanticModeling.Definition.Role> ConvertPath(ExpressionPath path)
        {
            return path == null ? null : CombinePath(path, null);
        }

        /// <summary>
        /// Puts the leading roles first, then the expression path's roles, into a new list; a null
        /// leading path counts as empty. For example, leading [A] and a path of B, C give [A, B,
        /// C].
        /// </summary>
        internal static ICollection<SemanticModeling.Definition.Role> CombinePath(ExpressionPath path, IEnumerable<SemanticModeling.Definition.Role> additionalLeadingPath)
        {
            return (additionalLeadingPath ?? Enumerable.Empty<SemanticModeling.Definition.Role>()).Concat(path.Select(item => item.Role)).ToList();
        }

        /// <summary>
        /// Returns null without a service provider; a null lookup result is not cached, so the
        /// lookup repeats on the next access.
        /// </summary>
        private ICommandProcessingObserver CommandProcessingObserver
        {
            get
            {
                if (_commandProcessingObserver == null)
                {
                    if (_serviceProvider == null)
                        return null;
                    _commandProcessingObserver = _serviceProvider.Get<ICommandProcessingObserver>();
                }
                return _commandProcessingObserver;
            }
        }

        private void Notify(AttributeInfo attributeInfo)
        {
            if (CommandProcessingObserver != null)
            {
                CommandProcessingObserver.Notify(attributeInfo);
            }
        }

        /// <summary>
        /// Defaults to false when no option service is registered.
        /// </summary>
        private void SetDiscourageDistinctOption()
        {
            _discourageDistinct = _serviceProvider.Get<ISemanticQueryBuilderOption>()?.AlwaysDiscourageDistinct ?? false;
        }

        /// <summary>
        /// Carries what the To methods need for one expression: the leading role path, whether the
        /// result is a field placed on a node, whether it is aggregate, and the level to subtract
        /// when computing depth.
        /// </summary>
        private struct Context
        {
            public readonly ICollection<SemanticModeling.Definition.Role> Path;
            public readonly SemanticModeling.Definition.Expression Expression;
            public readonly bool IsField;
            public readonly bool IsAggregate;
            public readonly int Level;

            /// <summary>
            /// Depth counts the roles below the owning field's level. For example, a detail under a
            /// grouping on [Orders] (level 1) whose function argument has path [Customer] gets an
            /// argument Path of [Orders], so depth is 1 + 1 - 1 = 1. Fields always report
            /// int.MaxValue.
            /// </summary>
            public int Depth
            {
                get
                {
                    if (!IsField)
                        return this.Expression.Path.Count + this.Path.Count - this.Level;
                    return int.MaxValue;
                }
            }

            /// <summary>
            /// Used for the hierarchy filter: not a field, empty leading path, with aggregation
            /// decided by the compiler.
            /// </summary>
            public Context(SemanticModeling.Definition.Expression expression, bool isAggregate)
            {
                this.Path = new SemanticModeling.Definition.Role[0];
                this.Expression = expression;
                this.IsAggregate = isAggregate;
                this.IsField = false;
                this.Level = 0;
            }

            /// <summary>
            /// Used for aggregate measures and for entity parameter values: an aggregate field with
            /// an empty path.
            /// </summary>
            public Context(SemanticModeling.Definition.Expression expression)
            {
                this.Path = new SemanticModeling.Definition.Role[0];
                this.Expression = expression;
                this.IsAggregate = true;
                this.IsField = true;
                this.Level = 0;
            }

            /// <summary>
            /// Used for non-aggregate groupings and details; the leading path may be null when
            /// there is no grouping path.
            /// </summary>
            public Context(SemanticModeling.Definition.Expression expression, ICollection<SemanticModeling.Definition.Role> additionalLeadingPath, int parentExpressionLevel)
            {
                this.Path = additionalLeadingPath;
                this.Expression = expression;
                this.IsAggregate = false;
                this.IsField = true;
                this.Level = parentExpressionLevel;
            }

            /// <summary>
            /// Used for the expression behind an attribute; it keeps the aggregate flag and level
            /// of the referencing context.
            /// </summary>
            public Context(Context context, SemanticModeling.Definition.Expression expression, ICollection<SemanticModeling.Definition.Role> additionalLeadingPath, bool preserveIsField)
            {
                this.Path = additionalLeadingPath;
                this.Expression = expression;
                this.IsAggregate = context.IsAggregate;
                this.IsField = preserveIsField ? context.IsField : false;
                this.Level = context.Level;
            }

            /// <summary>
            /// Used for function arguments: the parent's path and expression path are combined into
            /// the leading path, and the argument is never a field.
            /// </summary>
            public Context(Context context, SemanticModeling.Definition.Expression argument)
            {
                Path = QueryBuilder.CombinePath(context.Expression.Path, context.Path);
                this.Expression = argument;
                this.IsAggregate = context.IsAggregate;
                this.IsField = false;
                this.Level = context.Level;
            }

            /// <summary>
            /// Each To method creates a query expression from this context and registers it in the
            /// given builder's _expressionMap, so sort resolution only sees expressions made by the
            /// builder that processed them.
            /// </summary>
            public Function ToFunction(QueryBuilder builder, FunctionNode node)
            {
                var function = new Function(this.Expression.Name, this.IsField, this.IsAggregate, this.Depth, node.FunctionName, null);
                builder._expressionMap.Add(function, this.Expression);
                return function;
            }

            public Entity ToEntity(QueryBuilder builder, EntityReferenceNode node)
            {
                var name = this.Expression.Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = node.Entity.Name;
                }
                var entity = new Entity(name, this.IsField, this.IsAggregate, this.Depth, node.Entity.Binding);
                builder._expressionMap.Add(entity, this.Expression);
                return entity;
            }

            public Attribute ToAttribute(QueryBuilder builder, AttributeReferenceNode node, out AttributeInfo attributeInfo)
            {
                var name = this.Expression.Name;
                if (string.IsNullOrEmpty(name))
                {
                    // Without an explicit name, the calculated attribute's name wins over the
                    // attribute's own name.
                    name = node.CalculatedAttribute != null ? node.CalculatedAttribute.Name : node.Attribute.Name;
                }

                var binding = node.Attribute != null ? node.Attribute.Binding : null;
                var attribute = new SemanticProvider.Querying.Attribute(name, this.IsField, this.IsAggregate, this.Depth, binding);
                // The entity and attribute names passed to the observer are null when the node has
                // no attribute or the attribute has no entity.
                attributeInfo = new AttributeInfo(node.Attribute != null ? node.Attribute.Entity != null ? node.Attribute.Entity.Name : null : null, node.Attribute != null ? node.Attribute.Name : null);
                builder._expressionMap.Add(attribute, this.Expression);
                return attribute;
            }

            public SemanticProvider.Querying.Expression ToLiteral(QueryBuilder builder, LiteralNode node)
            {
                var literal = new Literal(this.Expression.Name, this.IsField, this.IsAggregate, this.Depth, node.DataType, node.Value);
                builder._expressionMap.Add(literal, this.Expression);
                return literal;
            }

            /// <summary>
            /// Unlike the other query expressions, the parameter is built without the field and
            /// aggregate flags.
            /// </summary>
            public SemanticProvider.Querying.Expression ToParameter(QueryBuilder builder, ParameterReferenceNode node)
            {
                SemanticProvider.Querying.Expression parameter = new SemanticProvider.Querying.Parameter(this.Expression.Name, this.Depth, node.Parameter);
                builder._expressionMap.Add(parameter, this.Expression);
                return parameter;
            }

            public SemanticProvider.Querying.Expression ToNull(QueryBuilder builder)
            {
                var @null = new Null(this.Expression.Name, this.IsField, this.IsAggregate, this.Depth);
                builder._expressionMap.Add(@null, this.Expression);
                return @null;
            }
        }
    }
}
