/*
 * Adapts an analysis model to the query engine's ModelContext. It holds the model, its embedded
 * data source, a path finder over the model and a syntax provider chosen by the data source's
 * provider name. Entities and relations are built the first time a query asks for them by name,
 * then registered in the base context, which later lookups check first. Paths between entities
 * come from an EntityPathManager over the same path finder. State is set either by the model
 * constructors or by LoadModel; the constructor taking only a logger factory leaves it unset until
 * LoadModel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using IEntity = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IEntity;
using IRelation = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IRelation;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    /// <summary>
    /// Analysis Model 的查询上下文。
    /// </summary>
    public class AnalysisModelContext : ModelContext
    {
        IEmbeddedDataSource _dataSource;
        private IPathFinder _pathFinder;
        private IDataAnalysisModel _dataModeldefine;
        private EntityPathManager _pathManager;
        SyntaxProvider _syntaxProvider;
        /// <summary>
        /// Turns a data packet's stored text into rows of string values; only local-cache entities
        /// use it, and while it is null they get no data packet.
        /// </summary>
        Func<string, IEnumerable<IEnumerable<string>>> _decompress;

        /// <summary>
        /// 构造。
        /// </summary>
        /// <param name="loggerFactory">loggerFactory</param>
        public AnalysisModelContext(ILoggerFactory loggerFactory = null) : base(loggerFactory)
        {
        }

        /// <summary>
        /// 构造。
        /// </summary>
        /// <param name="dataModel">分析模型</param>
        /// <param name="pathFinder">路径查找器</param>
        /// <param name="loggerFactory">loggerFactory</param>
        public AnalysisModelContext(IDataAnalysisModel dataModel, IPathFinder pathFinder, ILoggerFactory loggerFactory = null) : base(loggerFactory)
        {
            this._dataModeldefine = dataModel;
            // The cast yields null when the model's data source is not an IEmbeddedDataSource.
            this._dataSource = dataModel.DataSource as IEmbeddedDataSource;
            this._pathFinder = pathFinder;
            // The path manager receives the path finder, so it is created after that field is
            // assigned.
            _pathManager = new EntityPathManager(this, this._pathFinder);
            // Provider reads _dataSource, so this must run after that field is set; the syntax
            // provider is picked by the normalized provider name.
            _syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(Provider);
        }

        /// <summary>
        /// 构造。
        /// </summary>
        /// <param name="decompress">本地实体数据解压</param>
        /// <param name="dataModel">分析模型</param>
        /// <param name="pathFinder">路径查找器</param>
        /// <param name="loggerFactory">loggerFactory</param>
        public AnalysisModelContext(Func<string, IEnumerable<IEnumerable<string>>> decompress, IDataAnalysisModel dataModel, IPathFinder pathFinder, ILoggerFactory loggerFactory = null) : this(dataModel, pathFinder, loggerFactory)
        {
            _decompress = decompress;
        }

        /// <inheritdoc />
        public override string ConnectionString
        {
            get { return _dataSource.ConnectionString; }
        }

        /// <inheritdoc />
        public override string Provider
        {
            get
            {
                // Names are matched case-insensitively: "sqlclient" or "MSSQL" both become
                // "SqlServer", while any other value, such as "MySql", passes through unchanged.
                string t = _dataSource.Provider;
                if (string.Compare(t, "SQLCLIENT", true) == 0 ||
                    string.Compare(t, "MSSQL", true) == 0)
                {
                    return "SqlServer";
                }
                else
                    return t;
            }
        }

        /// <summary>
        /// Replaces the model, data source, path finder, path manager and syntax provider in the
        /// same order as the model constructor, except that the path finder is built from the
        /// deserialized model itself; it returns true whenever reading and deserializing do not
        /// throw.
        /// </summary>
        public override bool LoadModel(string strModelFile)
        {
            string txt = File.ReadAllText(strModelFile);
            _dataModeldefine = DataAnalysisModelSerializer.Deserialize(txt);
            _dataSource = _dataModeldefine.DataSource as IEmbeddedDataSource;
            _pathFinder = ModelHelper.CreatePathFinder(_dataModeldefine.Model);
            _pathManager = new EntityPathManager(this, this._pathFinder);
            _syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(Provider);
            return true;
        }

        /// <inheritdoc />
        public override IEntity GetEntity(string enityName)
        {
            if (string.IsNullOrEmpty(enityName))
                return null;

            //1. find entity from the loaded model
            var result = base.GetEntity(enityName);
            // Entities built below are registered with AddEntity, so a repeated name is served
            // from here without building a new wrapper.
            if (result != null)
            {
                return result;
            }

            //2. find it
            var tblRes = this._pathFinder.FindEntityByName(enityName);
            if (tblRes == null)
            {
                return null;
            }

            IEntity entity = null;
            // Anything not bound to a table is treated as custom SQL; a local entity's SQL reads the
            // table its data is put in (or, where the database has none, the data itself).
            if (tblRes.BindingType == EntityBindingType.Table)
            {
                entity = new Entity(enityName, tblRes, _syntaxProvider);
            }
            else if (tblRes.BindingType == EntityBindingType.LocalCache && _syntaxProvider.LocalEntityGenerator is { } generator)
            {
                // The packet is the one whose Id equals the entity's binding; it stays null when
                // no decompressor was given or no packet matches, and the generator is still asked
                // for SQL.
                var dataPacket = _decompress == null ? null : _dataModeldefine.DataPackets.FirstOrDefault(p => p.Id == tblRes.Binding)?.ConvertToLocalDataPacket(_decompress);
                entity = new CustomSqlEntity(enityName, tblRes, _syntaxProvider, generator.QueryTextSql(tblRes.ConvertToLocalEntity(), dataPacket));
            }
            else // CustomSql
            {
                entity = new CustomSqlEntity(enityName, tblRes, _syntaxProvider);
            }
            this.AddEntity(entity);
            return entity;
        }

        /// <inheritdoc />
        public override IEnumerable<string> GetPath(string baseEntityName, string targetEntityName, string targetAttributeName)
        {
            // The result is the relation names from base to target followed by the attribute name,
            // e.g. a path through relations R1 and R2 to attribute Amount gives
            // ["R1","R2","Amount"]; a same-entity request gives just ["Amount"].
            var baseEntity = _pathFinder.FindEntityByName(baseEntityName);
            if (baseEntity == null)
            {
                // A base entity unknown to the path finder may still have been added to this
                // context directly; then only a request for its own attribute is answered, and the
                // attribute name is not checked.
                var entity = base.GetEntity(baseEntityName);
                if (entity != null && baseEntityName == targetEntityName)
                    return new string[] { targetAttributeName };

                return null;
            }
            if (baseEntity.Name == targetEntityName)
            {
                if (baseEntity.Attributes.Any(attr => attr.Name == targetAttributeName))
                    return new string[] { targetAttributeName };
                else
                    return null;
            }

            // Null from the path manager means no route, so the whole answer is null.
            var paths = GetPath(baseEntityName, targetEntityName);
            if (paths == null)
                return null;
            var nameList = paths.Select(rel => rel.Name).ToList();
            nameList.Add(targetAttributeName);
            return nameList;
        }

        /// <inheritdoc />
        public override IReadOnlyList<IRelation> GetPath(string baseEntityName, string targetEntityName)
        {
            // Path search is delegated to the EntityPathManager built over this context and the
            // current path finder.
            return _pathManager.GetPath(baseEntityName, targetEntityName);
        }

        public override GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IRelation GetEntitySourceRelation(GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IEntity entity, string relationName)
        {
            // Relations already built are returned from the base context; otherwise one is made
            // from the model relation and registered at the end, so later calls take this branch.
            var relation = base.GetEntitySourceRelation(entity, relationName);
            if (relation != null)
                return relation;
            var analysisRelation = _pathFinder.FindRelationByName(relationName);
            if (analysisRelation == null)
                return null;
            // Each end is the owning entity of the first source or target attribute, and it must
            // resolve through GetEntity to an Entity (a CustomSqlEntity counts), else null is
            // returned.
            var sourceEntity = GetEntity(analysisRelation.SourceEntity().Name) as GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter.Entity;
            if (sourceEntity == null)
                return null;

            var targetEntity = GetEntity(analysisRelation.TargetEntity().Name) as GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter.Entity;
            if (targetEntity == null)
                return null;

            var srcCols = sourceEntity.GetAttributs(analysisRelation.Sources);
            var tgtCols = targetEntity.GetAttributs(analysisRelation.Targets);

            // Convert gives the (source, target) cardinality pair, e.g. OneToMulti sets One on the
            // source and Multi on the target.
            var rel = new Relation(relationName, sourceEntity, srcCols, targetEntity, tgtCols)
            {
                SureceCardinality = analysisRelation.Type.Convert().Item1,
                TargetCardinality = analysisRelation.Type.Convert().Item2,
                BidirectionCrossFiltering = analysisRelation.BidirectionCrossFiltering
            };
            base.AddRelation(rel);

            return rel;
        }
    }
}
