/*
 * Resolves and caches the chain of query-model relations that joins one entity to another. GetPath
 * first checks a cache keyed by the pair of names. On a miss it asks the path finder for both
 * source entities and for a path that ignores relation direction. It then maps each step onto the
 * adapter relation of the entity at that step, found through the model context. Two dictionaries
 * hold the results: _paths holds mapped relation lists and _entityPaths holds raw paths, each
 * stored together with its reverse. PathKey gives both dictionaries value equality on the pair of
 * entity names.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Collections.Generic;
using System.Linq;
using PBIAbstractions = GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class PathKey
    {
        internal PathKey(string srourceEntity, string targetEntity)
        {
            SourceEntity = srourceEntity;
            TargetEntity = targetEntity;
        }

        internal string SourceEntity { get; private set; }

        internal string TargetEntity { get; private set; }

        /// <summary>
        /// Two keys are equal when both names match under ordinal string comparison. Order matters,
        /// so a key for A and B differs from a key for B and A.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The class does not overload the operator, so this is a reference check.
            if (this == obj)
            {
                return true;
            }
            if (!(obj is PathKey keyPath))
            {
                return false;
            }
            return this.SourceEntity == keyPath.SourceEntity && this.TargetEntity == keyPath.TargetEntity;
        }

        public override int GetHashCode()
        {
            // Hashes the source name and then the target name with multiply-and-xor in unchecked
            // arithmetic, so overflow wraps. A null name contributes 0, and keys that are equal
            // under Equals get equal hashes.
            unchecked
            {
                var hash = -2128831035;
                hash = (hash * 16777619) ^ (this.SourceEntity != null ? this.SourceEntity.GetHashCode() : 0);
                hash = (hash * 16777619) ^ (this.TargetEntity != null ? this.TargetEntity.GetHashCode() : 0);
                return hash;
            }
        }
    }

    class EntityPathManager
    {

        /// <summary>
        /// Mapped relation lists keyed by base and target names, one direction per entry.
        /// </summary>
        private Dictionary<PathKey, IReadOnlyList<IRelation>> _paths = new Dictionary<PathKey, IReadOnlyList<IRelation>>();
        /// <summary>
        /// Raw paths from the path finder, added in pairs with each path's reverse.
        /// </summary>
        private Dictionary<PathKey, PBIAbstractions.IEntityPath> _entityPaths = new Dictionary<PathKey, PBIAbstractions.IEntityPath>();
        private AnalysisModelContext _modelContext;
        private PBIAbstractions.IPathFinder _pathFinder;


        internal EntityPathManager(AnalysisModelContext modelContext, PBIAbstractions.IPathFinder pathFinder)
        {
            _modelContext = modelContext;
            _pathFinder = pathFinder;
        }

        internal IReadOnlyList<IRelation> GetPath(string baseEntityName, string targetEntityName)
        {
            // An entity reached from itself needs no joins, and this empty list is not cached.
            if (baseEntityName == targetEntityName)
            {
                return new List<IRelation>();
            }
            var (result, path) = TryGetPath(baseEntityName, targetEntityName);
            if (result)
            {
                return path;
            }
            var baseEntity = _pathFinder.FindEntityByName(baseEntityName);
            var targetEntity = _pathFinder.FindEntityByName(targetEntityName);
            var fullPath = GetEntityFullPath(baseEntity, targetEntity);
            // The result is cached even when it is null, so a pair with no relations is not
            // searched again.
            AddPath(baseEntityName, targetEntityName, fullPath);
            return fullPath;
        }

        private IReadOnlyList<IRelation> GetEntityFullPath(PBIAbstractions.IEntity baseEntity, PBIAbstractions.IEntity targetEntity)
        {
            PBIAbstractions.IEntityPath entityPath = null;
            var result = false;
            (result, entityPath) = TryGetEntityPath(baseEntity, targetEntity);
            if (!result)
            {
                // Storing the reverse at the same time lets a later lookup from target to base
                // skip the path finder.
                entityPath = _pathFinder.FindPathIgnoringDirection(baseEntity, targetEntity);
                AddEntityPath(baseEntity, targetEntity, entityPath);
            }
            var relations = entityPath.GetRelations();
            // No relations means the entities are not joined, and the caller receives null.
            if (relations.Count < 1)
            {
                return null;
            }
            // The walk starts at the first relation's source and moves to each relation's target,
            // so the entity before each step is always known. For a path from A to B and then B to
            // C, the first relation is looked up on A's adapter and the second on B's.
            var beginEntity = relations.FirstOrDefault()
                .SourceEntity();
            var result1 = new List<IRelation>();
            foreach (var rel in relations)
            {
                var beginEntityName = beginEntity.Name;
                var begin = _modelContext.GetEntity(beginEntityName);

                // The adapter relation is found by the raw relation's name among the source
                // relations of the current entity.
                var relation = begin.GetSourceRelation(rel.Name);
                result1.Add(relation);
                beginEntity = rel.TargetEntity();
            }
            return result1;
        }

        private (bool, IReadOnlyList<IRelation>) TryGetPath(string baseEntity, string targetEntity)
        {
            var pathKey = CombinePathKey(baseEntity, targetEntity);
            IReadOnlyList<IRelation> path = null;
            var result = _paths.TryGetValue(pathKey, out path);
            return (result, path);
        }

        private void AddPath(string baseEntity, string targetEntity, IReadOnlyList<IRelation> path)
        {
            var pathKey = CombinePathKey(baseEntity, targetEntity);
            _paths.Add(pathKey, path);
        }

        private (bool, PBIAbstractions.IEntityPath) TryGetEntityPath(PBIAbstractions.IEntity baseEntity, PBIAbstractions.IEntity targetEntity)
        {
            var pathKey = CombinePathKey(baseEntity, targetEntity);
            PBIAbstractions.IEntityPath path = null;
            var result = _entityPaths.TryGetValue(pathKey, out path);
            return (result, path);
        }

        private void AddEntityPath(PBIAbstractions.IEntity baseEntity, PBIAbstractions.IEntity targetEntity, PBIAbstractions.IEntityPath entityPath)
        {
            var pathKey = CombinePathKey(baseEntity, targetEntity);
            _entityPaths.Add(pathKey, entityPath);
            var reversePathKey = CombinePathKey(targetEntity, baseEntity);
            _entityPaths.Add(reversePathKey, entityPath.Reverse());
        }

        private PathKey CombinePathKey(PBIAbstractions.IEntity baseEntity, PBIAbstractions.IEntity targetEntity)
        {
            return new PathKey(baseEntity.Name, targetEntity.Name);
        }

        private PathKey CombinePathKey(string baseEntity, string targetEntity)
        {
            return new PathKey(baseEntity, targetEntity);
        }
    }
}
