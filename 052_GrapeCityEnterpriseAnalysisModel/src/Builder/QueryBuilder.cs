/*
 * Turns a semantic structured query into one or more query trees. Build collects a Context for
 * each hierarchy grouping and measure, then ProcessField turns each Context into builder
 * expressions (Function, Attribute, Literal, Parameter, SortExpression). ProcessPath hangs each
 * expression on a Node reached by following its relation path from the root entity node, creating
 * one join Role per relation and node. Every expression created is recorded in _expressionMap
 * against its definition expression, so Build can resolve sort fields afterwards. The hierarchy
 * filter is attached to each builder, and each builder is converted with ToTree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation;
using System.Collections;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Builder
{
    /// <summary>
    /// Builder expression carrying a constant value and its data type, taken from a LiteralNode by
    /// Context.ToLiteral.
    /// </summary>
    public sealed class Literal : Expression
    {
        private readonly GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType _dataType;
        private readonly object _value;

        public Literal(string name, bool isField, bool isAggregate, int accessibilityDepth, GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType dataType, object value)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            _dataType = dataType;
            _value = value;
        }

        public GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType DataType
        {
            get { return _dataType; }
        }

        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// The value is printed before the data type, so value 5 with data type X prints as "5:X".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{1}:{0}", DataType, Value);
        }
    }
    /// <summary>
    /// Query-tree node bound to one model item (an entity), holding the expressions evaluated on it
    /// and the join roles leading to child nodes.
    /// </summary>
    public sealed class Node
    {
        private readonly IModelItem _binding;
        private readonly ExpressionCollection _expressions;
        private readonly RoleCollection _children;
        private readonly IList<NodeParameter> _parameters;

        public Node(IModelItem binding)
        {
            // A node must always have a binding, since ToString and callers read Binding without
            // checks.
            if (binding == null)
                throw new ArgumentNullException("binding");

            _binding = binding;
            _expressions = new ExpressionCollection();
            _children = new RoleCollection();
            _parameters = new List<NodeParameter>();
        }

        public IModelItem Binding
        {
            get { return _binding; }
        }

        public IList<NodeParameter> Parameters
        {
            get { return _parameters; }
        }

        public ExpressionCollection Expressions
        {
            get { return _expressions; }
        }

        public RoleCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Set on the root node by ProcessAttributeReference once any attribute reference is placed
        /// anywhere in the tree.
        /// </summary>
        public bool ContainsDataBinding { get; set; }

        /// <summary>
        /// The clone shares the same binding and the same NodeParameter objects, but starts with
        /// empty Expressions and Children and ContainsDataBinding false.
        /// </summary>
        public Node Clone()
        {
            var clone = new Node(_binding);
            foreach (var p in Parameters)
            {
                clone.Parameters.Add(p);
            }
            return clone;
        }

        public override string ToString()
        {
            return "Table " + Binding.Name;
        }
    }
    /// <summary>
    /// Named expression attached to a node through its Parameters list.
    /// </summary>
    public sealed class NodeParameter
    {
        public string Name { get; set; }
        public Expression Expression { get; set; }
    }
    /// <summary>
    /// Builder expression standing for a null value; ToString always returns "Null".
    /// </summary>
    public sealed class Null : Expression
    {
        public Null(string name, bool isField, bool isAggregate, int accessibilityDepth)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
        }

        public override string ToString()
        {
            return "Null";
        }
    }
    /// <summary>
    /// Builder expression referring to a query parameter; it is created with isField and
    /// isAggregate both false, whatever the Context says.
    /// </summary>
    public sealed class Parameter : Expression
    {
        private readonly GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Parameter _parameter;

        public Parameter(string name, int accessibilityDepth, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Parameter parameter)
            : base(name, false, false, accessibilityDepth)
        {
            // The wrapped definition parameter is required because ParameterName, DataType,
            // Nullable and AllowBlank all read through it.
            if (parameter == null)
                throw new ArgumentNullException("parameter");

            _parameter = parameter;
        }

        public GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Parameter SemanticParameter
        {
            get { return _parameter; }
        }

        public string ParameterName
        {
            get { return _parameter.Name; }
        }

        public GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType DataType
        {
            get { return _parameter.DataType; }
        }

        public bool Nullable
        {
            get { return _parameter.Nullable; }
        }

        public bool AllowBlank
        {
            get { return _parameter.AllowBlank; }
        }

        public override string ToString()
        {
            // Prints the parameter as "@" followed by its name, e.g. "@Year".
            return "@" + ParameterName;
        }
    }
    /// <summary>
    /// Builds query trees from a StructuredQuery; Build is the entry point and the private helpers
    /// share the state held in the fields below.
    /// </summary>
    public sealed class QueryBuilder
    {
        /// <summary>
        /// Compiles definition expressions against an entity; only the IsAggregate flag of the
        /// result is read here.
        /// </summary>
        private readonly FunctionCompilerManager _compiler;
        // query fields
        private Node _root;
        /// <summary>
        /// Filter expression built from the single hierarchy's filter in BuildTrees; stays null
        /// otherwise.
        /// </summary>
        private Expression _filter;
        private IEnumerable<GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Parameter> _queryParameters;
        /// <summary>
        /// Filled only on the first builder, in Build, from the resolved sort fields.
        /// </summary>
        private readonly SortExpressionCollection _sorting;
        private bool _containsAggregates;
        /// <summary>
        /// True when the semantic query is not marked Distinct.
        /// </summary>
        private bool _discourageDistinct;

        // working members
        private readonly IDictionary<Node, IDictionary<IRelation, Role>> _roleMap;
        /// <summary>
        /// Maps each builder expression created by the Context.To* methods back to the definition
        /// expression it came from; FindExpression searches it in reverse.
        /// </summary>
        private readonly IDictionary<Expression, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression> _expressionMap;
        private SortFieldCollection _sortFields;

        /// <summary>
        /// Internal so that only code holding a FunctionCompilerManager creates builders;
        /// CreateSubTree reuses the same compiler.
        /// </summary>
        internal QueryBuilder(FunctionCompilerManager compiler)
        {
            _roleMap = new Dictionary<Node, IDictionary<IRelation, Role>>();
            _expressionMap = new Dictionary<Expression, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression>();
            _sorting = new SortExpressionCollection();
            _compiler = compiler;
            _containsAggregates = false;
        }

        internal QueryTree[] Build(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.StructuredQuery semanticQuery)
        {
            // A query with no hierarchies and no measure groups yields an empty array rather than
            // a tree.
            if (semanticQuery.Hierarchies.Count == 0 && semanticQuery.MeasureGroups.Count == 0)
                return new QueryTree[0];

            _discourageDistinct = !semanticQuery.Distinct;
            _queryParameters = semanticQuery.Parameters;
            // Contexts are gathered for all hierarchies first and then all measure groups, and
            // ProcessField later runs in that order.
            var fields = new List<Context>();
            foreach (var h in semanticQuery.Hierarchies)
            {
                ProcessHierarchy(h, fields);
            }

            foreach (var mg in semanticQuery.MeasureGroups)
            {
                ProcessMeasureGroup(mg, fields);
            }

            var builders = BuildTrees(semanticQuery, fields);

            // Sorting is attached only to the first builder; the other builders keep empty sort
            // collections.
            var main = builders.First();
            if (_sortFields != null)
            {
                foreach (var sortField in _sortFields)
                {
                    // A sort field whose expression was never turned into a builder expression
                    // gives null here and is silently dropped.
                    var sortExpression = main.FindExpression(sortField.Expression);
                    if (sortExpression != null)
                    {
                        main._sorting.Add(new SortExpression(sortExpression, sortField.SortDirection));
                    }
                }
            }

            var trees = new QueryTree[builders.Length];
            for (var i = 0; i < builders.Length; i++)
            {
                trees[i] = builders[i].ToTree();
            }

            return trees;
        }

        /// <summary>
        /// Each call replaces _root and _sortFields, so with several hierarchies the last
        /// hierarchy's base entity and sort fields are the ones kept.
        /// </summary>
        private void ProcessHierarchy(Hierarchy hierarchy, ICollection<Context> fields)
        {
            _root = CreateEntityNode(hierarchy.BaseEntity);
            _sortFields = new SortFieldCollection(hierarchy);
            // The SortFieldCollection is created for this hierarchy and then filled with the
            // hierarchy's own sort fields.
            _sortFields.AddRange(hierarchy.SortFields);

            foreach (var grouping in hierarchy.Groupings)
            {
                ProcessGrouping(grouping, fields);
            }
        }

        private void ProcessMeasureGroup(MeasureGroup measureGroup, ICollection<Context> fields)
        {
            var entity = measureGroup.BaseEntity;
            // A measure group creates the root only when no hierarchy has already set it;
            // otherwise its measures hang off the existing root.
            _root = _root ?? CreateEntityNode(entity);
            foreach (var measure in measureGroup.Measures)
            {
                // No additional path is passed, so a non-aggregate measure gets a null Path and
                // level 0.
                ProcessDetail(entity, measure, null, fields);
            }
        }

        private void ProcessGrouping(Grouping grouping, ICollection<Context> fields)
        {
            var expr = grouping.Expression;

            // Grouping contexts are fields with a null leading path and level 0, so their depth is
            // int.MaxValue and they attach at the root-relative path of the expression itself.
            var context = new Context(expr, null, 0);
            fields.Add(context);
        }

        private void ProcessDetail(IEntity entity, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression, ExpressionPath additionalPath, ICollection<Context> fields)
        {
            // A detail expression must be named because its name becomes the builder expression's
            // name.
            if (string.IsNullOrEmpty(expression.Name))
                throw new InvalidOperationException("Grouping detail expression cannot have null or empty name");

            // The expression is compiled only to learn whether it aggregates.
            var result = _compiler.Compile(entity, expression);

            Context context;
            if (result.IsAggregate)
            {
                // Any aggregate measure marks the whole builder, and the flag is copied into trees
                // built from it.
                _containsAggregates = true;
                // Aggregate contexts are fields with IsAggregate true and an empty leading path.
                context = new Context(expression);
            }
            else
            {
                // The level equals the length of the extra path, so with additionalPath [A, B]
                // level is 2; a null path gives 0.
                var level = additionalPath != null ? additionalPath.Count : 0;
                context = new Context(expression, ConvertPath(additionalPath), level);
            }
            fields.Add(context);
        }

        private QueryBuilder[] BuildTrees(StructuredQuery semanticQuery, IEnumerable<Context> fields)
        {
            var nested = new List<Context>();
            var directAggregates = new List<Context>();
            var separatedAggregates = new List<Context>();

            foreach (var field in fields)
            {
                nested.Add(field);
            }

            var builders = new List<QueryBuilder>();
            // Each collected context is processed on this builder in the order gathered by Build.
            foreach (var field in nested)
            {
                ProcessField(field);
            }
            foreach (var directAggregate in directAggregates)
            {
                ProcessField(directAggregate);
            }

            if (separatedAggregates.Count == 0 && directAggregates.Count == 0)
            {
                builders.Add(this);
            }
            else
            {
                if (directAggregates.Count != 0)
                {
                    builders.Add(this);
                }

                foreach (var separatedAggregate in separatedAggregates)
                {
                    var subBuilder = CreateSubTree();
                    foreach (var context in nested)
                    {
                        subBuilder.ProcessField(context);
                    }

                    subBuilder.ProcessField(separatedAggregate);
                    builders.Add(subBuilder);
                }
            }

            foreach (var builder in builders)
            {
                // The filter is applied only when the query has exactly one hierarchy; with zero
                // or several hierarchies every builder keeps a null filter.
                if (semanticQuery.Hierarchies.Count != 1)
                {
                    continue;
                }

                var hierarchy = semanticQuery.Hierarchies[0];
                if (hierarchy.Filter != null)
                {
                    // Compiling the filter decides whether its context is aggregate; the Context
                    // built here is not a field and has an empty leading path.
                    var variableResult = _compiler.Compile(hierarchy.BaseEntity, hierarchy.Filter);
                    var context = new Context(hierarchy.Filter, variableResult.IsAggregate);
                    // Attribute references inside the filter are also added to their nodes by
                    // ProcessAttributeReference while the filter expression is built.
                    builder._filter = builder.ProcessExpression(context);
                }
            }

            return builders.ToArray();
        }

        /// <summary>
        /// Turns one context into a builder expression and places it on the node reached by the
        /// context's own leading path.
        /// </summary>
        private void ProcessField(Context field)
        {
            Expression expression = ProcessExpression(field);
            // A null result comes from a field attribute reference, which
            // ProcessAttributeReference has already placed on its node.
            if (expression == null)
            {
                // handling of metadata-only field values in operations other than Function.Function
                return;
            }

            var node = ProcessPath(field, field.Path);
            node.Expressions.Add(expression);
        }

        /// <summary>
        /// Dispatches on the definition node type in a fixed order: function, attribute reference,
        /// literal, parameter reference, sort expression; any other node type throws.
        /// </summary>
        private Expression ProcessExpression(Context context)
        {
            {
                var functionNode = context.Expression.Node as FunctionNode;
                if (functionNode != null)
                    return ProcessFunction(context, functionNode);
            }
            {
                var attributeRefNode = context.Expression.Node as AttributeReferenceNode;
                if (attributeRefNode != null)
                    return ProcessAttributeReference(context, attributeRefNode);
            }
            {
                var literalNode = context.Expression.Node as LiteralNode;
                if (literalNode != null)
                    return ProcessLiteral(context, literalNode);
            }
            {
                var node = context.Expression.Node as ParameterReferenceNode;
                if (node != null)
                    return ProcessParameter(context, node);
            }
            {
                var node = context.Expression.Node as SortExpressionNode;
                if (node != null)
                    return ProcessSortExpression(context, node);
            }

            throw new InvalidOperationException(string.Format("Invalid expression with node '{0}'", context.Expression.Node.GetType()));
        }

        /// <summary>
        /// The Function is created and registered first, then each argument is built recursively
        /// and appended in argument order.
        /// </summary>
        private Expression ProcessFunction(Context context, FunctionNode functionNode)
        {
            var function = context.ToFunction(this, functionNode);
            foreach (var e in functionNode.Arguments)
            {
                // Argument contexts carry the combined path of the parent and are never fields, so
                // their depth is finite.
                var ctx = new Context(context, e);
                var argument = ProcessExpression(ctx);
                function.Children.Add(argument);
            }
            return function;
        }

        /// <summary>
        /// The attribute is placed on the node at the context's leading path followed by the
        /// expression's own path, e.g. leading [A] and expression path [B] give A then B.
        /// </summary>
        private Expression ProcessAttributeReference(Context context, AttributeReferenceNode attributeRefNode)
        {
            var attribute = context.ToAttribute(this, attributeRefNode);
            var node = ProcessPath(context, CombinePath(context.Expression.Path, context.Path));
            _root.ContainsDataBinding = true;
            node.Expressions.Add(attribute);
            // Field attributes return null so ProcessField does not add them a second time;
            // non-field attributes (function arguments, filters) are also returned to their
            // caller.
            return context.IsField ? null : attribute;
        }

        private Expression ProcessSortExpression(Context context, SortExpressionNode sortExprNode)
        {
            return context.ToSortExpression(this, sortExprNode);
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
        /// Walks from the root along the relations, reusing an existing Role for a relation already
        /// joined from that node and otherwise creating a child node for the relation's target
        /// entity.
        /// </summary>
        private Node ProcessPath(Context ctx, IEnumerable<IRelation> path)
        {
            var node = _root;
            // A null path (as for grouping and measure contexts) returns the root node itself.
            if (path != null)
            {
                var joinedPath = new List<IRelation>();
                foreach (var join in path)
                {
                    joinedPath.Add(join);

                    IDictionary<IRelation, Role> roleMap;
                    // The per-node role map is created lazily the first time a node is used as the
                    // start of a join.
                    if (!_roleMap.TryGetValue(node, out roleMap))
                    {
                        roleMap = new Dictionary<IRelation, Role>();
                        _roleMap.Add(node, roleMap);
                    }

                    Role role;
                    if (!roleMap.TryGetValue(join, out role))
                    {
                        var subNode = CreateEntityNode(join.TargetEntity);
                        role = new Role(join, subNode);
                        node.Children.Add(role);
                        roleMap.Add(join, role);
                    }

                    // The walk continues from the joined child, so the node returned is the one at
                    // the end of the path.
                    node = role.Target;
                }
            }

            return node;
        }

        /// <summary>
        /// Hands the root, filter, sorting and flags to a new QueryTree; the tree gets the same
        /// Node and collection objects this builder holds.
        /// </summary>
        private QueryTree ToTree()
        {
            return new QueryTree(_root, _filter, _sorting, _containsAggregates, _discourageDistinct);
        }

        /// <summary>
        /// Linear reverse lookup comparing definition expressions with ==; returns null when no
        /// builder expression was created for it.
        /// </summary>
        private Expression FindExpression(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression)
        {
            return
                _expressionMap.Where(pair => pair.Value == expression).Select(pair => pair.Key).FirstOrDefault();
        }

        private bool CheckSeparatedAggregate(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression)
        {
            if (expression.Path.Count != 0 && (expression.Path[0].TargetCardinality == Cardinality.Inverse || expression.Path[0].TargetCardinality == Cardinality.ManyToMany))
            {
                return true;
            }

            {
                var functionNode = expression.Node as FunctionNode;
                if (functionNode != null)
                    return functionNode.Arguments.Any(CheckSeparatedAggregate);
            }

            {
                var attributeNode = expression.Node as AttributeReferenceNode;
                if (attributeNode != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every node, root or joined, is bound to the entity it represents.
        /// </summary>
        private Node CreateEntityNode(IEntity entity)
        {
            var result = new Node(entity);
            return result;
        }

        /// <summary>
        /// The sub-builder starts from a clone of the root, shares parameters, sort fields and
        /// flags, but has its own empty role map, expression map and sorting.
        /// </summary>
        private QueryBuilder CreateSubTree()
        {
            var builder = new QueryBuilder(_compiler);
            builder._root = _root.Clone();
            builder._queryParameters = _queryParameters;
            builder._sortFields = _sortFields;
            builder._containsAggregates = _containsAggregates;
            builder._discourageDistinct = _discourageDistinct;
            return builder;
        }

        /// <summary>
        /// Null stays null; otherwise a new list with the same relations is returned.
        /// </summary>
        private static ICollection<IRelation> ConvertPath(Collection<IRelation> path)
        {
            return (path == null ? null : CombinePath(path, null));
        }

        /// <summary>
        /// The leading path comes first, then the given path: leading [A] with path [B, C] gives
        /// [A, B, C]; a null leading path just copies the path.
        /// </summary>
        internal static ICollection<IRelation> CombinePath(Collection<IRelation> path, IEnumerable<IRelation> additionalLeadingPath)
        {
            return (additionalLeadingPath ?? new IRelation[0]).Concat(path).ToList();
        }

        /// <summary>
        /// Per-expression state carried while building: the leading relation path, the definition
        /// expression, and whether the result is a field and aggregate.
        /// </summary>
        private struct Context
        {
            public readonly ICollection<IRelation> Path;
            public readonly GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression Expression;
            public readonly bool IsField;
            public readonly bool IsAggregate;
            public readonly int Level;

            /// <summary>
            /// Fields report int.MaxValue; others report the expression's path length plus the
            /// leading path length minus Level, e.g. 1 + 1 - 0 = 2 for a one-relation argument
            /// under a one-relation parent.
            /// </summary>
            public int Depth
            {
                get
                {
                    return (IsField ? int.MaxValue : (this.Expression.Path.Count + Path.Count - Level));
                }
            }

            /// <summary>
            /// Used for the hierarchy filter: not a field, empty leading path, aggregate flag from
            /// compilation.
            /// </summary>
            public Context(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression, bool isAggregate)
            {
                Path = new IRelation[0];
                this.Expression = expression;
                this.IsAggregate = isAggregate;
                IsField = false;
                this.Level = 0;
            }

            /// <summary>
            /// Used for aggregate measures: a field that aggregates, with an empty leading path.
            /// </summary>
            public Context(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression)
            {
                Path = new IRelation[0];
                this.Expression = expression;
                this.IsAggregate = true;
                IsField = true;
                this.Level = 0;
            }

            /// <summary>
            /// Used for groupings and non-aggregate measures; the leading path may be null, which
            /// only matters to ProcessPath and CombinePath.
            /// </summary>
            public Context(GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression, ICollection<IRelation> additionalLeadingPath, int parentExpressionLevel)
            {
                Path = additionalLeadingPath;
                this.Expression = expression;
                IsAggregate = false;
                IsField = true;
                this.Level = parentExpressionLevel;
            }

            /// <summary>
            /// Copies the aggregate flag and level from the parent, and keeps IsField only when
            /// asked to.
            /// </summary>
            public Context(Context context, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression expression, ICollection<IRelation> additionalLeadingPath, bool preserveIsField)
            {
                Path = additionalLeadingPath;
                this.Expression = expression;
                this.IsAggregate = context.IsAggregate;
                this.IsField = (preserveIsField ? context.IsField : false);
                this.Level = context.Level;
            }

            /// <summary>
            /// Argument context: its leading path is the parent's leading path followed by the
            /// parent expression's path, so nested arguments accumulate relations.
            /// </summary>
            public Context(Context context, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.Expression argument)
            {
                Path = QueryBuilder.CombinePath(context.Expression.Path, context.Path);
                this.Expression = argument;
                this.IsAggregate = context.IsAggregate;
                this.IsField = false;
                this.Level = context.Level;
            }

            /// <summary>
            /// Builds the Function with no children; ProcessFunction appends the arguments
            /// afterwards.
            /// </summary>
            public Function ToFunction(QueryBuilder builder, FunctionNode node)
            {
                var function = new Function(Expression.Name, IsField, IsAggregate,
                    Depth, node.FunctionName, null);
                builder._expressionMap.Add(function, Expression);
                return function;
            }

            public Attribute ToAttribute(QueryBuilder builder, AttributeReferenceNode node)
            {
                // When the definition expression has no name, the referenced attribute's name is
                // used instead.
                var name = Expression.Name;
                if (string.IsNullOrEmpty(name))
                    name = node.Attribute.Name;

                var attribute = new Attribute(name, IsField, IsAggregate, Depth, node.Attribute);
                builder._expressionMap.Add(attribute, Expression);
                return attribute;
            }

            public SortExpression ToSortExpression(QueryBuilder builder, SortExpressionNode node)
            {
                // The inner expression is built in an argument context, so it is never a field and
                // inherits this context's path.
                var expression = builder.ProcessExpression(new Context(this, node.Expression));
                var sortExpression = new SortExpression(Expression.Name, IsField, IsAggregate, Depth, expression, node.Direction);
                builder._expressionMap.Add(sortExpression, Expression);
                return sortExpression;
            }

            /// <summary>
            /// Literal type and value come straight from the LiteralNode.
            /// </summary>
            public Expression ToLiteral(QueryBuilder builder, LiteralNode node)
            {// name, isField, isAggregate, accessibilityDepth, literalDataType, literalValue
                var literal = new Literal(Expression.Name, IsField, IsAggregate, Depth, node.DataType, node.Value);
                builder._expressionMap.Add(literal, Expression);
                return literal;
            }

            /// <summary>
            /// Only the name and depth come from the context, because Parameter fixes isField and
            /// isAggregate to false.
            /// </summary>
            public Expression ToParameter(QueryBuilder builder, ParameterReferenceNode node)
            {
                var p = new Parameter(Expression.Name, Depth, node.Parameter);
                builder._expressionMap.Add(p, Expression);
                return p;
            }

            /// <summary>
            /// Registers a Null builder expression in the map like the other To* methods.
            /// </summary>
            public Expression ToNull(QueryBuilder builder)
            {
                var nullNode = new Null(Expression.Name, IsField, IsAggregate, Depth);
                builder._expressionMap.Add(nullNode, Expression);
                return nullNode;
            }
        }
    }
    /// <summary>
    /// Join from a parent node to a child node, bound to the relation that produced it in
    /// ProcessPath.
    /// </summary>
    public sealed class Role
    {
        private readonly IModelItem _binding;
        private readonly Node _target;

        public Role(IModelItem binding, Node target)
        {
            // Both the relation binding and the target node are required.
            if (binding == null)
                throw new ArgumentNullException("binding");
            if (target == null)
                throw new ArgumentNullException("target");

            _binding = binding;
            _target = target;
        }

        public IModelItem Binding
        {
            get { return _binding; }
        }

        public Node Target
        {
            get { return _target; }
        }

        /// <summary>
        /// Prints as "Join" followed by the target node, e.g. "Join Table A".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Join {0}", Target);
        }
    }
    /// <summary>
    /// Ordered list of a node's join roles; its constructor is internal, so only Node creates it.
    /// </summary>
    public sealed class RoleCollection : Collection<Role>
    {
        internal RoleCollection()
        { }

        public override string ToString()
        {
            // Prints the roles comma-separated in brackets, e.g. "[Join Table A, Join Table B]".
            return string.Format("[{0}]", string.Join(", ", this.Select(r => r.ToString()).ToArray()));
        }
    }

    /// <summary>
    /// Builder expression pairing an inner expression with a sort direction.
    /// </summary>
    public class SortExpression : Expression
    {
        private readonly Expression _expression;
        private readonly GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.SortDirection _direction;

        /// <summary>
        /// Used when Build resolves sort fields: it takes the inner expression's name and is
        /// neither field nor aggregate, with depth 0.
        /// </summary>
        public SortExpression(Expression expression, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.SortDirection direction)
            : base(expression.ExpressionName, false, false, 0)
        {
            _expression = expression;
            _direction = direction;
        }

        /// <summary>
        /// Used by Context.ToSortExpression, where name, flags and depth come from the context.
        /// </summary>
        public SortExpression(string name, bool isField, bool isAggregate, int accessibilityDepth, Expression expression, GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.SortDirection direction)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            _expression = expression;
            _direction = direction;
        }

        public Expression Expression
        {
            get { return _expression; }
        }

        public GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.SortDirection Direction
        {
            get { return _direction; }
        }
    }

    public class SortExpressionCollection : Collection<SortExpression>
    {
        /// <summary>
        /// Returns the first entry whose inner expression is the same reference as the given one,
        /// or null when none matches.
        /// </summary>
        public SortExpression Find(Expression expression)
        {
            foreach (var s in Items)
            {
                if (expression == s.Expression)
                {
                    return s;
                }
            }

            return null;
        }
    }
}
