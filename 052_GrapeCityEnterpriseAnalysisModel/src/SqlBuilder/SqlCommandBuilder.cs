using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation;
using GrapeCity.Enterprise.Analysis.Modeling.Query.QueryGenerator;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>
    /// Turns a query statement into SQL text in a provider's dialect: the statement becomes a
    /// structured query, which is compiled, built into a query tree and a SQL tree, and written as
    /// one SELECT with the related entities joined to the base entity.
    /// </summary>
    internal sealed class SqlCommandBuilder
    {
        private readonly SelectSyntax _selectSyntax = new SelectSyntax("SELECT {0} FROM {1}", " {0}", "WHERE {0}", "GROUP BY {0}", "ORDER BY {0}");
        private readonly JoinSyntax _joinSyntax = new JoinSyntax("LEFT OUTER JOIN {0} {1} ON {2}", "INNER JOIN {0} {1} ON {2}", "RIGHT OUTER JOIN {0} {1} ON {2}");

        private readonly IModelContext _modelContext;
        private readonly SyntaxProvider _syntaxProvider;
        private readonly ExpressionBuilderManager _expressionBuilder;
        private readonly Dictionary<SqlExpression, string> _tableAliases = new Dictionary<SqlExpression, string>();

        internal SqlCommandBuilder(IModelContext modelContext, SyntaxProvider syntaxProvider)
        {
            _modelContext = modelContext ?? throw new ArgumentNullException(nameof(modelContext));
            _syntaxProvider = syntaxProvider ?? throw new ArgumentNullException(nameof(syntaxProvider));
            _expressionBuilder = new ExpressionBuilderManager(syntaxProvider.LiteralFormatter, syntaxProvider.FunctionFormatter);
        }

        /// <summary>Throws CompilationException when the statement does not compile against the model.</summary>
        internal QueryInfo Build(QueryStatement statement)
        {
            var query = new StructruedQueryGenerator(_modelContext).GenerateQuery(statement);
            var compilation = SemanticQueryCompiler.DefaultInstance.Compile(query);
            if (!compilation.IsSuccessful)
            {
                throw new CompilationException(string.Join(Environment.NewLine, compilation.Errors.Select(error => error.Message)),
                    compilation.Errors.OfType<ExpressionError>().ToList());
            }

            var trees = new QueryBuilder(QueryFunctionCompilerManager.Instance).Build(query);
            if (trees.Length != 1)
            {
                throw new NotSupportedException("Queries that split into several query trees are not supported.");
            }
            var measures = query.MeasureGroups.SelectMany(group => group.Measures).Select(measure => measure.Name).ToList();
            return Build(SqlTree.Create(trees[0]), measures);
        }

        /// <summary>The output fields come in the order of the measures they stand for.</summary>
        private QueryInfo Build(SqlTree tree, IList<string> measures)
        {
            var nodes = new List<SqlNode>();
            CollectNodes(tree.Root, nodes);

            var select = new SelectStatement(_selectSyntax)
            {
                From = TableText(tree.Root.Table),
                Alias = tree.Root.Alias
            };
            AddJoins(select, tree.Root);

            var dataFields = new List<DataField>();
            var fields = nodes.SelectMany(node => node.Fields).Where(field => field.IsField && !field.IsHidden).ToList();
            foreach (var text in fields.Where(field => tree.ContainsAggregates && !IsAggregate(field)).Select(Text).Distinct())
            {
                select.GroupBy.Add(text);
            }
            // Grouping fields that stand for no measure are grouped by but not returned.
            foreach (var field in fields.Where(field => measures.Contains(field.FieldName)).GroupBy(field => field.FieldName).Select(same => same.First())
                .OrderBy(field => measures.IndexOf(field.FieldName)))
            {
                select.Fields.Add($"{Text(field)} AS {_syntaxProvider.Format(field.Alias)}");
                dataFields.Add(new DataField(field.FieldName, field.Alias, typeof(object)));
            }

            if (!tree.DiscourageDistinct && !tree.ContainsAggregates)
            {
                select.Modifiers.Add("DISTINCT");
            }
            if (tree.Filter != null)
            {
                select.AppendWhere(Text(tree.Filter));
            }
            foreach (SqlSortField sortField in tree.SortFields)
            {
                var direction = sortField.SortDirection == SortDirection.Descending ? " DESC" : string.Empty;
                select.OrderBy.Add(Text(sortField.TableTreeField) + direction);
            }

            return new QueryInfo(select.ToString(), dataFields.ToArray());
        }

        /// <summary>Gives each node its alias (t0, t1 …) and remembers the alias of each of its fields.</summary>
        private void CollectNodes(SqlNode node, List<SqlNode> nodes)
        {
            node.Alias = "t" + nodes.Count;
            nodes.Add(node);
            foreach (var field in node.Fields)
            {
                _tableAliases[field] = node.Alias;
            }
            foreach (var child in node.Children)
            {
                CollectNodes(child.Target, nodes);
            }
        }

        private void AddJoins(SelectStatement select, SqlNode node)
        {
            foreach (var child in node.Children)
            {
                var join = new JoinStatement(_joinSyntax)
                {
                    Type = JoinStatement.JoinType.LeftOuter,
                    Body = TableText(child.Target.Table),
                    Alias = child.Target.Alias
                };
                var sources = child.Relation.SourceAttributes.ToList();
                var targets = child.Relation.TargetAttributes.ToList();
                for (var i = 0; i < sources.Count && i < targets.Count; i++)
                {
                    join.Conditions.Add($"{node.Alias}.{_syntaxProvider.Format(sources[i].DbColumnName)} = {child.Target.Alias}.{_syntaxProvider.Format(targets[i].DbColumnName)}");
                }
                select.Joins.Add(join);
                AddJoins(select, child.Target);
            }
        }

        private string TableText(IEntity entity)
        {
            if (entity is IQueryEntity queryEntity)
            {
                return "(" + queryEntity.QueryText + ")";
            }
            var table = _syntaxProvider.Format(entity.DbTableName);
            return string.IsNullOrEmpty(entity.DbSchemaName) ? table : _syntaxProvider.Format(entity.DbSchemaName) + _syntaxProvider.SchemaSeparator + table;
        }

        private static bool IsAggregate(SqlExpression field)
        {
            switch (field)
            {
                case SqlFunction function:
                    return function.IsAggregate || function.Fields.Any(IsAggregate);
                case SqlCustomColumn custom:
                    return custom.UnderlayingField != null && IsAggregate(custom.UnderlayingField);
                case SqlSortExpression sort:
                    return IsAggregate(sort.Expression);
                default:
                    return false;
            }
        }

        private string Text(SqlExpression field) => Describe(field).SqlExpression;

        private SqlExpressionDescriptor Describe(SqlExpression field)
        {
            switch (field)
            {
                case SqlColumn { Column: IQueryAttribute queryAttribute } column:
                    // A custom SQL attribute has no column name; its query text is the expression.
                    return new SqlExpressionDescriptor(queryAttribute.QueryText, column.DataType, column.IsNullable);
                case SqlColumn column:
                    return new SqlExpressionDescriptor($"{_tableAliases[column]}.{_syntaxProvider.Format(column.DbColumnName)}", column.DataType, column.IsNullable);
                case SqlFunction function:
                    var descriptor = _expressionBuilder.Build(function.FunctionName, function.Fields.Select(Describe).ToArray());
                    descriptor.IsAggregate |= function.IsAggregate;
                    return descriptor;
                case SqlLiteral literal:
                    var text = literal.IsArray ? string.Join(", ", literal.GetValues(_syntaxProvider.LiteralFormatter)) : literal.GetValue(_syntaxProvider.LiteralFormatter);
                    return new SqlLiteralExpressionDescriptor(text, literal.DataType, literal.Value == null) { LiteralValue = text };
                case SqlParameter parameter:
                    return new SqlExpressionDescriptor(string.Format(_syntaxProvider.ParameterReferenceFormat, parameter.ParameterName), parameter.DataType, parameter.Nullable);
                case SqlCustomColumn custom:
                    return Describe(custom.UnderlayingField);
                case SqlSortExpression sort:
                    // A sort key of a window function's ORDER BY, with its direction.
                    var key = Describe(sort.Expression);
                    key.SqlExpression += sort.Direction == SortDirection.Descending ? " DESC" : string.Empty;
                    return key;
                case SqlNull _:
                    return new SqlExpressionDescriptor("NULL", field.DataType, true);
                default:
                    throw new NotSupportedException($"SQL field of type '{field.GetType().Name}' is not supported.");
            }
        }
    }
}
