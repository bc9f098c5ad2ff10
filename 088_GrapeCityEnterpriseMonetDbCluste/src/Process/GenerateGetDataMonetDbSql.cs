/*
 * Pipeline stage that turns each usable entity into a group of MonetDB statements and stores the
 * resulting set as context state for a later stage. The set's init step creates the schema only on
 * a rebuild. Each group creates the entity's table and copies in its remote binary files when
 * there are any. It then computes statistics and, when the data-statistics feature is present,
 * upserts the entity's statistics record; its fallback drops the table. An entity whose statements
 * cannot be built is recorded as a failure and left out, while the other entities still get
 * groups.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions.HelperExtensions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class GenerateGetDataMonetDbSql : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly MonetDbSqlBuilder _sqlBuilder;
        private readonly MonetDbNamePatcher _dbNamePatcher;

        public GenerateGetDataMonetDbSql(StageCallDelegate next, MonetDbSqlBuilder monetDbSqlBuilder, MonetDbNamePatcher dbNamePatcher)
        {
            _next = next;
            _sqlBuilder = monetDbSqlBuilder;
            _dbNamePatcher = dbNamePatcher;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            // Both values are checked up front because every statement below is built against the
            // schema on that node.
            if (context.MonetDbNode is null)
                throw Exceptions.CannotGetMonetDbNode();

            if (string.IsNullOrEmpty(context.SchemaName))
                throw Exceptions.ModelDocumentIdIsEmpty();

            var createSchemaSql = _sqlBuilder.CreateSchema(context.SchemaName);

            // Only a rebuild creates the schema; otherwise both the init query and its fallback
            // are marked Ignore.
            MonetDbSqlInit init = new MonetDbSqlInit()
            {
                InitQuery = context.Rebuild ? createSchemaSql : MonetDbSqlQuery.Ignore,
                FallbackQuery = MonetDbSqlQuery.Ignore
            };

            MonetDbSqlSet set = new MonetDbSqlSet
            {
                Init = init
            };

            var groups = new List<MonetDbSqlGroup>();
            var feature = context.Features.Get<IDataStatisticsFeature>();

            foreach (var entity in context.UsableEntities.ToArray())
            {
                try
                {
                    // Table and column names come from the patcher, and each column type comes
                    // from resolving the attribute's CLR type name and mapping it with
                    // GetDataType.
                    var name = _dbNamePatcher.PatchTableName(entity);
                    var createTableSql = _sqlBuilder.CreateTable(context.SchemaName, name, entity.Attributes.Select(attr => (_dbNamePatcher.PatchColumnName(attr), System.Type.GetType(attr.CLRDataTypeName).GetDataType())));

                    var sqls = new List<MonetDbSqlQuery>();
                    // Statement order matters within a group: the table must exist before files
                    // are copied into it and before statistics are computed on it.
                    sqls.Add(createTableSql);

                    // Remote files are set by the transport stage; with none, the table is created
                    // empty and no copy statement is added.
                    var files = context.GetRemoteFiles(entity);
                    if (files.Length > 0)
                    {
                        var copySqlInto = _sqlBuilder.CopyBinaryFilesIntoTable(context.SchemaName, name, files);
                        sqls.Add(copySqlInto);
                    }

                    sqls.Add(_sqlBuilder.CreateStatisticsSql(context.SchemaName, name));

                    if (feature != null)
                    {
                        // A missing row count is written as 0.
                        var rowCount = (int)(context.GetRowCount(entity) ?? 0);
                        // The upsert stores the feature's encoded current values and row count
                        // under the entity id, which DataStatisticsProfiler reads back as previous
                        // values on a later non-rebuild run.
                        sqls.Add(_sqlBuilder.UpsertDataStatisticsRecord(context.SchemaName, entity.Id, feature.EncodeCurrentValues(entity), rowCount));
                    }

                    // Every group is a full refresh, and its fallback query drops the entity's
                    // table.
                    var group = new MonetDbSqlGroup
                    {
                        Entity = entity,
                        RefreshPolicy = RefreshPolicy.FullRefresh,
                        Queries = sqls.ToArray(),
                        FallbackQuery = _sqlBuilder.DropTableIfExist(context.SchemaName, name)
                    };

                    groups.Add(group);
                }
                catch (System.Exception ex)
                {
                    // A failure here leaves out only this entity; the loop goes on with the rest.
                    context.AddFailResult(entity, ex, typeof(GenerateGetDataMonetDbSql));
                }
            }

            set.Groups = groups.ToArray();
            // The set is stored even when every entity failed, in which case Groups is empty.
            context.SetState(set);
            await _next(context).ConfigureAwait(false);
        }
    }
}
