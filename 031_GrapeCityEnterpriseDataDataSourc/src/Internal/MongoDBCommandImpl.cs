/*
 * Runs SQL-like statements against a MongoDB connection through MongoDBSqlExecutor. Assigning
 * CommandText parses it with the base command parser unless the text contains "native:". Select
 * statements reach the executor through ExecutePrimitiveSql, and other statements through
 * ExecuteNonQueryCore. The Support overrides tell the base class which clauses it may accept,
 * mostly by delegating to MongoDBSqlStatementChecker.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;
using System.Data;
using StatementType = GrapeCity.Enterprise.Data.DataSource.Common.Expression.StatementType;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    public class MongoDBCommandImpl : GCCommandBase<MongoDBCommandImpl>
    {
        /// <summary>
        /// Both DbConnection and Connection cast on assignment, so setting any non-MongoDB
        /// connection throws InvalidCastException.
        /// </summary>
        private MongoDBConnectionImpl _connection;
        private string _commandText = string.Empty;
        public MongoDBCommandImpl()
        {
        }

        public MongoDBCommandImpl(MongoDBConnectionImpl connection)
        {
            _connection = connection;
        }
        #region 属性

        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { 
            get => _connection;
            set => _connection = (MongoDBConnectionImpl)value; 
        }
        public override string CommandText { 
            get => _commandText; 
            set 
            { 
                _commandText = value; 
                // Parsing happens each time the text is assigned, not when the command executes.
                ParseMongoDBCommandText(); 
            } 
        }
        private void ParseMongoDBCommandText()
        {
            // Both sides are lower-cased, so "NATIVE:" anywhere in the text, not only at its
            // start, skips base parsing. Assigning null throws here in ToLower.
            if (!_commandText.ToLower().Contains("native:".ToLower()))
            {
                base.ParseCommandStatement();
            }
        }
        public DbConnection Connection { get => _connection; set => _connection = (MongoDBConnectionImpl)value; }
        #endregion

        #region DbCommand functions

        public override void Cancel()
        {
        }

        public override object ExecuteScalar()
        {
            throw new GcException(GcErrorCode.NotSupportedDS);
        }

        public override void Prepare()
        {
        }
        protected override DbParameter CreateDbParameter()
        {
            throw new GcException(GcErrorCode.NotSupportedDS);
        }
        #endregion

        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            // The result is converted with as, so an executor result that is not a SourceTable
            // comes back as null rather than throwing.
            return ExecuteCore(select) as SourceTable;
        }

        private object ExecuteCore(ISQLStatement stmt)
        {
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new GcException(GcErrorCode.DbCommandTextIsEmpty);
            }

            // Each parameter is cast to GCDbParameter, and one of another type throws when the
            // sequence is enumerated. With no parameter collection, null is passed.
            MongoDBSqlExecutor executor = new MongoDBSqlExecutor(_connection, _parameters?.Cast<GCDbParameter>());
            return executor.Execute(stmt);
        }

        protected override int ExecuteNonQueryCore()
        {
            // Queries must go through ExecutePrimitiveSql, so a select is rejected here, with the
            // statement text attached to the exception.
            if (_commandStatement.Type == StatementType.Select)
            {
                throw new GcException(GcErrorCode.ExecutionQueryNotSupported).AddInfo("StatementType", _commandStatement.ToString());
            }

            // The executor's result is unboxed to int, so a non-query statement must yield a boxed
            // int.
            return (int)ExecuteCore(_commandStatement);
        }

        protected override bool SupportColumnExpression(ColumnExpression column)
        {
            return MongoDBSqlStatementChecker.IsSupportedColumnExpression(column);
        }

        protected override bool SupportGroupBy(GroupbyClause groupby)
        {
            return MongoDBSqlStatementChecker.IsSupportedColumnExpressions(groupby.Columns)
                && (groupby.Having == null || MongoDBSqlStatementChecker.IsSupportedWhereExpression(groupby.Having));
        }

        protected override bool SupportOrderBy(IList<OrderbyColumn> orderby)
        {
            return MongoDBSqlStatementChecker.IsSupportedColumnExpressions(orderby.Select(o => o.Column));
        }

        protected override bool SupportWhere(IExpression where)
        {
            return MongoDBSqlStatementChecker.IsSupportedWhereExpression(where);
        }

        /// <summary>
        /// Any limit and offset are accepted, including null for either.
        /// </summary>
        protected override bool SupportLimit(int? limit, int? offset)
        {
            return true;
        }

        protected override bool SupportJoin(SelectStatement joinStatement)
        {
            return MongoDBSqlStatementChecker.IsSupportedJoinStatement(_connection, joinStatement);
        }
    }
}
