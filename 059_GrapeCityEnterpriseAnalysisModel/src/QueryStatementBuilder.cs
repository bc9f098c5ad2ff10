/*
 * Builds QueryStatement objects by working out which entities a query touches and choosing a join
 * tree that covers them. Both public builders collect entity names through an ExtractEntities
 * overload and pass them to GetQueryTreeInfor. They then copy the chosen base entity, distinct
 * flag, security filter and global filter from the resulting QueryTreeInfor onto the statement.
 * Tree choice prefers trees from QueryTree.CreateQueryTrees that contain every queried entity, and
 * falls back to GetAllPathQueryTree. The filters come from one FilterManager kept for the
 * builder's lifetime, so filters set through SetGlobalFilter and SetSecurityFilter are read from
 * it each time a statement is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    internal class QueryStatementBuilder
    {
        private readonly ILogger _logger;

        private IModelContext _modelContext;

        /// <summary>
        /// Created once over the same model context and shared by every build. It supplies the
        /// security and global filters and the UsedParameters list.
        /// </summary>
        private FilterManager _filterManager;

        internal QueryStatementBuilder(IModelContext model, ILoggerFactory loggerFactory)
        {
            // Falls back to the no-op NullLogger when no factory is passed, so _logger is never
            // null.
            this._logger = loggerFactory?.CreateLogger<QueryStatementBuilder>() ?? NullLogger<QueryStatementBuilder>.Instance;

            _modelContext = model;
            _filterManager = new FilterManager(_modelContext);
        }

        /// <summary>
        /// Read straight from the shared FilterManager rather than tracked by this builder.
        /// </summary>
        internal IEnumerable<IQueryParameter> UsedParameters { get => this._filterManager.UsedParameters; }


        /// <summary>
        /// The statement's items are exactly the columns' query items. No base table is forced
        /// (null is passed), so the root comes from the first extracted entity or the chosen tree.
        /// Unlike CreateQueryFromQueryTable, it adds no table filter or ordering.
        /// </summary>
        internal QueryStatement CreateQueryForDimension(IEnumerable<QueryColumn> queryColumns, AttributeMode model = AttributeMode.Default)
        {
            QueryStatement statement = new QueryStatement();

            var treeInfo = GetQueryTreeInfor(ExtractEntities(queryColumns), null);

            statement.BaseEntity = treeInfo.BaseEntity;
            statement.QueryItems.AddRange(queryColumns.Select(c => c.QueryItem));

            // With |=, Distinct stays true if it was already set. Otherwise it takes the to-many
            // flag that GetQueryTreeInfor passed into QueryTreeInfor.
            statement.Distinct |= treeInfo.Distinct;
            statement.QueryInfor = treeInfo;
            statement.MergeFilter(treeInfo.SecurityFilter);
            statement.MergeFilter(treeInfo.GlobalFilter);

            statement.AttributeModel = model;

            return statement;
        }

        /// <summary>
        /// Adds one Reference item per attribute of the table's base entity, using the bare
        /// attribute name. Returns null when the model has no entity of that name, even though the
        /// statement has already been built.
        /// </summary>
        internal QueryStatement SelectEntityAllAttributes(QueryTable table)
        {
            var statement = CreateQueryFromQueryTable(table, null, AttributeMode.Default);

            var entity = _modelContext.GetEntity(table.BaseEntity);
            if (entity == null)
            {
                return null;
            }

            foreach (var col in entity.Attributes)
            {
                statement.QueryItems.Add(new ExpressionItem(col.Name, ExpressionType.Reference));
            }

            return statement;
        }

        /// <summary>
        /// A non-null baseEntity overrides table.BaseEntity as the preferred tree root. QueryItems
        /// are left empty here; SelectEntityAllAttributes is one caller that fills them.
        /// </summary>
        internal QueryStatement CreateQueryFromQueryTable(QueryTable table, string baseEntity, AttributeMode model = AttributeMode.Default)
        {
            var statement = new QueryStatement();
            var treeInfo = GetQueryTreeInfor(ExtractEntities(table), baseEntity ?? table.BaseEntity);

            statement.BaseEntity = treeInfo.BaseEntity;

            statement.Distinct |= treeInfo.Distinct;
            statement.QueryInfor = treeInfo;

            statement.MergeFilter(treeInfo.SecurityFilter);
            statement.MergeFilter(treeInfo.GlobalFilter);

            // The table's own filter is merged after the security and global filters.
            statement.MergeFilter(table.FilterContext?.Filter);
            // Ordering is copied only when the table has order columns and no Limit. With a Limit
            // set, OrderList stays empty here.
            if (!table.OrderByContext.IsEmpty() && !table.Limit.HasValue)
            {
                statement.OrderList.AddRange(table.OrderByContext.Columns);
            }

            statement.AttributeModel = model;

            return statement;
        }

        internal void SetGlobalFilter(ExpressionItem filter, IParameterCollection parameters)
        {
            _filterManager.SetGolbalFilter(filter, parameters);
        }

        internal void SetSecurityFilter(IReadOnlyDictionary<string, IFilter> filters, IParameterCollection parameters)
        {
            _filterManager.SetSecurityFilter(filters, parameters);
        }

        /// <summary>
        /// True only for a non-empty name that resolves to an entity that is not a QueryEntity.
        /// Unknown names and QueryEntity instances both give false, which sends GetQueryTreeInfor
        /// down its no-tree path.
        /// </summary>
        private bool IsModelEntity(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                return false;
            }

            var entity = _modelContext.GetEntity(entityName);
            if (entity == null)
            {
                return false;
            }

            if (entity is QueryEntity)
            {
                return false;
            }
            return true;
        }

        private QueryTreeInfor GetQueryTreeInfor(HashSet<string> queryEntitys, string baseTableName)
        {
            // An empty set gives a null firstEntity. IsModelEntity(null) is false, so the early
            // return then runs with a null base.
            var firstEntity = queryEntitys.FirstOrDefault();
            // When a given base table or the first entity is not a plain model entity, no tree is
            // built: the first entity becomes the base, with no distinct and no filters.
            if ((baseTableName != null && !IsModelEntity(baseTableName)) || !IsModelEntity(firstEntity))
            {
                return new QueryTreeInfor(firstEntity, false);
            }
            var treeEntitys = new HashSet<string>();
            string treeBaseEntity = null;
            // A given base table becomes the root only when the model has a path from it to
            // firstEntity. Otherwise the root falls back to firstEntity, although baseTableName
            // still stays in treeEntitys.
            if (baseTableName != null)
            {
                treeEntitys.Add((baseTableName));
                var paths = _modelContext.GetPaths(baseTableName, firstEntity).paths;
                if (paths != null)
                {
                    treeBaseEntity = baseTableName;
                }
            }

            if (treeBaseEntity == null)
            {
                treeBaseEntity = firstEntity;
            }


            treeEntitys.Add((firstEntity));
            bool hasToMany = false;
            // For each queried entity, the entities on its path from the root are added to
            // treeEntitys so that trees can connect them. hasToMany records whether HasToManyPath
            // reports a to-many step on any of those paths. Entities with no path from the root
            // stay in the set but add no intermediates.
            foreach (var ent in queryEntitys)
            {
                treeEntitys.Add(ent);

                var (endEntity, paths) = _modelContext.GetPaths(treeBaseEntity, ent);
                if (paths == null)
                {
                    continue;
                }
                _modelContext.GetPathEntitys(endEntity, paths, treeEntitys);
                hasToMany |= _modelContext.HasToManyPath(endEntity, paths);
            }


            var allTrees = QueryTree.CreateQueryTrees(treeEntitys.ToList(), _modelContext);


            // Only trees containing every queried entity qualify. Compare puts trees without a
            // one-to-many step first, then shallower ones. Example: a depth-3 tree without the
            // flag sorts ahead of a depth-2 tree with it.
            var trees = allTrees.Where(tree => tree.HasAllEntities(queryEntitys)).ToList();
            trees.Sort((x, y) => x.Compare(y));

            var firstTree = trees.FirstOrDefault();
            // When no tree covers every entity, the wider pairwise search is tried. If that also
            // fails, InvalidOperationException is thrown.
            if (firstTree == null)
            {
                firstTree = GetAllPathQueryTree(queryEntitys, treeBaseEntity);
                if (firstTree == null)
                {
                    throw new System.InvalidOperationException("Can not find a query tree for query");
                }
            }

            // Filters are chosen for every entity in the chosen tree, including intermediate join
            // entities, not only the queried ones.
            var entities = firstTree.GetEntities();
            var usedSecurityEntities = _filterManager.GetUseSecurityEnities(entities);

            var secFilter = _filterManager.GetSecurityFilter(usedSecurityEntities);

            var globalFilter = _filterManager.GetGlobalFilter(entities);

            // The base is the chosen tree's root, which can differ from treeBaseEntity.
            var info = new QueryTreeInfor(firstTree.BaseNode.Name, hasToMany || firstTree.HasOneToMay, usedSecurityEntities,
                secFilter, globalFilter);


            return info;
        }


        /// <summary>
        /// Widens the candidates by adding the entities on a path between every pair taken from the
        /// queried entities plus the base entity, searched from the earlier list entry to the later
        /// one. Example: queried {A, C} with base B gives the list [A, C, B] and the pairs (A,C),
        /// (A,B) and (C,B). Covering trees rooted at baseEntityName are preferred, otherwise any
        /// covering tree is used. Returns null when no tree covers them all.
        /// </summary>
        private QueryTree GetAllPathQueryTree(HashSet<string> queryEntitys, string baseEntityName)
        {
            var allEntitys = new HashSet<string>(queryEntitys);

            var entityList = queryEntitys.ToList();
            if (!entityList.Any(entname=>entname==baseEntityName))
            {
                entityList.Add(baseEntityName);
            }

            for (int i = 0; i < entityList.Count - 1; i++)
            {
                var ent1 = entityList[i];
                for (int j = i + 1; j < entityList.Count; j++)
                {
                    var ent2 = entityList[j];
                    var (endEntity, paths) = _modelContext.GetPaths(ent1, ent2);
                    if (paths == null)
                    {
                        continue;
                    }

                    _modelContext.GetPathEntitys(endEntity, paths, allEntitys);
                }
            }

            var treeList = QueryTree.CreateQueryTrees(allEntitys.ToList(), _modelContext);

            var trees = treeList.Where(tree => tree.HasAllEntities(queryEntitys)).ToList();
            var treesWithBaseTable = trees.Where(tree => tree.BaseNode.Name == baseEntityName).ToList();
            if (treesWithBaseTable.Count < 1)
            {
                treesWithBaseTable = trees;
            }
            treesWithBaseTable.Sort((x, y) => x.Compare(y));

            var useTree = treesWithBaseTable.FirstOrDefault();
            return useTree;
        }


        /// <summary>
        /// Collects entity names referenced by column items, the table filter and order columns,
        /// skipping empty names. table.BaseEntity is added as a fallback, so the returned set
        /// always has at least one entry.
        /// </summary>
        private HashSet<string> ExtractEntities(QueryTable table)
        {
            var entities = new HashSet<string>();
            var expressions = new List<ExpressionItem>();
            foreach (var queryCol in table.QueryColumns)
            {
                queryCol.QueryItem.GetReferencedAttributes(expressions);
            }

            // This check runs before filter and order references are gathered. A table whose
            // columns reference nothing therefore still includes its base entity, even when the
            // filter names other entities.
            if (expressions.Count == 0)
            {
                entities.Add(table.BaseEntity);
            }

            
            if (table.FilterContext?.Filter != null)
            {
                table.FilterContext.Filter.GetReferencedAttributes(expressions);
            }

            foreach (var col in table.OrderByContext.Columns)
            {
                col.GetReferencedAttributes(expressions);
            }

            foreach (var expr in expressions)
            {
                var entName = expr.GetEntityName();
                if (!string.IsNullOrEmpty(entName))
                {
                    entities.Add(entName);
                }
            }

            if (entities.Count == 0)
            {
                entities.Add(table.BaseEntity);
            }

            return entities;
        }

        /// <summary>
        /// Keeps whatever GetEntityName returns, without the empty-name check and without the
        /// base-entity fallback of the table overload. An empty column list gives an empty set.
        /// </summary>
        private HashSet<string> ExtractEntities(IEnumerable<QueryColumn> queryColumns)
        {
            var entities = new HashSet<string>();

            var expressions = queryColumns.SelectMany(c => c.QueryItem.GetReferencedAttributes());
            foreach (var expr in expressions)
            {
                var entName = expr.GetEntityName();
                entities.Add(entName);
            }

            return entities;
        }
    }
}
