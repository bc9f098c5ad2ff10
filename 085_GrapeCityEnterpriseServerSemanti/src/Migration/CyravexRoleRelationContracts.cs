using System;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// A role of an entity to save over an existing relation of the data source view, named by
    /// Binding, towards the target entity.
    /// </summary>
    public sealed class CyravexSaveRoleBindingRelationContract
    {
        public string Binding { get; set; }

        public Guid TargetEntityId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// A role of an entity to save over a user-defined join: the entity's columns matched, in
    /// order, to the target entity's columns.
    /// </summary>
    public sealed class CyravexSaveRoleRelationsContract
    {
        public Guid TargetEntityId { get; set; }

        public string[] SourceColumns { get; set; }

        public string[] TargetColumns { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
