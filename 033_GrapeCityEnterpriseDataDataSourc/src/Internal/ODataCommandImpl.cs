/*
 * Runs SELECT statements against an OData service by turning them into HTTP query URLs and turning
 * the JSON responses into a SourceTable. The Support* overrides report which WHERE, JOIN and
 * column expressions the request builder can express, and GROUP BY is always reported as
 * unsupported. ExecutePrimitiveSql builds the query with ODataRequestBuilder, downloads the first
 * response through the connection's loader, and hands the text to ODataDataExtractor along with
 * GetOdataResultString as a fetch callback. The command relies on the connection and schema set
 * given at construction. ExecuteScalar and ExecuteNonQueryCore only throw
 * OperationNotSupportedException.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;

#nullable disable
namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    /// <inheritdoc/>
    public class ODataCommandImpl : GCCommandBase
    {
        #region private fields

        /// <summary>
        /// Entity metadata shared with the connection, used by both the request builder and the
        /// extractor; it stays null when the parameterless constructor is used.
        /// </summary>
        private ODataSchemaSet _schemaSet;
        /// <summary>
        /// Typed view of the connection; the DbConnection setter stores null here when the assigned
        /// connection is not an ODataConnectionImpl.
        /// </summary>
        private ODataConnectionImpl _connection;
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ODataCommandImpl"/> class.
        /// </summary>
        public ODataCommandImpl()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ODataCommandImpl"/> class.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="schemaSet"></param>
        public ODataCommandImpl(ODataConnectionImpl connection, ODataSchemaSet schemaSet)
        {
            // Assigning through the Connection property reaches the DbConnection setter, which
            // fills _connection.
            Connection = connection;
            this._schemaSet = schemaSet;
        }
        #endregion

        #region overrides
        /// <inheritdoc/>
        public override int CommandTimeout { get; set; }

        /// <inheritdoc/>
        public override CommandType CommandType { get; set; }

        /// <inheritdoc/>
        public override bool DesignTimeVisible { get; set; }

        /// <inheritdoc/>
        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <inheritdoc/>
        protected override DbConnection DbConnection
        {
            get => _connection;
            set => _connection = value as ODataConnectionImpl;
        }
        #endregion

        #region methods
        /// <inheritdoc/>
        public override void Cancel()
        {
        }

        /// <inheritdoc/>
        public override object ExecuteScalar()
        {
            throw new GcException(GcErrorCode.OperationNotSupportedException);
        }

        /// <inheritdoc/>
        public override void Prepare()
        {
        }
        #endregion

        /// <inheritdoc/>
        protected override DbParameter CreateDbParameter()
        {
            return new GCDbParameter();
        }

        #region private methods

        /// <summary>
        /// Downloads one query URL using the loader settings from the connection string and returns
        /// the whole body as text. The Accept header asks for JSON without OData metadata
        /// annotations. HttpRequestException becomes RemoteFileAccessError, and any other exception
        /// propagates unchanged.
        /// </summary>
        private string GetOdataResultString(string queryString)
        {
            try
            {
                using (var stream = (Connection as ODataConnectionImpl).SourceLoader.LoadTargetURLWithConnectionStringConfig(Connection.ConnectionString, null, queryString, new Dictionary<string, string>()
                {
                    {"Accept", "application/json;odata.metadata=none"}
                }))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (HttpRequestException httpEx)
            {
                throw new GcException(GcErrorCode.RemoteFileAccessError, httpEx);
            }
        }

        /// <summary>
        /// This method can not been invoked because built-in connection-related DataSourceSchemaProvider will handle all the execute non-query statement scenario, no insert/update/delete is supported for this data source.
        /// </summary>
        /// <returns></returns>
        protected override int ExecuteNonQueryCore()
        {
            throw new GcException(GcErrorCode.OperationNotSupportedException);
        }

        /// <inheritdoc/>
        protected override bool SupportGroupBy(GroupbyClause groupby)
        {
            return false;
        }

        /// <summary>
        /// Pushes a whole SELECT down to the service. The builder produces the URL and reports the
        /// selections and columns it used, the first response is fetched here, and the extractor
        /// builds the rows and a result schema from it.
        /// </summary>
        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            Prepare();

            var isExpandComplexType = (Connection as ODataConnectionImpl).ExpandComplexType;
            ODataRequestBuilder requestConstructor = new ODataRequestBuilder((Connection as ODataConnectionImpl).BaseUrl, _schemaSet, isExpandComplexType);

            // distinct 在语句为select distinct column from table时才支持下推
            var orderByAble = select.IsDistinct && !(select.Limit == 1 && (!select.Offset.HasValue || select.Offset == 0));
            // Example of orderByAble: SELECT DISTINCT with Limit 1 and no Offset gives false,
            // while Limit 10, or Limit 1 with Offset 5, gives true; without DISTINCT it is always
            // false. Any command parameters are passed as DbParameters.
            string fetchString = requestConstructor.BuildSelectString(select, _parameters?.OfType<System.Data.Common.DbParameter>(), orderByAble, out var selections, out var columns);
            string source = GetOdataResultString(fetchString);

            var parser = new ODataDataExtractor(_schemaSet, isExpandComplexType);

            // The fetch method is passed as a delegate, so any further URLs the extractor requests
            // use the same loader and error mapping.
            var (rows, resultSchema) = parser.Extract(select, selections, source, orderByAble, GetOdataResultString);

            // Each result column is named by its Caption when that is non-empty, otherwise by its
            // ColumnName, and keeps its DataType.
            return new SourceTable(false)
            {
                Columns = resultSchema.Cast<DataColumn>().Select(c => (string.IsNullOrEmpty(c.Caption) ? c.ColumnName : c.Caption, c.DataType)).ToList(),
                Rows = rows,
            };
        }

        /// <summary>
        /// A join is accepted only when all of these hold: the statement has a plain base table and
        /// no compound parts, no joined table is a subquery, and the builder can parse the join
        /// relation. A GcOdataJoinConversionException means reject rather than fail.
        /// </summary>
        protected override bool SupportJoin(SelectStatement joinStatement)
        {
            if (!IsSimpleStatement(joinStatement))
            {
                return false;
            }

            // if join-table contains a from subquery, then reject it.
            foreach (var joinTable in joinStatement.JoinTables)
            {
                if (joinTable.Table.SubQueryStatement != null)
                {
                    return false;
                }
            }

            // This builder exists only to test the parse, and its result is discarded.
            var isExpandComplexType = (Connection as ODataConnectionImpl).ExpandComplexType;
            ODataRequestBuilder requestConstructor = new ODataRequestBuilder(_connection.BaseUrl, _schemaSet, isExpandComplexType);
            try
            {
                requestConstructor.ParseJoinRelation(joinStatement);
            }
            catch (GcOdataJoinConversionException)
            {
                return false;
            }

            return true;
        }

        private bool IsSimpleStatement(SelectStatement statement)
        {
            // A null compound list counts the same as an empty one.
            return statement.TableOrSubquery.SubQueryStatement == null
                   && (statement.CompoundStatements?.Count ?? 0) == 0;
        }

        /// <summary>
        /// Decides recursively whether a WHERE tree can be translated. Operators must be in
        /// OperatorMapping, except LIKE and NOT LIKE, which pass only if the pattern parses with
        /// the current parameters. Functions must be in FunctionMapping, except Datepart, which is
        /// accepted unmapped. Other expression kinds defer to the base class.
        /// </summary>
        protected override bool SupportWhere(IExpression where)
        {
            if (where is OperationExpression operatorExpression)
            {
                if (!ODataRequestBuilder.OperatorMapping.ContainsKey(operatorExpression.Operator))
                {
                    if (string.Equals(operatorExpression.Operator, "LIKE", StringComparison.InvariantCultureIgnoreCase) ||
                        string.Equals(operatorExpression.Operator, "NOT LIKE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The out values are discarded; only whether the LIKE pattern parses
                        // matters here.
                        return ODataRequestBuilder.TryParseLikeExpression(operatorExpression, _parameters?.OfType<System.Data.Common.DbParameter>(), out _, out _, out _);
                    }

                    return false;
                }

                var opType = operatorExpression.OperationType;
                switch (opType)
                {
                    // Unary and non-binary mapped operators are accepted without checking their
                    // operands.
                    case OperationType.Unary:
                        return true;
                    case OperationType.Binary:
                        // A binary node is supported only when every operand is; one unsupported
                        // branch keeps the whole clause local.
                        return operatorExpression.SubExpressions.All(s => SupportWhere(s));
                    default:
                        return true;
                }
            }

            if (where is FunctionExpression functionExpression)
            {
                if (!ODataRequestBuilder.FunctionMapping.ContainsKey(functionExpression.FunctionName))
                {
                    if (string.Equals(functionExpression.FunctionName, "Datepart", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }

                    return false;
                }

                // A null argument list counts as empty, so a mapped function with no arguments is
                // accepted.
                var subExps = functionExpression.SubExpressions;
                return (subExps ?? Enumerable.Empty<IExpression>()).All(s => SupportWhere(s));
            }

            return base.SupportWhere(where);
        }

        protected override bool SupportColumnExpression(ColumnExpression column)
        {
            // Only bare columns are supported; any sub-expression makes the column expression
            // unsupported.
            return column.SubExpressions == null || column.SubExpressions.Count == 0;
        }
        #endregion
    }
}
