using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    /// <summary>
    /// Builds the SQL of a query table in the dialect of the model's provider: the table becomes a
    /// query statement over a join tree of the model's entities, with the security and global
    /// filters that apply to it, and the statement is written as SQL.
    /// </summary>
    public class QueryModelActuator
    {
        private readonly IModelContext _modelContext;
        private readonly ILogger _logger;
        private readonly QueryStatementBuilder _statementBuilder;

        public QueryModelActuator(IModelContext modelContext, ILoggerFactory loggerFactory = null)
        {
            _modelContext = modelContext ?? throw new ArgumentNullException(nameof(modelContext));
            _logger = loggerFactory?.CreateLogger<QueryModelActuator>() ?? NullLogger<QueryModelActuator>.Instance;
            _statementBuilder = new QueryStatementBuilder(modelContext, loggerFactory);
        }

        public void SetGlobalFilter(ExpressionItem filter, IParameterCollection parameters)
        {
            _statementBuilder.SetGlobalFilter(filter, parameters);
        }

        public void SetSecurityFilter(IReadOnlyDictionary<string, IFilter> filters, IParameterCollection parameters)
        {
            _statementBuilder.SetSecurityFilter(filters, parameters);
        }

        /// <summary>
        /// Tables whose columns are attributes of the model or expressions over them are
        /// supported; a table built over other query tables throws NotSupportedException.
        /// </summary>
        public QueryResult BuildQueryModel(QueryTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            var columns = table.QueryColumns.ToList();
            if (columns.Any(column => !(column is AttributeColumn) && !(column is CalculatedColumn calculated && calculated.QueryContext == null)))
            {
                throw new NotSupportedException($"Query table '{table.GetType().Name}' over other query tables is not supported.");
            }

            var statement = _statementBuilder.CreateQueryFromQueryTable(table, null);
            var baseEntity = statement.BaseEntity;
            statement.Distinct |= table.Distinct;
            statement.QueryItems.AddRange(columns.Select(column => ToPath(baseEntity, column.QueryItem, column.Name)));
            if (columns.Any(column => column.IsAggregate()))
            {
                statement.GroupList.AddRange(columns.Where(column => !column.IsAggregate()).Select(column => ToPath(baseEntity, column.QueryItem, column.Name)));
            }
            var orders = statement.OrderList.Select(item => ToPath(baseEntity, item, item.Alias)).ToList();
            statement.OrderList.Clear();
            statement.OrderList.AddRange(orders);
            statement.SetFilter(ToPath(baseEntity, statement.Filter, null));

            var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            var info = new SqlCommandBuilder(_modelContext, syntaxProvider).Build(statement);
            if (table.Limit.HasValue || table.Offset.HasValue)
            {
                var sort = table.OrderByContext.Columns.Select(item => new SortDataField(item.DisplayName(), item.IsASC));
                info = syntaxProvider.LimitOffset(info, sort, table.Limit, table.Offset);
            }
            _logger.LogDebug("SQL of query table: {0}", info.Query);

            var parameters = _statementBuilder.UsedParameters.ToList();
            if (table.LocalFilterParameters != null)
            {
                parameters.AddRange(table.LocalFilterParameters.Parameters);
            }
            var entities = new[] { baseEntity }
                .Concat(columns.SelectMany(column => column.QueryItem.GetReferencedAttributes()).Select(item => item.GetEntityName()))
                .Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList();
            return new QueryResult
            {
                Query = info.Query,
                DataFields = info.DataFields,
                PrimaryKeys = table.GetPrimaryKeyFromModel(_modelContext).ToList(),
                Entities = entities,
                Parameters = parameters
            };
        }

        /// <summary>True when joining one of the entities to the base entity can repeat base rows.</summary>
        public bool HasOneToManyRelation(IEnumerable<string> queryEntities, string baseTableName)
        {
            foreach (var entity in queryEntities.Where(entity => entity != baseTableName))
            {
                var (endEntity, paths) = _modelContext.GetPaths(baseTableName, entity);
                if (paths == null)
                {
                    continue;
                }
                if (endEntity?.Name != baseTableName || _modelContext.HasToManyPath(endEntity, paths))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A copy of the expression in which each attribute named "entity.attribute" is named by
        /// the relations leading to it from the base entity ("relation.attribute").
        /// </summary>
        private ExpressionItem ToPath(string baseEntity, ExpressionItem item, string alias)
        {
            if (item == null)
            {
                return null;
            }
            ExpressionItem copy;
            var entity = item.GetEntityName();
            if (item.Arguments.Count == 0 && IsAttribute(item.Type) && !string.IsNullOrEmpty(entity))
            {
                var attribute = item.GetColumnName();
                var path = string.Equals(entity, baseEntity, StringComparison.OrdinalIgnoreCase)
                    ? new[] { attribute }
                    : _modelContext.GetPath(baseEntity, entity, attribute);
                copy = new ExpressionItem(path == null ? item.Value : string.Join(".", path), item.Type);
            }
            else
            {
                copy = new ExpressionItem(item.Value, item.Type, item.Arguments.Select(argument => ToPath(baseEntity, argument, argument.Alias)));
            }
            copy.Alias = string.IsNullOrEmpty(alias) ? item.Alias : alias;
            copy.IsASC = item.IsASC;
            return copy;
        }

        private static bool IsAttribute(ExpressionType type)
        {
            return type == ExpressionType.Attribute || type == ExpressionType.Property || type == ExpressionType.Reference;
        }
    }
}
