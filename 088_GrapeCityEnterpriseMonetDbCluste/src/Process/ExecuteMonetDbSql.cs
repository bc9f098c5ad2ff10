/*
 * Pipeline stage that runs the previous stage's MonetDbSqlSet on the context's MonetDb node: first
 * an optional init query, then each group's queries in order. It records a success or failure per
 * entity and then calls the next stage. A group that fails after at least one of its queries has
 * completed queues its fallback query. In the finally block, queued fallbacks start together. If
 * init succeeded and no group passed, the init fallback starts as well, but only when some
 * fallback was queued. The wait for these ends when they finish or when the context token is
 * cancelled. A failure before init completes is rethrown wrapped with the node and the init query,
 * while later exceptions propagate as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class ExecuteMonetDbSql : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly IMonetDbClusterClient _client;
        private readonly ILogger _logger;

        public ExecuteMonetDbSql(StageCallDelegate next, IMonetDbClusterClient client, ILoggerFactory loggerFactory)
        {
            _next = next;
            _client = client;
            _logger = loggerFactory?.CreateLogger<ExecuteMonetDbSql>() ?? NullLogger<ExecuteMonetDbSql>.Instance;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            // Holds fallback queries of failed groups; the finally block runs them whether or not
            // the next stage throws.
            var fallbackStack = new Stack<MonetDbSqlQuery>();
            var node = context.MonetDbNode;

            if (node == null)
            {
                throw Exceptions.CannotGetMonetDbNode();
            }

            var sqlSet = context.GetPrevState<MonetDbSqlSet>();
            // Validation runs before the try, so an invalid set raises its own exception rather
            // than being wrapped as an init failure.
            ValidateMonetDbSqlSet(sqlSet);

            var passCount = 0;
            var initSuccessfully = false;
            try
            {
                if (!sqlSet.Init.InitQuery.IsIgnore())
                {
                    await ExecuteQuery(node, sqlSet.Init.InitQuery, context.Token).ConfigureAwait(false);
                }
                // This is set even when the init query is ignored, and from this point on the
                // catch filter no longer matches.
                initSuccessfully = true;

                foreach (var group in sqlSet.Groups)
                {
                    // Holds the index of the last query that completed. For example, with two
                    // queries where the second throws, the value is 0, the log names Queries[1],
                    // and the fallback is queued.
                    var executeIndex = -1;
                    try
                    {
                        context.LogBeginLoadToMonetDb(group.Entity);

                        _logger.LogDebug("entity '{entity}' refresh policy: {policy}", group.Entity.Name, group.RefreshPolicy);

                        foreach (var sql in group.Queries)
                        {
                            _logger.LogDebug("execute sql {query}", sql.Query);
                            await ExecuteQuery(node, sql, context.Token).ConfigureAwait(false);
                            executeIndex++;
                        }

                        context.LogEndLoadToMonetDb(group.Entity);
                        context.AddSuccessResult(group.Entity, group.RefreshPolicy);
                        passCount++;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "execute sql {query} failed", group.Queries[executeIndex + 1].Query);
                        context.AddFailResult(group.Entity, ex, typeof(ExecuteMonetDbSql));

                        // If the first query failed, nothing ran against the node, so no fallback
                        // is queued.
                        if (executeIndex > -1 && group.FallbackQuery.IsIgnore() == false)
                        {
                            fallbackStack.Push(group.FallbackQuery);
                        }
                    }
                }

                // The next stage runs even when every group failed.
                await _next(context).ConfigureAwait(false);

            }
            catch (Exception ex) when (initSuccessfully==false)
            {
                throw Exceptions.ExecuteInitMonetDbSqlFailed(ex)
                                .AddInfo("node", node)
                                .AddInfo("sql", sqlSet.Init.InitQuery.Query);
            }
            finally
            {
                if (fallbackStack.Any())
                {
                    var tasks = new List<Task>();
                    while (fallbackStack.TryPop(out var sql))
                    {
                        _logger.LogDebug("execute fallback sql {query}", sql.Query);
                        // Fallbacks get no token, so cancellation cannot stop them. Every fallback
                        // is started before any is awaited, and popping the stack starts the last
                        // failed group's fallback first.
                        var task = ExecuteQuery(node, sql);
                        tasks.Add(task);
                    }

                    if (initSuccessfully && passCount==0 && sqlSet.Init.FallbackQuery.IsIgnore()==false)
                    {
                        _logger.LogWarning("All SQL scripts executed on MonetDb fail, will fall back the SQL initialization script.");
                        _logger.LogDebug("execute fallback sql {query}", sqlSet.Init.FallbackQuery.Query);
                        tasks.Add(ExecuteQuery(node, sqlSet.Init.FallbackQuery));
                    }

                    var tcs = new TaskCompletionSource<bool>();
                    // Cancelling the token completes tcs, so WhenAny returns without waiting for
                    // the fallbacks to finish. The registration is removed when the using block
                    // ends.
                    using (context.Token.UnsafeRegister(s => ((TaskCompletionSource<bool>)s!).TrySetResult(true), tcs))
                    {
                        await Task.WhenAny(Task.WhenAll(tasks), tcs.Task).ConfigureAwait(false);
                        fallbackStack.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Requires a set, an Init, both init queries, at least one group, and non-null queries and
        /// fallback in every group.
        /// </summary>
        private void ValidateMonetDbSqlSet(MonetDbSqlSet? set)
        {
            if (set == null)
            {
                throw Exceptions.InvalidMonetDbSqlSet();
            }

            if (set.Init == null)
            {
                throw Exceptions.InvalidMonetDbSqlInit();
            }

            ValidateMonetDbSqlQuery(set.Init.InitQuery);
            ValidateMonetDbSqlQuery(set.Init.FallbackQuery);

            if (set.Groups == null || set.Groups.Length == 0)
            {
                throw Exceptions.InvalidMonetDbSqlGroup();
            }

            foreach (var group in set.Groups)
            {
                foreach (var query in group.Queries)
                {
                    ValidateMonetDbSqlQuery(query);
                }
                ValidateMonetDbSqlQuery(group.FallbackQuery);
            }
        }

        private void ValidateMonetDbSqlQuery(MonetDbSqlQuery? query)
        {
            if (query == null)
            {
                throw Exceptions.InvalidMonetDbSqlSet();
            }

            // An ignored query may have empty text, but any other query must carry SQL.
            if (!query.IsIgnore() && string.IsNullOrEmpty(query.Query))
            {
                throw Exceptions.InvalidMonetDbSqlSet();
            }
        }

        private async Task ExecuteQuery(MonetDbNode node, MonetDbSqlQuery sqlQuery, CancellationToken cancellationToken = default)
        {
            switch (sqlQuery.QueryType)
            {
                // DDL statements run as DDL; every other type goes through the write
                // path.
                case QueryType.DataDefinitionLanguage:
                    _logger.LogDebug("Execute sql statement: {sql}", sqlQuery.Query);
                    await _client.RunDDLCommandAsync(sqlQuery.Query, node, GetDataContext.Current.WaitingForDbLock, cancellationToken).ConfigureAwait(false);
                    break;
                default:
                    // Schema and table filtering is requested only when both names are present.
                    // Both branches pass the current context's WaitingForDbLock setting.
                    var needFilter = !string.IsNullOrEmpty(sqlQuery.SchemaName) && !string.IsNullOrEmpty(sqlQuery.TableName);
                    _logger.LogDebug("Execute sql statement: {sql}", sqlQuery.Query);
                    await _client.RunWriteCommandAsync(sqlQuery.Query, node, sqlQuery.SchemaName, sqlQuery.TableName, needFilter, GetDataContext.Current.WaitingForDbLock, cancellationToken).ConfigureAwait(false);
                    break;
            }
        }
    }
}
