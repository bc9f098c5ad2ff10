/*
 * Answers a DAX query against an analysis-model document by loading and patching the model,
 * translating the DAX to SQL, running that SQL on the model's single embedded data source, and
 * reading the rows into a query result. DAXQueryAsync opens a session and loads the model,
 * ProcessQuery chooses how to run the query, and BuildWithDAXEngine does the translation, applying
 * the model's security filters with the user's claims as context values. For providers that have a
 * local entity generator, embedded entity data becomes pre-SQL. For the Json provider, the SQL is
 * rebuilt with per-entity bindings and run through a generated memory-db connection string
 * instead. The reader and connection are disposed once the rows have been read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Query.Interface;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using static GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    /// <summary>
    /// Holds only injected services and no per-query state, so one instance can serve overlapping
    /// calls.
    /// </summary>
    internal class DataModelQuery : IDataModelQuery
    {
        private readonly ILocalEntityCompressor _entityCompressor;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        private readonly IModelXAnalyzerFactory _modelXAnalyzerFactory;
        private readonly IQueryEndpointCache _queryCache;

        public DataModelQuery(ILocalEntityCompressor compressor, IModelXAnalyzerFactory modelXAnalyzerFactory, IQueryEndpointCache queryCache, ILoggerFactory loggerFactory)
        {
            _entityCompressor = compressor;
            _loggerFactory = loggerFactory;
            // Falls back to a no-op logger when no factory is supplied, so _logger is never null,
            // although _loggerFactory may still be null and is passed on unchanged.
            _logger = _loggerFactory?.CreateLogger<DataModelQuery>() ?? NullLogger<DataModelQuery>.Instance;
            _modelXAnalyzerFactory = modelXAnalyzerFactory;
            _queryCache = queryCache;
        }

        public async Task<IQueryResult> DAXQueryAsync(string accessToken, string documentId, string query, int? rowLimit, Dictionary<string, string[]> runtimeParameters, bool throwOnMissParameter, IEnumerable<Claim> userClaims, CancellationToken cancellationToken)
        {
            // The cast to the concrete ModelXAnalyzer throws InvalidCastException if the factory
            // returns another implementation.
            var modelXAnalyzer = (ModelXAnalyzer)_modelXAnalyzerFactory.Create(userClaims, accessToken);

            // The session is disposed when the method exits, which is after the finally block
            // below has disposed the reader and connection.
            using var session = modelXAnalyzer.OpenExecuteSession();

            var dataModel = await session.GetAttachmentContentAsync<Document, IDataAnalysisModel>(documentId);

            var (connection, dataReader) = await ProcessQuery(modelXAnalyzer, documentId, query, accessToken, runtimeParameters, throwOnMissParameter, userClaims, dataModel);

            // The reader must be fully consumed before the connection is disposed below.
            try
            {
                var dbResult = SqlCommandExecutor.ProcessDataReader(dataReader, rowLimit);
                return dbResult;
            }
            finally
            {
                dataReader.Dispose();
                connection.Dispose();
            }
        }

        private async Task<(IDbConnection connection, IDataReader dataReader)> ProcessQuery(ModelXAnalyzer modelXAnalyzer, string documentId, string query, string accessToken, Dictionary<string, string[]> runtimeParameters, bool throwOnMissParameter, IEnumerable<Claim> userClaims, IDataAnalysisModel dataModel)
        {
            // Patching returns the referenced data source id, which only the Json path uses, and
            // the model used for SQL generation, while the unpatched dataModel still supplies the
            // Type check at the end.
            var (refDatasourceId, patchedModel) = await modelXAnalyzer.PatchModelContentAsync(documentId, dataModel);

            // Single throws unless the patched model has exactly one data source.
            var underlyingDataSource = patchedModel.DataSources.Single().Read<IEmbeddedDataSource>();

            var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(underlyingDataSource.Provider);

            var localEntityGenerator = syntaxProvider.LocalEntityGenerator;

            var connectionString = underlyingDataSource.ConnectionString;

            string preSQL = null;

            // The SQL is built first because its list of referenced entities decides which
            // embedded entities and Json bindings are needed below.
            var buildResult = BuildWithDAXEngine(query, patchedModel, userClaims);

            // Only providers whose syntax provider supplies a local entity generator get pre-SQL,
            // built from the referenced embedded entities and their data packets.
            if (localEntityGenerator != null)
            {
                var (localEntitiesInBuildResult, dataPackets) = GetLocalEntities(patchedModel, buildResult);
                preSQL = localEntityGenerator?.PretreatmentSql(localEntitiesInBuildResult, dataPackets); 
            }

            // Json sources replace both the SQL and the connection string and send no pre-SQL.
            if (underlyingDataSource.Provider == "Json")
            {
                (buildResult, connectionString) = PostBuildForJson(modelXAnalyzer, patchedModel, runtimeParameters, throwOnMissParameter, buildResult, refDatasourceId, query, accessToken, userClaims);
                preSQL = null;
            }
            _logger.LogTrace(
                "[DataModelQuery] translate DAX '{dax}' to SQL '{sql}'",
                query,
                buildResult.SQL);

            // The fifth argument is true when the stored model is resident.
            return await modelXAnalyzer.ExecuteDbCommandAsync(underlyingDataSource, connectionString, buildResult.SQL, buildResult.Parameters, dataModel.Type == ModelType.Resident, preSQL);
        }

        /// <summary>
        /// A path finder and model context are shared by the security filter builder and the query
        /// actuator. The filter and its parameters are installed before the DAX engine's output is
        /// turned into a query model, so they apply to that build.
        /// </summary>
        private BuildResult BuildWithDAXEngine(string query, IDataAnalysisModel dataModel, IEnumerable<Claim> claims)
        {
            var pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);
            var modelContext = new AnalysisModelContext(
                _entityCompressor.DecompressLocalEntityData,
                dataModel, pathFinder, _loggerFactory);

            var securityFilterBuilder = new SecurityFilterBuilder(modelContext);
            var securityFilter = securityFilterBuilder.Build(dataModel.Model.SecurityFilters, new GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.ContextValueProvider(claims));

            var queryActuator = new QueryModelActuator(modelContext, _loggerFactory);
            queryActuator.SetSecurityFilter(securityFilter, securityFilterBuilder.Parameters);

            var queryEngine = new GcDaxEngine(modelContext);
            var dax = DaxParser.ParseQueryStatement(query);

            var result = queryActuator.BuildQueryModel(queryEngine.Build(dax));

            // Entities is copied to a list because callers search it more than once.
            return new BuildResult()
            {
                SQL = result.Query,
                Entities = result.Entities.ToList(),
                Parameters = result.Parameters,
            };
        }

        /// <summary>
        /// Picks the embedded entities whose names occur in the build result and the data packets
        /// whose entity id matches one of them, decompressing packet data with the compressor. For
        /// example, if the SQL references A and B and only B is embedded, only B and B's packets
        /// are returned.
        /// </summary>
        private (IReadOnlyList<ILocalEntity> localEntities, IReadOnlyList<ILocalDataPacket> dataPackets) GetLocalEntities(IDataAnalysisModel dataModel, BuildResult result)
        {
            // The identity Select adds nothing, and the deferred Distinct is re-evaluated for each
            // model entity tested.
            var names = result.Entities.Select(s => s).Distinct();
            var localEntities = dataModel.Model.Entities.Where(e =>
                e.BindingType == EntityBindingType.Embedded &&
                names.Contains(e.Name)).Select(s => s.ConvertToLocalEntity()).ToList();
            var dataPackets = dataModel.DataPackets.Where(d =>
                localEntities.Select(l => l.Id).Contains(d.EntityId)).Select(d => d.ConvertToLocalDataPacket(_entityCompressor.DecompressLocalEntityData)).ToList();
            return (localEntities, dataPackets);
        }

        /// <summary>
        /// Gives each used entity a database name and rebinds the model to those names, so the
        /// rebuilt SQL targets them. Without data-source parameters the name is the Base64 of the
        /// UTF-8 entity name. With parameters it is the Base64 of binding + ':' + the resolved
        /// name=value pairs, so entities sharing a binding and parameter values share one name.
        /// </summary>
        private (BuildResult, string) PostBuildForJson(ModelXAnalyzer modelXAnalyzer, IDataAnalysisModel dataModel, Dictionary<string,string[]> runtimeParameters, bool throwOnMissParameter, BuildResult buildResult, string refDatasourceId, string query, string token, IEnumerable<Claim> claims)
        {
            List<QueryEntity> memorydbQueryEntities = new List<QueryEntity>();
            Dictionary<string, List<EntityParameter>> entityParamDic = new Dictionary<string, List<EntityParameter>>();
            HashSet<string> resultEntities = new HashSet<string>(buildResult.Entities);
            Dictionary<string,string> entityBindingDic=new Dictionary<string, string>();

            var usedEntities = dataModel.Model.Entities.Where(e => resultEntities.Contains(e.Name));
            foreach (var usedEntity in usedEntities)
            {
                var originalBinding = usedEntity.Binding;
                var dbName = Convert.ToBase64String(Encoding.UTF8.GetBytes(usedEntity.Name??""));
                if (usedEntity.EntityParameterCollection?.EntityParameters?.Any() == true)
                {
                    var entityParameters = new List<EntityParameter>();
                    foreach (var parameter in usedEntity.EntityParameterCollection.EntityParameters)
                    {
                        string paramValue = null;
                        bool entitySpecify = false;
                        // A value is looked up by the plain parameter name first, then by binding
                        // (quotes trimmed) dot name; for binding "Orders" and parameter Year, that
                        // is Year, then Orders.Year.
                        if (runtimeParameters.TryGetValue(parameter.ParameterName, out var values) ||
                            runtimeParameters.TryGetValue($"{originalBinding.Trim('"')}.{parameter.ParameterName}", out values))
                        {
                            // True only when the value came from the binding-qualified key.
                            entitySpecify = !runtimeParameters.ContainsKey(parameter.ParameterName);
                            if (parameter.IsMultivalued)
                            {
                                // Multivalued parameters join all values with commas, so ["1","2"]
                                // becomes "1,2", while single-valued ones take the first value, or
                                // null for an empty array.
                                paramValue = string.Join(',', values);
                            }
                            else
                            {
                                paramValue = values.FirstOrDefault();
                            }
                        }
                        else if (!throwOnMissParameter)
                        {
                            // With no supplied value, the parameter's literal value is used unless
                            // throwOnMissParameter demands an error.
                            paramValue = parameter.LiteralValue;
                        }
                        else
                        {
                            throw new DataModelQueryException($"Data source parameter {parameter.ParameterName} on entity {usedEntity.Name} is required.");
                        }


                        // A value found only under the qualified key keeps that qualified name, so
                        // the prefixed name shows which key supplied it.
                        var parameterName = entitySpecify ? originalBinding.Trim('"') + "." + parameter.ParameterName : parameter.ParameterName;
                        entityParameters.Add(new EntityParameter()
                        {
                            ParameterName = "DataSourceParameter_" + parameterName,
                            ParameterValue = paramValue,
                            ValueType = parameter.ValueType.ToString()
                        });
                    }

                    // For binding Orders with Year=1 and Region=West, this gives
                    // "DataSourceParameter_Year=1;DataSourceParameter_Region=West", and the name
                    // becomes the Base64 of "Orders:" followed by that text.
                    var entityParamStrings =
                        entityParameters.Select(p => p.ParameterName + "=" + p.ParameterValue).ToList();
                    var strlower = string.Join(';', entityParamStrings);
                    var bytes = Encoding.UTF8.GetBytes(originalBinding + ":" + strlower);
                    dbName = Convert.ToBase64String(bytes);

                    // Entities that produce the same name reuse the parameter list stored for the
                    // first of them.
                    if (!entityParamDic.ContainsKey(dbName))
                    {
                        entityParamDic.Add(dbName, entityParameters.ToList());
                    }
                }

                // Add throws ArgumentException if two used entities give the same
                // binding-plus-name string.
                entityBindingDic.Add(originalBinding + usedEntity.Name, dbName);

                // Query entities are de-duplicated on the concatenation of original binding and
                // database name.
                if (!memorydbQueryEntities.Select(q => q.OriginalName + q.DbName).Contains(originalBinding + dbName))
                {
                    memorydbQueryEntities.Add(new QueryEntity()
                    {
                        OriginalName = originalBinding,
                        DbName= dbName
                    });
                }
            }

            var patchedModel = modelXAnalyzer.SetUsedEntityBinding(dataModel, entityBindingDic);
            // The DAX is translated again against the rebound model, and the first build's SQL is
            // discarded.
            buildResult = BuildWithDAXEngine(query, patchedModel, claims);
            var connectionString = GenerateMemorydbConnectionString(refDatasourceId, token, buildResult, memorydbQueryEntities, entityParamDic);

            return (buildResult, connectionString);
        }

        private string GenerateMemorydbConnectionString(string refDatasourceId, string token, BuildResult buildResult,
            List<QueryEntity> queryEntities, Dictionary<string, List<EntityParameter>> entityParamDic)
        {
            // A fresh GUID gives each generated connection string its own session id.
            var sessionId = Guid.NewGuid().ToString();
            var entityStr = JsonConvert.SerializeObject(queryEntities);
            // Takes the parameters of the rebuilt SQL; a null Parameters would make ToList throw.
            var paramList = buildResult.Parameters.ToList();
            var paramListStr = JsonConvert.SerializeObject(paramList);
            var entityParamStr = JsonConvert.SerializeObject(entityParamDic);

            // DbConnectionStringBuilder quotes values as needed, so the ';' and '=' inside the
            // JSON payloads stay part of their values.
            var builder = new DbConnectionStringBuilder()
            {
                { "queryMode", "memorydbSerivce" },
                { "datasourceId", refDatasourceId },
                { "sessionId", sessionId },
                { "token", token },
                { "queryEntities", entityStr },
                { "sqlParameters", paramListStr },
                { "entityParameters",entityParamStr},
            };
            var connectionString= builder.ToString();
            return connectionString;
        }

        /// <summary>
        /// Carries the SQL text, its query parameters and the names of the entities it references
        /// between build steps.
        /// </summary>
        private class BuildResult
        {
            public string SQL { get; set; }
            public IEnumerable<IQueryParameter> Parameters { get; set; }
            public IReadOnlyList<string> Entities { get; set; }
        }

        /// <summary>
        /// Thrown when a required data-source parameter has no runtime value and
        /// throwOnMissParameter is set.
        /// </summary>
        internal class DataModelQueryException : Exception
        {
            public DataModelQueryException(string message, Exception innerException = null)
                : base(message, innerException)
            {
            }
        }
    }
}
