/*
 * Pipeline stage that builds, for each usable entity in a reload, one transactional SQL script
 * that loads the entity's remote binary files into MonetDb. It stores the resulting MonetDbSqlSet
 * as state for the next stage. Entities that support incremental update load straight into their
 * existing table. Every other entity loads into a new table with a short random name, which then
 * replaces the old table through a drop and a rename. Each script also creates statistics for the
 * table and, when a statistics feature is present, upserts the entity's statistics record. The
 * init step is set to Ignore, and an entity whose script cannot be built is recorded as failed and
 * left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using static GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions.HelperExtensions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class GenerateReloadDataMonetDbSql : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly MonetDbSqlBuilder _sqlBuilder;
        private readonly MonetDbNamePatcher _dbNamePatcher;
        /// <summary>
        /// Matches the three characters Base64 can produce besides letters and digits.
        /// </summary>
        private static readonly Regex invalidCharReplace = new Regex("[/+=]", RegexOptions.Compiled);

        public GenerateReloadDataMonetDbSql(StageCallDelegate next, MonetDbSqlBuilder monetDbSqlBuilder, MonetDbNamePatcher dbNamePatcher)
        {
            _next = next;
            _sqlBuilder = monetDbSqlBuilder;
            _dbNamePatcher = dbNamePatcher;
        }

        public async Task ProcessAsync(ReloadDataContext context)
        {
            if (context.MonetDbNode == null)
            {
                throw Exceptions.CannotGetMonetDbNode();
            }

            if (string.IsNullOrEmpty(context.SchemaName))
            {
                throw Exceptions.ModelDocumentIdIsEmpty();
            }

            var state = new MonetDbSqlSet
            {
                Init = new MonetDbSqlInit
                {
                    InitQuery = MonetDbSqlQuery.Ignore,
                    FallbackQuery = MonetDbSqlQuery.Ignore,
                }
            };

            var groups = new List<MonetDbSqlGroup>();

            var statistics = context.Features.Get<IDataStatisticsFeature>();

            foreach (var entity in context.UsableEntities.ToArray())
            {
                try
                {
                    // The policy starts as a full refresh and changes only for incremental
                    // entities.
                    var (refreshPolicy, entityName) = (RefreshPolicy.FullRefresh, _dbNamePatcher.PatchTableName(entity));
                    var tempTableName = entityName;

                    var sqlBuilder = new StringBuilder();
                    sqlBuilder.AppendLine(_sqlBuilder.BeginTransaction());

                    // The comparison with true treats a missing statistics feature as no
                    // incremental support.
                    bool isIncrementalUpdate = statistics?.SupportIncrementalUpdate(entity)==true;

                    if (isIncrementalUpdate==false)
                    {
                        // For a full refresh the new table gets the patched column names and the
                        // mapped CLR types.
                        tempTableName = GenerateShortTempName();
                        sqlBuilder.AppendLine(_sqlBuilder.CreateTable(
                            context.SchemaName,
                            tempTableName,
                            entity.Attributes.Select(attr => (_dbNamePatcher.PatchColumnName(attr), Type.GetType(attr.CLRDataTypeName).GetDataType()))));
                    }
                    else
                    {
                        refreshPolicy = RefreshPolicy.IncrementalUpdate;
                    }

                    var remoteFiles = context.GetRemoteFiles(entity);
                    // With no files there is no copy statement. Under a full refresh this leaves
                    // an empty new table, which still replaces the old one.
                    if (remoteFiles.Length != 0)
                    {
                        sqlBuilder.AppendLine(_sqlBuilder.CopyBinaryFilesIntoTable(
                            context.SchemaName,
                            tempTableName,
                            remoteFiles,
                            false));
                    }

                    if (isIncrementalUpdate==false)
                    {
                        // The drop and the rename sit inside the same transaction as the load.
                        sqlBuilder.AppendLine(_sqlBuilder.DropTableIfExist(context.SchemaName, entityName));
                        sqlBuilder.AppendLine(_sqlBuilder.RenameTable(
                                context.SchemaName,
                                tempTableName,
                                entityName));
                    }

                    sqlBuilder.AppendLine(_sqlBuilder.CreateStatisticsSql(context.SchemaName, entityName));

                    if (statistics != null)
                    {
                        // A missing row count is recorded as 0.
                        var rowCount = (int)(context.GetRowCount(entity) ?? 0);
                        sqlBuilder.AppendLine(_sqlBuilder.UpsertDataStatisticsRecord(
                            context.SchemaName,
                            entity.Id,
                            statistics.EncodeCurrentValues(entity),
                            rowCount
                            ));
                    }
                    sqlBuilder.AppendLine(_sqlBuilder.CommitTransaction());

                    // The fallback drops the temporary table only under a full refresh. For
                    // incremental loads the names are equal, so the fallback is Ignore.
                    var group = new MonetDbSqlGroup
                    {
                        Entity = entity,
                        RefreshPolicy = refreshPolicy,
                        Queries = new[] { (MonetDbSqlQuery)sqlBuilder.ToString() },
                        FallbackQuery = tempTableName.Equals(entityName) ? MonetDbSqlQuery.Ignore : (MonetDbSqlQuery)_sqlBuilder.DropTableIfExist(context.SchemaName, tempTableName)
                    };

                    groups.Add(group);
                }
                catch (Exception ex)
                {
                    context.AddFailResult(entity, ex, typeof(GenerateReloadDataMonetDbSql));
                }
            }
            
            state.Groups = groups.ToArray();
            context.SetState(state);
            await _next(context).ConfigureAwait(false);
        }

        private static string GenerateShortTempName()
        {
            // A GUID's 16 bytes encode to 24 Base64 characters ending in '==', so after stripping,
            // the name has at most 22 letters and digits.
            return invalidCharReplace.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "");
        }
    }
}
