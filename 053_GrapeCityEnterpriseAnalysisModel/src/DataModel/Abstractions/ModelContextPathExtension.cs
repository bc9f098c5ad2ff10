using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions
{
    /// <summary>
    /// Relation paths between the entities of a model context, read through IModelContext.GetPath.
    /// </summary>
    public static class ModelContextPathExtension
    {
        /// <summary>
        /// The path joining the two entities and the entity it starts from: the path from the
        /// first to the second when its relations lead on from the first, else the path from the
        /// second to the first when they lead on from the second; a path that goes through an
        /// entity reaching both (a fact between two dimensions) has no start entity; (null, null)
        /// when nothing joins them.
        /// </summary>
        public static (IEntity endEntity, IReadOnlyList<IRelation> paths) GetPaths(this IModelContext model, string baseEntityName, string targetEntityName)
        {
            var paths = model.GetPath(baseEntityName, targetEntityName);
            if (paths == null || Leads(paths, baseEntityName))
            {
                return (paths == null ? null : model.GetEntity(baseEntityName), paths);
            }
            var back = model.GetPath(targetEntityName, baseEntityName);
            return back != null && Leads(back, targetEntityName) ? (model.GetEntity(targetEntityName), back) : (null, paths);
        }

        /// <summary>True when each relation of the path starts at the entity the one before it ends at.</summary>
        private static bool Leads(IEnumerable<IRelation> paths, string entityName)
        {
            foreach (var relation in paths)
            {
                if (!string.Equals(relation.SourceEntity?.Name, entityName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                entityName = relation.TargetEntity?.Name;
            }
            return true;
        }

        /// <summary>True when the path from the first entity leads on to the second, or both are the same.</summary>
        public static bool HasConsistentPath(this IModelContext model, string baseEntityName, string targetEntityName)
        {
            return string.Equals(baseEntityName, targetEntityName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(model.GetPaths(baseEntityName, targetEntityName).endEntity?.Name, baseEntityName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Adds the names of the entities along the path, from its start, that the list lacks.</summary>
        public static void GetPathEntitys(this IModelContext model, IEntity endEntity, IEnumerable<IRelation> paths, ICollection<string> entities)
        {
            var names = new[] { endEntity?.Name }.Concat(paths.SelectMany(relation => new[] { relation.SourceEntity?.Name, relation.TargetEntity?.Name }));
            foreach (var name in names.Where(name => name != null))
            {
                if (!entities.Contains(name))
                {
                    entities.Add(name);
                }
            }
        }

        /// <summary>True when a step of the path goes from one row to many.</summary>
        public static bool HasToManyPath(this IModelContext model, IEntity endEntity, IEnumerable<IRelation> paths)
        {
            return paths.Any(relation => relation.TargetCardinality == Cardinality.Many || relation.TargetCardinality == Cardinality.ManyMay
                || relation.TargetCardinality == Cardinality.ManyToMany);
        }

        /// <summary>
        /// Orders entities so that one reaching another comes first: -1 when the first reaches
        /// the second, 1 when the second reaches the first, 0 when neither does.
        /// </summary>
        [Obsolete]
        public static int CompareEntity(this IModelContext model, string x, string y)
        {
            if (string.Equals(x, y, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            var start = model.GetPaths(x, y).endEntity?.Name;
            return string.Equals(start, x, StringComparison.OrdinalIgnoreCase) ? -1 : string.Equals(start, y, StringComparison.OrdinalIgnoreCase) ? 1 : 0;
        }
    }
}
