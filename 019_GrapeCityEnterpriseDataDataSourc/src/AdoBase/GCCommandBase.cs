/*
 * Implements the query side of an ADO.NET command. Setting CommandText parses it at once, caching
 * the parsed statement on the connection, so Connection must already be a GCConnectionBase when
 * the text is assigned. On execution, PrimitiveSqlOptimizer splits the SELECT into two parts. The
 * first is the part a subclass can run natively through ExecutePrimitiveSql, bounded by the
 * Support* hooks. The rest is run in memory by MemorySqlExecutor. When the connection's cache is
 * enabled, whole results are stored as SourceTable under the Key built from connection, text and
 * parameter values, and each hit builds a fresh reader.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Reader;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using System.Collections;
using Serilog;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Delegate;
using GrapeCity.Data.DataSource.Common.Abstraction.SqlOptimizer;

namespace GrapeCity.Enterprise.Data.DataSource.Common.AdoBase
{
    /// <summary>
    /// Generic shim whose logger is created with Serilog's ForContext, so events carry the
    /// implementing type as their source context.
    /// </summary>
    public abstract class GCCommandBase<TCommandImpl> : GCCommandBase
    {
        protected GCCommandBase()
            : base(Log.ForContext<TCommandImpl>())
        {
        }
    }

    public abstract class GCCommandBase : DbCommand
    {
        protected Serilog.ILogger Logger { get; private set; }
        /// <summary>
        /// Starts empty rather than null, so reading CommandText on a fresh command never yields
        /// null.
        /// </summary>
        string _commandText = string.Empty;
        private string _key;

        /// <summary>
        /// Created lazily by the DbParameterCollection getter; until then it stays null, which is
        /// why ExecuteImpl reads it with a null check.
        /// </summary>
        protected DbParameterCollection _parameters;

        /// <summary>
        /// Parsed form of CommandText, refreshed by every CommandText assignment; it is null while
        /// the text is empty.
        /// </summary>
        protected ISQLStatement _commandStatement { get; private set; }

        protected GCCommandBase()
        {

        }

        protected GCCommandBase(ILogger logger)
        {
            this.Logger = logger;
        }

        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                _commandText = value;
                // Parsing happens here rather than at execution, so a syntax error surfaces when
                // the text is assigned.
                ParseCommandStatement();
            }
        }

        protected virtual void ParseCommandStatement()
        {
            this._commandStatement = GetCommandStatement();
        }

        /// <summary>
        /// Returns the first column of the first row, or null (not DBNull) when there are no rows;
        /// the reader is disposed either way.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                if (reader.HasRows)
                {
                    reader.Read();
                    return reader[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Wraps the single table returned when the provider handled the whole statement, so that
        /// path has the same IResultProvider shape as the in-memory executor's result.
        /// </summary>
        private class DataResultProvider : IResultProvider
        {
            private SourceTable _dt;

            public DataResultProvider(SourceTable dt)
            {
                this._dt = dt;
            }

            public (String, Type)[] GetColumns()
            {
                return _dt.Columns.ToArray();
            }

            public IEnumerable<IEnumerable<Object>> GetRows()
            {
                return _dt.Rows;
            }


            public SourceTable ToSourceTable()
            {
                return _dt;
            }

            public DbDataReader ToDbDataReader()
            {
                return _dt.ToTableContext().ToDbDataReader();
            }
        }


        /// <summary>
        /// Runs the statement through the optimizer. Only a SelectStatement reaches it; any other
        /// parsed statement is passed on as null by the cast.
        /// </summary>
        private IResultProvider ExecuteImpl()
        {
            var optResult = new PrimitiveSqlOptimizer<SourceTable>(new ProviderCapabilities<SourceTable>()
            {

                SupportColumnExpression = this.SupportColumnExpression,
                SupportGroupBy = this.SupportGroupBy,
                SupportOrderBy = this.SupportOrderBy,
                SupportWhere = this.SupportWhere,
                SupportLimit = this.SupportLimit,
                SupportJoin = this.SupportJoin,
                RetrieveData = (SelectStatement select) =>
                {
                    // Provider failures are logged and rewrapped as GcException with
                    // AdoProviderError, with the original exception kept as the inner one.
                    try
                    {
                        return ExecutePrimitiveSql(select);
                    }
                    catch(Exception ex)
                    {
                        Logger?.Error(ex, "An error occured when executing primitive query.");
                        throw new GcException(
                            GcErrorCode.AdoProviderError, ex
                            );
                    }
                },
                RetrieveColumns = (SourceTable dt) =>
                {
                    return dt.Columns.ToArray();
                },
            }).Optimize(_commandStatement as SelectStatement);

            // MemorySqlExecutor receives only the dictionary values, so each table must carry its
            // key as its own name for the in-memory statement to find it.
            foreach (var p in optResult.OptimizedTableDataDict)
            {
                p.Value.TableName = p.Key;
            }

            // A null in-memory statement means the provider produced the final result itself,
            // which must then be exactly one table; zero or several tables end in
            // InvalidOperationException.
            if (optResult.MemoryExecuteSelectStatement == null)
            {
                if (optResult.OptimizedTableDataDict.Count() == 1)
                {
                    return new DataResultProvider(optResult.OptimizedTableDataDict.First().Value);
                }
                throw new InvalidOperationException("Optimization failure.");
            }
            else
            {
                var executor = new MemorySqlExecutor(optResult.OptimizedTableDataDict.Values, false);
                // Current parameter values are bound here for the in-memory pass.
                return executor.Execute(optResult.MemoryExecuteSelectStatement, _parameters?.Cast<DbParameter>());
            }
        }

        private DbDataReader ExecuteReaderImpl()
        {
            return ExecuteImpl().ToDbDataReader();
        }

        private SourceTable ExecuteSourceTableImpl()
        {
            return ExecuteImpl().ToSourceTable();
        }

        /// <summary>
        /// Runs the part of a query the provider claimed through the Support* hooks and returns it
        /// as one SourceTable.
        /// </summary>
        protected abstract SourceTable ExecutePrimitiveSql(SelectStatement select);
        protected abstract int ExecuteNonQueryCore();

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                // Lazy creation means Parameters is never null for callers, even if no parameter
                // was added.
                if (_parameters == null)
                {
                    _parameters = new GCDbParameterCollection();
                }

                return _parameters;
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new GCDbParameter();
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Worked out again on each use, so it follows the current parameters and text.
        /// </summary>
        protected virtual string Key
        {
            get
            {
                _key = null;
                if (_key == null)
                {
                    var connection = this.Connection as GCConnectionBase;

                    string key = connection.Key;

                    // Only under the CacheQueryResult policy are the text and parameters appended;
                    // under any other policy the key is the connection key alone. Example:
                    // connection key "ConnectionString=X", text " select 1 ", parameter "@p" with
                    // value 5 gives "ConnectionString=XCommandText=select 1@p=5".
                    if (CachePolicy.CacheQueryResult == connection.CachePolicy && !string.IsNullOrEmpty(this.CommandText))
                    {

                        key += "CommandText=" + this.CommandText.Trim();

                        if (this.Parameters != null && this.Parameters.Count > 0)
                        {
                            foreach (DbParameter param in this.Parameters)
                            {
                                // A null parameter value is written as the literal "null", so null
                                // and the string "null" produce the same key.
                                string paramValue = param.Value == null ? "null" : param.Value.ToString();

                                key += param.ParameterName.Trim() + "=" + paramValue;
                            }
                        }
                    }
                    _key = key;
                }

                return _key;
            }
        }

        /// <summary>
        /// Looks up the parsed statement in the connection's cache before parsing. Because GetCache
        /// returns null while caching is off, parsing then happens on every assignment.
        /// </summary>
        private ISQLStatement GetCommandStatement()
        {
            if (string.IsNullOrEmpty(this.CommandText))
            {
                return null;
            }

            GCConnectionBase connection = this.Connection as GCConnectionBase;

            // Key is the raw, untrimmed text, so texts that differ only by whitespace are parsed
            // and cached separately.
            string key = "Type=StatementCache;CommandText=" + this.CommandText;

            object cache = connection.GetCache(key);
            if (cache != null)
            {
                return (ISQLStatement)cache;
            }

            ISQLStatement stmt = new GcSqlParser().Parse(this.CommandText);

            connection.SetCache(key, stmt);

            return stmt;
        }

        /// <summary>
        /// On the cached path the SourceTable, not the reader, is stored, so every hit gets a
        /// reader positioned at the start. The behavior argument is not used.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            GCConnectionBase connection = this.Connection as GCConnectionBase;

            if (connection.CacheSettings.Enabled)
            {
                object obj = null;
                // Key is rebuilt on each access (see its getter), so the lookup here and the store
                // below compute it separately from the same text and parameters.
                if ((obj = connection.GetCache(Key)) == null)
                {
                    SourceTable dt = ExecuteSourceTableImpl();

                    connection.SetCache(Key, dt);

                    var reader = dt.ToTableContext().ToDbDataReader();
                    this.Logger?.Debug($"Sql '{_commandText}' executed.");
                    return reader;
                }
                else
                {
                    var reader = (obj as SourceTable).ToTableContext().ToDbDataReader();
                    this.Logger?.Debug($"Sql '{_commandText}' execution result loaded from cache.");
                    return reader;
                }
            }

            // Without caching, the optimizer's result goes straight to a reader, without being
            // turned into a SourceTable first.
            var readerWithoutCache = ExecuteReaderImpl();

            this.Logger?.Debug($"Sql '{_commandText}' executed.");

            return readerWithoutCache;
        }

        public override int ExecuteNonQuery()
        {
            return ExecuteNonQueryCore();
        }

        /// <summary>
        /// Capability hooks passed to the optimizer to decide what ExecutePrimitiveSql may receive.
        /// All return true except SupportJoin, which returns false; subclasses override them to
        /// narrow or widen that set.
        /// </summary>
        protected virtual bool SupportColumnExpression(ColumnExpression column)
        {
            return true;
        }

        protected virtual bool SupportOrderBy(IList<OrderbyColumn> orderby)
        {
            return true;
        }

        protected virtual bool SupportGroupBy(GroupbyClause groupby)
        {
            return true;
        }

        protected virtual bool SupportWhere(IExpression where)
        {
            return true;
        }

        protected virtual bool SupportLimit(int? limit, int? offset)
        {
            return true;
        }

        protected virtual bool SupportJoin(SelectStatement joinStatement)
        {
            return false;
        }
    }
}
