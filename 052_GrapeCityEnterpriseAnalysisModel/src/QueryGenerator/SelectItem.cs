using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.QueryGenerator
{
    /// <summary>A dotted field name split into its relation path and its last part.</summary>
    internal sealed class SelectItem
    {
        internal SelectItem(string fullName, IEnumerable<string> path, string name)
        {
            FullName = fullName;
            Path = path;
            Name = name;
        }

        internal string FullName { get; }

        internal IEnumerable<string> Path { get; }

        internal string Name { get; }
    }

    /// <summary>The entity a path of relations leads to; IsEntity when the name ends at an entity.</summary>
    internal sealed class EntityWithPath
    {
        internal EntityWithPath(IEntity entity, IList<IRelation> roles, bool isEntity)
        {
            Entity = entity;
            Roles = roles;
            IsEntity = isEntity;
        }

        internal IEntity Entity { get; }

        internal IList<IRelation> Roles { get; }

        internal bool IsEntity { get; }
    }
}
